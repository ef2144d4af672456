/*
 * Draws a planet as a textured sphere. An optional config file named after the texture can choose
 * the shader and list tint colours. StartRendering adds a collider and a hit listener, then picks
 * a tint from the planet's name hash or its forced tint. Each Update adds an atmosphere shell at
 * high LOD when zoomed in on a planet with a low habitable level. It also spawns small explosions
 * while the planet is attacked and nothing is docked, sizes the collider by camera zoom, and
 * refreshes the owner glow.
 */
using UnityEngine;
using Priralin;

public class RenderObject_Planet : RenderObject_Sphere
{
	private GameObject atmosphere = null;
	private ConfigFileContents config = null;
	private int tintIndex = 0;
	public float lastColliderSize = 0;
	private float battleEffectTimer = 0.0f;
	
	public RenderObject_Planet(RelativityObject obj) : base(obj)
	{
		// The override below makes this "Textures/Planets/<texture>_cfg". Without that asset,
		// config stays null, so there are no tints and the default shader is used.
		string configName = TextureName() + "_cfg";
		TextAsset textAsset = Resources.Load(configName) as TextAsset;
		if (textAsset != null)
		{
			config = ConfigFileParser.ParseTextAsset(textAsset, null);
		}
	}

	public override void StartRendering()
	{
		base.StartRendering();
		
		gameObject.name = "Planet:" + gameObject.name + ":" + relativityObject.TextureName;
		SphereCollider collider = gameObject.AddComponent<SphereCollider>();
		// Starts at 1, the same size UpdateCollider uses at low zoom.
		lastColliderSize = 1.0f;
		collider.radius = lastColliderSize;
		collider.isTrigger = false;
		DiskHitListener hitListener = gameObject.AddComponent("DiskHitListener") as DiskHitListener;
		hitListener.obj = relativityObject;
		
		int totalTints = CountTotalColorTints();
		if (totalTints > 0)
		{
			int tintApply = 0;
			Planet planet = relativityObject as Planet;
			if (planet != null && planet.Name != null)
			{
				// C# % keeps the sign of the dividend, hence the flip. For example, a hash of -7
				// with 3 tints gives 7 % 3 = 1, and a forceTint of 5 with 3 tints gives 2.
				int hashCode = planet.Name.GetHashCode();
				if (hashCode < 0)
					hashCode = -hashCode;	// Can't get a negative number back from a mod operator
				if (planet.forceTint >= 0)
					hashCode = planet.forceTint;
				tintApply = hashCode % totalTints;
			}
			ApplyTint(tintApply);
		}
	}
	
	private Planet GetPlanet()
	{
		if (relativityObject == null)
			return null;
		else 
			return  relativityObject as Planet;
	}

	public int CountTotalColorTints()
	{
		// ApplyTint looks up "tintcolor_<index>", so an index from the modulo only finds a colour
		// when the keys run from 0 without gaps; otherwise an error is logged.
		if (config != null) return config.CountItems("tintcolor_");
		return 0;
	}
	
	public void ApplyTint(int tintIndex)
	{
		if (config != null && config.ContainsKey("tintcolor_" + tintIndex) && gameObject != null && gameObject.renderer != null && gameObject.renderer.material != null)
		{
			// The shader must expose "_Tint". tintIndex is stored only when the colour is applied.
			gameObject.renderer.material.SetColor("_Tint", config.GetColor("tintcolor_" + tintIndex, Color.magenta));
			this.tintIndex = tintIndex;
		}
		else
		{
			Debug.LogError("Failed applying color tint index " + tintIndex);
		}
	}
	
	public int GetTintIndex()
	{
		return tintIndex;
	}
	
	protected override Shader LoadShader()
	{
		if (config != null && config.ContainsKey("shader"))
		{
			// Falls back to DiffAmbTex when the config names no shader or the named shader fails
			// to load.
			Shader s = Resources.Load(config.GetString("shader", string.Empty)) as Shader;
			if (s != null)
				return s;
			Debug.LogError("Failed loading shader " + config.GetString("shader", string.Empty));
		}
		return Resources.Load("Shaders/DiffAmbTex") as Shader;
	}
	
	protected override string TextureName()
	{
		return "Textures/Planets/" + relativityObject.TextureName;
	}
	
	public override void StopRendering()
	{
		if (atmosphere != null)
		{
			GameObject.Destroy(atmosphere);
			atmosphere = null;
		}
		base.StopRendering();
	}
	
