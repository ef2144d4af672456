/*
 * Base renderer for one RelativityObject. It owns a main GameObject parented under a shared
 * "RenderObjects" root, a fixed number of particle-system slots, and an owner glow. StartRendering
 * allocates the slots, records the graphics LOD and builds the GameObject through the overridable
 * CreateGameObject. StopRendering destroys the GameObject, the slot objects and the glow. Update
 * rebuilds everything when the LOD setting no longer matches the recorded one. Subclasses add
 * their components in StartRendering and call UpdateGlow from their own Update.
 */
using UnityEngine;

public class RenderObject
{
	public Color color = Color.white;
	
	public RenderObject(RelativityObject obj)
	{
		relativityObject = obj;
	}
	
	public virtual void Update()
	{
		// A mismatch tears down and restarts rendering, so LOD-dependent choices such as shaders
		// and shadows are redone.
		if (UserSettings.graphicsLOD != currentGraphicsLOD)
		{
			StopRendering();
			StartRendering();
		}
	}
	
	public virtual GameObject CreateGameObject()
	{
		return new GameObject();
	}
	
	public virtual void StartRendering()
	{
		// NumParticleSystems must be set before this runs and left unchanged until StopRendering,
		// because StopRendering walks this array using that count.
		particleSystems = new GameObject[NumParticleSystems];
		particleSystemType = new ParticleSystemType[NumParticleSystems];
		for (int idx = 0; idx < NumParticleSystems; ++idx)
			particleSystemType[idx] = ParticleSystemType.None;
		currentGraphicsLOD = UserSettings.graphicsLOD;
		gameObject = CreateGameObject();
		if (gameObject != null)
			gameObject.transform.parent = renderObjectRoot.transform;
	}
	
	public virtual void StopRendering()
	{
		if (gameObject != null)
		{
			GameObject.Destroy(gameObject);
			gameObject = null;
		}
		
		if (particleSystems != null)
		{
			
			for (int idx = 0; idx < NumParticleSystems; ++idx)
			{
				if (particleSystems[idx] != null)
				{
					GameObject.Destroy(particleSystems[idx]);
					particleSystems[idx] = null;
				}
			}
		}
		DestroyGlow();
	}
	
	public GameObject GetGameObject()
	{
		return gameObject;
	}
	
	/// <summary>
	/// Needs StartRendering to have allocated the slots and an idx within NumParticleSystems.
	/// </summary>
	public void StopEmit(int idx)
	{
		if (particleSystems[idx] != null)
		{
			ParticleSystem particleSystem = particleSystems[idx].GetComponent<ParticleSystem>();
			particleSystem.enableEmission = false;
		}
	}
	
	public void StartEmit(int idx)
	{
		if (particleSystems[idx] != null)
		{
			ParticleSystem particleSystem = particleSystems[idx].GetComponent<ParticleSystem>();
			particleSystem.enableEmission = true;
		}
	}
	
	/// <summary>
	/// Replaces the slot's object only when the requested type differs. If the slot already holds
	/// the requested type, nothing is created and null is returned. Requesting None destroys the
	/// slot's object and records None. When creation fails, None is recorded so a later call tries
	/// again.
	/// </summary>
	public GameObject SetParticleSystem(ParticleSystemType desiredSystem, int idx=0)
	{
		if (particleSystemType[idx] != desiredSystem && particleSystems[idx] != null)
		{
			GameObject.Destroy(particleSystems[idx]);
			particleSystems[idx] = null;
		}
		
		if (desiredSystem != ParticleSystemType.None && particleSystems[idx] == null)
		{
			particleSystems[idx] = ParticleSystemCreator.Create(desiredSystem);
			if (particleSystems[idx] != null)
			{
				GameObject obj = particleSystems[idx];
				// Assigning a parent keeps the world transform and changes the local rotation, so
				// the created object's own local rotation is restored after parenting.
				Quaternion originalRotation = obj.transform.localRotation;
				
				if (gameObject != null)
					obj.transform.parent = gameObject.transform;
				
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = originalRotation;
				particleSystemType[idx] = desiredSystem;
				return obj;
			}
			else
			{
				Debug.LogError("Failed to create particle system " + desiredSystem);
				particleSystemType[idx] = ParticleSystemType.None;
			}
		}
		else
		{
			particleSystemType[idx] = desiredSystem;
		}
		return null;
	}
	
	protected void UpdateGlow(string prefabPrefix, float scale = 1.0f)
	{
		RelativityObject relObj = relativityObject;
		if (relObj != null)
		{
			// The glow is only rebuilt when the owner changes; owner GOD_ALIEN gets the _squishian prefab,
			// any other non-negative owner the _toodian one. Needs gameObject to exist.
			if (relObj.OwnerGod >= 0 && glow_OwnerGod != relObj.OwnerGod)
			{
				// Recreate the glow due to our owner change
				DestroyGlow();
				if (relObj.OwnerGod == God.GOD_ALIEN)
					glow = GameObject.Instantiate( Resources.Load(prefabPrefix + "_squishian")) as GameObject;
				else
					glow = GameObject.Instantiate( Resources.Load(prefabPrefix + "_toodian")) as GameObject;
				
				glow.transform.parent = gameObject.transform;
				glow.transform.localPosition = Vector3.zero;
				glow_OwnerGod = relObj.OwnerGod;
			}
			else if (relObj.OwnerGod < 0)
			{
				// We don't own it anymore, so remove the glow
				DestroyGlow();
			}
		}
			
		// Scale the glow with the camera zoom
		if (glow != null)
		{
			// Interpolates from 0.245 at normalized zoom 0 to 0.29 at zoom 1, then multiplies by
			// scale. For example, zoom 0.5 with scale 1 gives 0.2675.
			Vector3 largeScale = new Vector3(0.245f,0.245f,0.245f);
			Vector3 smallScale = new Vector3(0.29f, 0.29f, 0.29f);
			glow.transform.localScale = (largeScale + (smallScale - largeScale) * CameraPan.singleton.GetCameraZoomNormalized())*scale;
		}
	}
	
	private void DestroyGlow()
	{
		if (glow != null)
		{
			GameObject.Destroy(glow);
			glow = null;
			// Resetting the recorded owner makes the next UpdateGlow rebuild the glow if the
			// object is still owned.
			glow_OwnerGod = -1;
		}
	}
	
	/// <summary>
	/// Created on first access and shared by every render object as the parent of its GameObject.
	/// </summary>
	public static GameObject renderObjectRoot {
		get
		{
			if (sRenderObjectRoot == null)
			{
				sRenderObjectRoot = new GameObject("RenderObjects");
			}
			return sRenderObjectRoot;
		}
	}
	
	private GameObject[] particleSystems;
	private ParticleSystemType[] particleSystemType;
	protected GraphicsLOD currentGraphicsLOD;
	public GameObject gameObject;
	public int NumParticleSystems = 1;
	protected RelativityObject relativityObject;
	private static GameObject sRenderObjectRoot;
	
	// Glow stuff
	private GameObject glow;
	private int glow_OwnerGod = -1;
}
