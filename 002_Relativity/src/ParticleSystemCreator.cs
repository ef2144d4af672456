/*
 * Maps a particle system type to a prefab in Resources and returns a new instance of it, or null
 * if the prefab does not load as a GameObject.
 */
using UnityEngine;

public class ParticleSystemCreator 
{
	public ParticleSystemCreator()
	{
	}
	
	public static GameObject Create(ParticleSystemType particleSystemType)
	{
		GameObject particleSystemPrefab = null;
		switch(particleSystemType)
		{
			case ParticleSystemType.ShipBackBooster:
				particleSystemPrefab = Resources.Load("Particles/NewBackBooster") as GameObject;
				break;
			case ParticleSystemType.ShipFrontBooster:
				particleSystemPrefab = Resources.Load("Particles/NewFrontBooster") as GameObject;
				break;
			case ParticleSystemType.ShipSideBoosterLeft:
				particleSystemPrefab = Resources.Load("Particles/NewLeftBooster") as GameObject;
				break;
			case ParticleSystemType.ShipSideBoosterRight:
				particleSystemPrefab = Resources.Load("Particles/NewRightBooster") as GameObject;
				break;
			case ParticleSystemType.HabitablePlanet:
			case ParticleSystemType.Sun:
			// HabitablePlanet, Sun and any value without its own case all share the
			// HabitablePlanets prefab.
			default:
				particleSystemPrefab = Resources.Load("Particles/HabitablePlanets") as GameObject;
				break;
		}
		
		if(particleSystemPrefab != null)
		{
			// The prefab is loaded again on every call, and each call returns a separate instance.
			return Object.Instantiate(particleSystemPrefab) as GameObject;
		}
		
		return null;
	}

}