	public void UpdateCollider()
	{
		SphereCollider collider = (SphereCollider)gameObject.GetComponent("SphereCollider");
		float cameraZoom = CameraPan.singleton.cameraZoom;
		float colliderRadiusSize = 1.0f;
		// Zoom above 4 gives radius 2, above 2.5 gives 1.5, and anything else gives 1; for
		// example, zoom 3 gives 1.5.
		if (cameraZoom > 4)
			colliderRadiusSize = 2.0f;
		else if (cameraZoom > 2.5f)
			colliderRadiusSize = 1.5f;
		
		
		// The tiers differ by at least 0.5, so the radius is written only when the tier changes.
		float delta = Mathf.Abs(lastColliderSize - colliderRadiusSize);
		if (delta > 0.1f)
		{
			lastColliderSize = colliderRadiusSize;
			collider.radius = lastColliderSize;
		}
	}
	
	public override void Update()
	{
		// Base Update may restart rendering, so gameObject is checked afterward.
		base.Update();
		if (gameObject == null)
			return;
		UpdateAtmosphere();
		UpdateBattleEffects();
		UpdateCollider();
		UpdateGlow("Textures/Planets/glow", 1.0f);
	}
	
	private void UpdateAtmosphere()
	{
		if (ShouldHaveAtmosphere())
		{
			if (atmosphere == null)
			{
				atmosphere = CreateAtmosphere();
				
			}
			// Turns the shell toward the orbited object's GameObject, with the target's y
			// flattened so it turns only about the vertical axis.
			if (atmosphere != null && relativityObject != null && relativityObject.Orbits != null)
			{
				atmosphere.transform.position = gameObject.transform.position;
				Vector3 lookAt = relativityObject.Orbits.Object.renderObj.gameObject.transform.position;
				lookAt.y = atmosphere.transform.position.y;
				atmosphere.transform.LookAt(lookAt);
			}
		}
		else if (atmosphere != null)
		{
			GameObject.Destroy (atmosphere);
		}
	}
	
	private GameObject CreateAtmosphere()
	{
		Shader zShader = Resources.Load("Shaders/Atmosphere") as Shader;
		if (zShader != null)
		{
			Texture tex = (Texture) Resources.Load("Textures/Planets/planet_atmosphere");
			if (tex != null)
			{
				Material material = new Material(zShader);
				material.mainTexture = tex;
				// Reuses the planet's own prefab as a child scaled by 1.065, so the shell sits
				// slightly outside the planet and follows its scale.
				GameObject atmosphere = GameObject.Instantiate( Resources.Load(meshName)) as GameObject;
				atmosphere.transform.parent = gameObject.transform;
				atmosphere.transform.localScale = new Vector3(1.065f, 1.065f, 1.065f);
				MeshRenderer renderer = atmosphere.GetComponent("MeshRenderer") as MeshRenderer;
				renderer.material = material;
				return atmosphere;
			}
		}
		// Returns null when the shader or texture is missing, and UpdateAtmosphere tries again on
		// the next frame.
		return null;
	}
	
	private bool ShouldHaveAtmosphere()
	{
		if (UserSettings.graphicsLOD == GraphicsLOD.HIGH && CameraPan.singleton.cameraZoom < 3.0f)
		{
			Planet planet = relativityObject as Planet;
			if (planet != null && planet.HabitableLevel <= 1)
			{
				return true;
			}
		}
		return false;
	}
	
	private void UpdateBattleEffects()
	{
		Planet planet = relativityObject as Planet;
		if (gameObject != null && planet != null && planet.AttackListHead != null && planet.DockedListHead == null)
		{
			// While inactive the timer is held at zero, so an explosion fires on the first active
			// frame.
			if (!gameObject.active)
			{
				battleEffectTimer = 0.0f;
				return;
			}
			
			battleEffectTimer -= Time.deltaTime;
			if (battleEffectTimer <= 0.0f)
			{
				Vector3 randomOffset = Vector3.zero;
				// Random.Range with ints excludes the upper bound, so each component is -10 to 9.
				// The loop rejects the zero vector so normalizing is defined, and the explosion
				// lands Radius plus 3 from the center.
				while (randomOffset.sqrMagnitude < 0.01f)
					randomOffset = new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10));
				randomOffset = randomOffset.normalized;
				Explosion.Create(gameObject.transform.position + randomOffset*(planet.Radius+3), Vector3.zero, Explosion.Type.Tiny);
				
				// LOW LOD spaces explosions 2.5 to 4.5 seconds apart, and other levels 0.5 to 1.2
				// seconds.
				if (UserSettings.graphicsLOD == GraphicsLOD.LOW)
					battleEffectTimer = Random.Range(2.5f, 4.5f);
				else
					battleEffectTimer = Random.Range(0.5f, 1.2f);
			}
		}
	}
}
