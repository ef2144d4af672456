/*
 * Keeps a table of explosion particle prefabs for each kind of explosion and spawns a randomly
 * chosen one that drifts at a given velocity. The static constructor fills the table through
 * ReloadPrefabs, which can be called again later to reload it. The variants for each kind are
 * found by loading the prefix followed by 0, 1, 2 and so on until a load returns null. Create
 * checks a persistent setting, picks a random variant, instantiates it and attaches a
 * ConstantMovement that carries the velocity.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public static class Explosion
{
	public enum Type
	{
		Tiny = 0,
		Small,
		Medium,
		Large,
		Slowdown,
		SlowdownReverse,
		Tweak
		
	}
	
	static Explosion()
	{
		ReloadPrefabs();
	}
	
	// Useful for tweaking the particles
	public static void ReloadPrefabs()
	{
		// A new dictionary replaces the old one, so a reload drops the earlier arrays; every Type
		// member gets an entry, so the lookup in GetRandom finds each of these values.
		allExplosions = new Dictionary<Type, UnityEngine.Object[]>();
		allExplosions[Type.Tiny] = LoadExplosions("Particles/Explosion_Tiny_");
		allExplosions[Type.Small] = LoadExplosions("Particles/Explosion_Small_");
		allExplosions[Type.Medium] = LoadExplosions("Particles/Explosion_Medium_");
		allExplosions[Type.Large] = LoadExplosions("Particles/Explosion_Large_");
		allExplosions[Type.Slowdown] = LoadExplosions("Particles/Explosion_Slowdown_");
		allExplosions[Type.SlowdownReverse] = LoadExplosions("Particles/Explosion_Slowdown_Reverse_");
		allExplosions[Type.Tweak] = LoadExplosions("Particles/Explosion_Tweak_");
	}

	private static UnityEngine.Object[] LoadExplosions(string prefix)
	{
		List<UnityEngine.Object> prefabs = new List<UnityEngine.Object>();
		int iExplosionNumber = 0;
		UnityEngine.Object explosion = Resources.Load(prefix + iExplosionNumber);
		// The numbering must run without gaps from 0: if prefix0, prefix1 and prefix3 exist, the
		// loop stops at the missing prefix2 and returns two prefabs, and a missing prefix0 gives
		// an empty array.
		while (explosion != null)
		{
			prefabs.Add(explosion);
			iExplosionNumber++;
			explosion = Resources.Load(prefix + iExplosionNumber);
		}
		
		return prefabs.ToArray();
	}
	
	private static UnityEngine.Object GetRandom(Type type)
	{
		UnityEngine.Object[] explosions = allExplosions[type];
		// An empty array makes this return null, and Create then spawns nothing.
		if (explosions != null && explosions.Length > 0)
		{
			// The integer overload of Random.Range excludes its upper bound, so idx runs from 0 to
			// Length-1.
			int idx = UnityEngine.Random.Range(0, explosions.Length);
			return explosions[idx];
		}
		return null;
	}
	
	public static void Create(Vector3 pos, Vector3 vel, Type type = Type.Small)
	{
		// The default of 1 means explosions are on when the setting has never been stored.
		if( PersistentData.GetInt("Game_Enable_Explosions", 1) == 1 )
		{
			UnityEngine.Object prefab = GetRandom(type);
			if( prefab != null )
			{
				// If the prefab is not a GameObject, the cast gives null and no position or
				// movement is set.
				GameObject go = GameObject.Instantiate( prefab ) as GameObject;
				if( go != null )
				{
					go.transform.position = pos;
					ConstantMovement cm = go.AddComponent<ConstantMovement>();
					cm.velocity = vel;
				}
			}
		}
	}
	
	private static Dictionary<Type, UnityEngine.Object[]> allExplosions;
}
