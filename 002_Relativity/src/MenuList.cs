/*
 * Wraps an NGUI grid inside a clipped draggable panel, resetting the scroll before items change
 * and laying the grid out after.
 */
using UnityEngine;

public class MenuList : MonoBehaviour
{
	public UIGrid grid;
	public UIPanel panel;
	public UIDraggablePanel draggablePanel;
	public GameObject GridGameObject
	{
		get
		{
			if(grid != null)
			    return grid.gameObject;
			return null;
		}
	}

	public int scrollToIndex;
	public bool shouldScrollToItem;
	private void Update()
	{
		// A scroll request made through the public fields is carried out on the next Update, then
		// cleared.
		if(shouldScrollToItem)
		{
			ScrollToItem(scrollToIndex);
			shouldScrollToItem = false;
		}
	}

	// Can be called multiple times
	public void BeginAddItem()
	{
		draggablePanel.ResetPosition();
	}
		
	// Call after adding a batch of items,
	public void EndAddItem()
	{
		grid.Reposition();
		draggablePanel.SetDragAmount(0f, .0015f, false);
		Vector4 newClipRange = panel.clipRange;
		newClipRange.x = 0.0f;
		panel.clipRange = newClipRange;
		draggablePanel.disableDragIfFits = true;
	}
	
	public void ScrollToItem(int index)
	{
		draggablePanel.ResetPosition();
		Vector4 newClipRange = panel.clipRange;
		newClipRange.x = 0.0f;
		panel.clipRange = newClipRange;
		// The panel moves by one cell height per index, e.g. 120 units for index 3 with cells 40
		// high, and is then clamped to the content.
		draggablePanel.MoveRelative(new Vector3(0.0f, grid.cellHeight * index, 0.0f));
		draggablePanel.RestrictWithinBounds(true);
	}
}
