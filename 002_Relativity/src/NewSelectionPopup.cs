/*
 * Base for vertical button menus. A subclass sets title, calls SetNumberOfLines, fills lines and
 * sets numSelections, then calls base.AddControls to create the background, one button per line
 * and the title label, and to lay them out. Update polls the buttons every frame and passes the
 * clicked row to SelectionButtonPressed. RemoveControls nulls the arrays, so each rebuild must
 * size them again first.
 */
using UnityEngine;
using Priralin;

public class NewSelectionPopup : Popup
{
	public string title;
	
	public float extraHeight;
	public int numSelections;
	public string [] lines;
	public UIControl_Button [] buttons;
	
	public UIControl_Sprite background;
	
	public UIControl_Label label;
	
	public float buttonHeight, widthPerc;
	
	public NewSelectionPopup()
	{
		numSelections = 0;
		buttonHeight = 0.1f;
		extraHeight = 0f;
		widthPerc = 0.6f;
		
		SoundManager.The().PlaySFX(SoundManager.SFX_POP_UP, -1f);
	}
	
	public void SetNumberOfLines(int no)
	{
		lines = new string[no];
		buttons = new UIControl_Button[no];
		numSelections = no;
	}
	
	public override GameObject GetPrefab()
	{
		return null;
	}
	
	/// <summary>
	/// The background doubles as a marker that controls exist, so a second call skips the teardown.
	/// The NextPopup chain is cleaned up either way, and the cleanup recurses down every linked
	/// popup.
	/// </summary>
	public override void RemoveControls()
	{
		// we got a background = delete eveything else!
	
		if(background != null)
		{
			for(int i=0;i<numSelections;i++)
			{
				
				game.ui.Remove(buttons[i]);
				buttons[i] = null;
				lines[i] = null;
			}
			
			game.ui.Remove(background);
			background = null;
			
			game.ui.Remove(label);
			label = null;
			
			lines = null;
			buttons = null;
			
			numSelections = 0;
		}
		
		
		// also clean up next popup!
		// and stop references...
		 
		 
		 if(NextPopup != null)  // a layer by it already got removed.. ( i.e. this is the next popup.)
		 {
			NextPopup.RemoveControls();
			
			NextPopup.PreviousPopup = null;
			NextPopup = null;
		 }
			
		
	}
	
	public void PositionControls()
	{
		
		
		
		// Three extra button heights hold the title and margins: 0.7 above the label, 1.3 below
		// it, and 1 under the buttons. With buttonHeight 0.1, five rows and extraHeight 0, the
		// panel is 0.8 of the screen, spans 0.1 to 0.9, and its buttons start at 0.3.
		float totalHeight = buttonHeight * (numSelections + 3 + extraHeight);
		
		background.height = totalHeight*Screen.height;
		
		background.width = widthPerc*Screen.width;
		
		float yPosAt = 0.5f - totalHeight/2;
		
		// The panel is centred horizontally: widthPerc 0.6 puts it at 0.2 of the width. Buttons
		// sit at 0.25 of the width whatever widthPerc is.
		background.position = new Vector2(0.5f*(1-widthPerc)*Screen.width, yPosAt*Screen.height);
		yPosAt += buttonHeight*0.7f;
		
		label.position = new Vector2(label.position.x, yPosAt*Screen.height);
		yPosAt += buttonHeight*(1.3f + extraHeight);
	
		
		for(int i=0;i<numSelections;i++)
		{
			buttons[i].position = new Vector2(0.25f*Screen.width, (yPosAt + buttonHeight*i)*Screen.height);
		}
		
		
		
	}
	
	public override void AddControls()
	{
		// background
		background = UISystem.CreateControl<UIControl_Sprite>("select_background");
		game.ui.Add(background);
			
		
		for(int i=0;i<numSelections;i++)
		{
			buttons[i] = UISystem.CreateControl<UIControl_Button>("select_button");
						
			buttons[i].SetTextInChildLabels(lines[i]);
	
			// info.height is a string in pixels; for example, 0.1 on a 720-pixel screen gives
			// "72".
			buttons[i].info.height = "" + buttonHeight*Screen.height;
			game.ui.Add(buttons[i]);
		}
		
		label = UISystem.CreateControl<UIControl_Label>("select_label");
		label.text = title;
		game.ui.Add(label);
		
		
		PositionControls();

	}
	
	
	public virtual void SelectionButtonPressed(int i)
	{
	}
	
	public void CheckButtonPresses()
	{
		// If a press handler removes the controls, numSelections drops to 0 and the loop stops.
		for(int i=0;i<numSelections;i++)
		{
			if(buttons[i] != null)
			{
				if(buttons[i].Clicked())
				{
					SelectionButtonPressed(i);
				}
			}
		}
	}

	public override void Update(float time)
	{
		CheckButtonPresses();
		base.Update(time);
	}
}
