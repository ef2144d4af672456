/*
 * Fills the labels and face sprite of a planet info popup from values passed in by the caller.
 * Each setter first checks that its target is assigned, so a popup without that widget just skips
 * the write. SetExtraInfo picks a block of flavour text from the planet's owner and habitability.
 * SetSidebarValues passes five counts to the sidebar, which writes each one into its label array
 * by a fixed id.
 */
using UnityEngine;

public class PlanetInfoHUDController : PopupController {
		
	public SidebarPopupController sideBarController;
	public UILabel populationLabel;
	public UILabel planetName;
	public UISprite faceSprite;
	public UILabel infoLabel;
	
	
	public override void OnStart () {
	}
	
	public void SetHappiness(int happinessLevel) {		
		if (faceSprite != null) {
			// The sprite name is built from the level, so level 2 looks up a sprite named
			// "happy2".
			faceSprite.spriteName = "happy" + happinessLevel;
		}
	}
	
	public void SetPopulation(int population) {
		if (populationLabel != null) {
			// The label shows the word and the count on two lines, so 1200 becomes " POP\n1200".
			populationLabel.text = " POP\n" + population;
		}
	}
	
	public void SetName(string name) {
		if (planetName != null) {
			planetName.text = name;
		}
	}
	
	public void SetExtraInfo(Planet plan) {
		if (infoLabel != null) {
			// An OwnerGod of GOD_ALIEN gets the slime text, any negative value is treated as unowned,
			// and every other owner leaves the label empty.
			if (plan.OwnerGod == God.GOD_ALIEN) {
				infoLabel.text = "Squishian\nPlanet!";
				infoLabel.text += "\n\nThis Planet";
				infoLabel.text += "\nis covered in";
				infoLabel.text += "\npink slime!";
			} else if (plan.OwnerGod < 0) {
				// The first check compares against the terraform level of the human god, so a planet
				// within reach shows as habitable before the raw habitability bands are tried.
				if (plan.HabitableLevel <= game.Gods[God.GOD_HUMAN].TerraformLevel) {
					infoLabel.text = "This Planet is";
					infoLabel.text += "\nHabitable.";
					infoLabel.text += "\n\nGet over here";
					infoLabel.text += "\nand colonise it!";
				} else if (plan.HabitableLevel < 2) {
					infoLabel.text = "This Planet ";
					infoLabel.text += "\nwould be ";
					infoLabel.text += "\nHabitable if ";
					infoLabel.text += "\nyou only had";
					infoLabel.text += "\nsome tech to alter";
					infoLabel.text += "\nthe atmosphere.";
				} else if (plan.HabitableLevel < 3) {
					infoLabel.text = "This Planets ";
					infoLabel.text += "\nclimate is";
					infoLabel.text += "\nout of control.";
					infoLabel.text += "\nYou will need ";
					infoLabel.text += "\nsome good tech";
					infoLabel.text += "\nto make it";
					infoLabel.text += "\nHabitable.";
				} else if (plan.HabitableLevel < 4) {
					infoLabel.text = "This Planet ";
					infoLabel.text += "\nwill need a";
					infoLabel.text += "\nlot of work";
					infoLabel.text += "\nto make it";
					infoLabel.text += "\nHabitable.\n";
				} else {
					infoLabel.text = "This Planet ";
					infoLabel.text += "\nis so extreme";
					infoLabel.text += "\nit will never";
					infoLabel.text += "\nbe Habitable";
					infoLabel.text += "\nfor your";
					infoLabel.text += "\nToodians.";
				}
			} else {
				infoLabel.text = string.Empty;
			}
		}
	}
	
	public void SetSidebarValues(int numShips, int numSpaceTimeBombs, int numSpaceTimeWaves, int numWormholes, int numBuildQueue) {
		if (sideBarController != null) {
			// The ids index the sidebar's label array in this order: ships, bombs, waves,
			// wormholes, build queue. That array must therefore hold at least five labels.
			sideBarController.SetLabelWithID(0, numShips);
			sideBarController.SetLabelWithID(1, numSpaceTimeBombs);
			sideBarController.SetLabelWithID(2, numSpaceTimeWaves);
			sideBarController.SetLabelWithID(3, numWormholes);
			sideBarController.SetLabelWithID(4, numBuildQueue);
		}
	}
}
