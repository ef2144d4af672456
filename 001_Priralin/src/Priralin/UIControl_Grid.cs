using UnityEngine;

namespace Priralin
{
/// <summary>
/// 	A container whose Realign places its children in cells of _cell size, _columns to a row, left to
///     right and then downwards, in their order.
/// </summary>
public class UIControl_Grid : UIControl_Container
{
	public override void Realign()
	{
		int columns = 1;
		int.TryParse(Info("columns"), out columns);
		if(columns < 1)
			columns = 1;
		
		Vector2 cell = UISystem.ParsePair(Info("cell"));
		for(int i = 0; i < children.Count; i++)
			children[i].position = new Vector2((i % columns) * cell.x, (i / columns) * cell.y);
		
		base.Realign();
	}
}
}
