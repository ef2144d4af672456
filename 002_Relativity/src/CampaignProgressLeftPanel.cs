/*
 * Drives the level-detail panel of the campaign progress menu. The first Update gathers every
 * toggle button under the ProgressMenuRoot parent, plus the title label, three grid labels and
 * begin button inside the owner. Each later Update looks for a newly selected button, reads the
 * level number after its "level_" id prefix, and fills the panel from the button's label and the
 * saved stats. The panel is visible only while some button stays selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Priralin;

public class CampaignProgressLeftPanel : UIControlHandler
{
	private UIControl_ToggleButton[] allButtons;
	private UIControl_ToggleButton selectedButton;
	private UIControl_Label titleLabel;
	private UIControl_Label gridDisplay0;
	private UIControl_Label gridDisplay1;
	private UIControl_Label gridDisplay2;
	private UIControl_Button beginButton;
	
	private bool firstUpdate = true;
	
	public CampaignProgressLeftPanel ()
	{
	}
	
	public override bool Update ()
	{
		if (firstUpdate)
		{
			Init();
			firstUpdate = false;
		}
		// A selection that has been cleared leaves no selected button, so the panel hides.
		if (selectedButton != null && !selectedButton.selected)
		{
			selectedButton = null;
		}
		for (int buttonIndex = 0; buttonIndex < allButtons.Length; buttonIndex++)
		{
			// Reacts only to a selected button that differs from the remembered one; for example,
			// id "level_4" parses to 4. Success skips the error log through continue.
			if (allButtons[buttonIndex].selected && selectedButton != allButtons[buttonIndex])
			{
				selectedButton = allButtons[buttonIndex];
				string levelId = selectedButton.id;
				levelId = levelId.Substring("level_".Length);
				int level;
				if (Int32.TryParse(levelId, out level))
				{
					// The title is taken from the first label found inside the selected button.
					UIControl_Label label = selectedButton.FindControl<UIControl_Label>(true);
					if (label != null)
					{
						UpdatePanelWithLevelInfo(level, label.text);
						continue;					
					}
				}
				Debug.Log("Error updating left panel!");
			}
		}
		if (owner.visible == true && selectedButton == null)
		{
			owner.visible = false;
		}
		else if (selectedButton != null && owner.visible == false)
		{
			owner.visible = true;
		}
		return true;
	}
	
	private void Init()
	{
        allButtons = CreateAllButtonsArray();
		UIControl_Container ownerContainer = owner as UIControl_Container;
		if (ownerContainer != null)
		{
			titleLabel = ownerContainer.FindControl<UIControl_Label>("LevelTitle", true);
			gridDisplay0 = ownerContainer.FindControl<UIControl_Label>("GridDisplay0", true);
			gridDisplay1 = ownerContainer.FindControl<UIControl_Label>("GridDisplay1", true);
			gridDisplay2 = ownerContainer.FindControl<UIControl_Label>("GridDisplay2", true);
			gridDisplay0.Realign();
			gridDisplay1.Realign();
			gridDisplay2.Realign();
			beginButton = ownerContainer.FindControl<UIControl_Button>("beginbutton", true);
		}
		foreach(UIControl_Container levelButton in allButtons)
		{
			// Level buttons use a collide test that lets clicks over the begin button pass through
			// to it, instead of going to the level button underneath.
			levelButton.customCollideFunc = PlanetButtonCollideFunc;
		}
	}
	
	bool PlanetButtonCollideFunc(UIControl control, Vector2 point)
	{
		if (UIControl_Container.DefaultCollideFunc(beginButton, point))
		{
			return false;
		}
		return UIControl_Container.DefaultCollideFunc(control, point);
	}
	
	private UIControl_ToggleButton[] CreateAllButtonsArray()
	{
		UIControl_Container menuRoot = owner.FindParent<UIControl_Container>("ProgressMenuRoot");
		if (menuRoot != null)
		{
		    List<UIControl_ToggleButton> result = menuRoot.FindControls<UIControl_ToggleButton>();
		    if (result != null)
		    {
		        return result.ToArray();
		    }
		}
	    return null;
	}
	
	private void UpdatePanelWithLevelInfo(int level, string titleFromXml)
	{
		if (titleLabel != null)
		{
			titleLabel.text = titleFromXml;
		}
		// Stats come from per-level keys such as PlanetsSettled_4, defaulting to 0. Values under
		// 10 get a leading zero, so 7 shows as 07 and 12 as 12.
		int planetsDestroyed = PersistentData.GetInt("PlanetsDestroyed_" + level, 0);
		int planetsSettled = PersistentData.GetInt("PlanetsSettled_" + level, 0);
		int enemiesDestroyed = PersistentData.GetInt("EnemiesDestroyed_" + level, 0);
		string prefix = (planetsSettled < 10) ? "0" : string.Empty;
		if (gridDisplay0 != null)
		{
			gridDisplay0.text = prefix + planetsSettled.ToString();
		}
		prefix = (planetsDestroyed < 10) ? "0" : string.Empty;
		if (gridDisplay1 != null)
		{
			gridDisplay1.text = prefix + planetsDestroyed.ToString();
		}
		prefix = (enemiesDestroyed < 10) ? "0" : string.Empty;
		if (gridDisplay2 != null)
		{
			gridDisplay2.text = prefix + enemiesDestroyed.ToString();
		}
	}
}
