/*
 * Human-side god with a cyan map colour that hands each planet's update to its PlayerPlanet, when
 * one exists.
 */
using UnityEngine;

public class Player : God
{
	public Player ()
	: base()
	{
		MapColour = new Color (0.0f, 0.8f, 1.0f, 1.0f);
		flagColour = new Vector3 (0.0f, 0.0f, 0.4f);
		
		type = God.GodType_Player;
	}
	
	public override void UpdatePlanet (Planet plan, float gameTime )
	{
		PlayerPlanet pplan = plan.PlayerPlanet;
		
		if (pplan != null) {
			pplan.Update (gameTime);
		}
	}
}
