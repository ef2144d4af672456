/*
 * Base class for gravitating bodies that move on a 2D plane. Each body sinks a height well into a
 * shared surface and pulls on the others. Bodies are chained in a doubly linked list through Next
 * and Previous. Each frame the caller runs ClearHeightAndAccel on every body, then
 * CalculateHeightAndAccel2 on each one: it walks forward from that body and adds to both members
 * of every pair. Update then integrates motion, slowing acceleration with a gamma factor as speed
 * nears the cap of 40. It also runs the fade-in and fade-out timers that scale every gravity
 * effect. SaveObjectData and LoadObjectData use one line-per-value text layout in the same order.
 */
using System;
using UnityEngine;
using System.IO;
using System.Globalization;

public abstract partial class RelativityObject
{ 
	/// <summary>
	/// Bit values for objectFlags; IsFixed reads and writes the ObjFlag_Fixed bit.
	/// </summary>
	public const int ObjFlag_Fixed = 1;
	public const int ObjFlag_Selectable = 4;


	/// <summary>
	/// Type codes used by Type, Create and the interaction checks; Create builds objects only for
	/// Planet, Star, BlackHole, Debris, Ship, Wave and Wormhole.
	/// </summary>
	public const int ObjectType_Undefined = 0;
	public const int ObjectType_Planet = 1;
	public const int ObjectType_Star = 2;
	public const int ObjectType_Debris = 3;
	public const int ObjectType_Ship = 4;
	public const int ObjectType_Projectile = 5;
	public const int ObjectType_Wave = 6;
	public const int ObjectType_BlackHole = 7;
	public const int ObjectType_Wormhole = 8;
	public const int ObjectType_RobotBase = 9;		// no object has it yet; Wormhole.HitObject tests it

	/// <summary>
	/// Seconds per red flash cycle in GetMapFlashColor.
	/// </summary>
	public const float MAP_FLASH_LENGTH = 0.7f;

	/// <summary>
	/// Scale and offset for the two effect radii, which are computed as mass * gamma * PER_MASS +
	/// OFFSET. With mass 100 and gamma 1 this gives linearRadius 1515 and maxRadius 2520.
	/// </summary>
	public float LINEAR_DISTANCE_PER_MASS = 15.0f;
	public float MAXRANGE_DISTANCE_PER_MASS = 25.0f;
	public float LINEAR_DISTANCE_OFFSET = 15.0f;
	public float MAXRANGE_DISTANCE_OFFSET = 20.0f;


	/// <summary>
	/// Links of the intrusive object list; CalculateHeightAndAccel2 walks forward from next, so
	/// each pair is visited once.
	/// </summary>
	protected RelativityObject next;
	protected RelativityObject previous;

	public RenderObject renderObj;

	/// <summary>
	/// Owner id, -1 when unowned; InCheckRadius ignores ships whose owner is negative and wormholes
	/// whose owner is not positive.
	/// </summary>
	protected int ownerGod;

	protected int objIndex;

	protected Galaxy galaxy;
	

	protected int type;

	protected Vector2 position;
	protected Vector2 velocity;
	/// <summary>
	/// Sum of pull from other bodies, rebuilt each frame by the height-and-accel passes and read by
	/// Update.
	/// </summary>
	protected Vector2 gravityAccel;
	/// <summary>
	/// Extra acceleration added to gravity in Update and cleared at the end of it, so it has to be
	/// set again every frame.
	/// </summary>
	protected Vector2 externalAccel;
	protected Vector3 lightingDir;
	protected Vector2 forwardsDirection;
	
	/// <summary>
	/// Bounding square of half-size maxRadius around position, refreshed by Update.
	/// </summary>
	protected Vector2 effectMin;
	protected Vector2 effectMax;

	/// <summary>
	/// Accumulator for this frame's height; height is set from it once a pass finishes.
	/// </summary>
	protected float newHeight;
	protected float height;
	
	protected float waveHeight;
	protected float waveDamp;
	
	public float width;

	protected float radius;
	protected float checkRadius;
	protected float gravity;

	protected float gravityEffect;
	
	protected float extraProjectileRadius;

	protected RelativityObject nearestEnemyObject;
	protected float distToObject;

	protected float linearRadius;
	protected float maxRadius;
	
	protected float mass;
	/// <summary>
	/// Lorentz-style factor: 1 at rest, rising toward infinity as speed nears 40. It divides
	/// acceleration and scales mass in the gravity and radius formulas.
	/// </summary>
	protected float gamma;
	
	/// <summary>
	/// Fade-in and fade-out timers; in GetHeightModifier and ModifyGrid the ratios current/total
	/// scale the well depth.
	/// </summary>
	protected float addInTime;
	protected float currentAddInTime;
	
	protected float fadeOutTime;
	protected float currentFadeOutTime;
	
	/// <summary>
	/// Body this one is held in orbit around, plus the target radius, speed and strength used by
	/// the orbit-hold steering in Update.
	/// </summary>
	protected ObjectLink orbits;
	protected float originalOrbitalDist;
	protected float orbitalDist;
	protected float orbitHoldStrength;
	protected float maxOrbitHoldDist;
	protected float orbitHoldSpeed;
	protected float orbitHoldGrav;
	protected float habitableParticleRate;
	protected float habitableParticleTimer;
	protected float speedModifier;
	
	protected float gravityModifier;
	public string textureName;
	
	protected int objectFlags;
	
	public float maxEffectZoom;
	public float falloffZoom;
	
	public float mapFlashTimer;
	
	public float extraDist;
	
	private Texture2D texture;
	
	/// <summary>
	/// Sets defaults for a generic body and draws a fresh objIndex from the game for each
	/// construction; LoadObjectData later overwrites that index.
	/// </summary>
	public RelativityObject ()
	{
		textureName = "sun1";
		
		radius = 8.0f;
		checkRadius = 0.0f;
		
		mass = 100.0f;
		
		gravity = 100.0f;
		
		gamma = 1.0f;
		
		position = new Vector2 (0.0f, 0.0f);

		effectMin = new Vector2 (0.0f, 0.0f);
		
		effectMax = new Vector2 (0.0f, 0.0f);
		
		position = new Vector2 (0.0f, 0.0f);
		
		velocity = new Vector2 (0.0f, 0.0f);
		
		lightingDir = Vector3.Normalize(new Vector3(-1.0f, -1.0f, 0.0f));
		
		IsFixed = false;
		speedModifier = 1.0f;
		gravityModifier = 1.0f;
		
		width = 0.7f;
		
		addInTime = 3.0f;
		currentAddInTime = 0.0f;
		
		currentFadeOutTime = 0.0f;
		fadeOutTime = 0.0f;
		
		waveDamp = 1.0f;
		
		renderObj = null;
		
		orbitHoldGrav = 0.0f;

		Type = ObjectType_Undefined;

		orbits = null;
		orbitalDist = 0.0f;
		originalOrbitalDist = 0.0f;

		orbitHoldSpeed = 0.0f;

		nearestEnemyObject = null;
		distToObject = 1000000.0f;
		habitableParticleRate = 0.007f;
		
		habitableParticleTimer = 0.0f;
		
		forwardsDirection = new Vector2(1.0f, 1.0f);
		
		objIndex = game.AllocateObjIndex();

		orbits = new ObjectLink(null);
		ownerGod = -1;
		
		extraProjectileRadius = 0.0f;
		
		// Initial radii use gamma 1; Update recomputes them every frame from the current gamma.
		maxRadius = mass * gamma * MAXRANGE_DISTANCE_PER_MASS + MAXRANGE_DISTANCE_OFFSET;
		linearRadius = mass * gamma * LINEAR_DISTANCE_PER_MASS + LINEAR_DISTANCE_OFFSET;
		
		maxEffectZoom = 2.0f;
		falloffZoom = 1.5f;
		
		mapFlashTimer = -1.0f;
	}
	
	/// <summary>
	/// Returns null when nothing is rendering, for example before AddRenderObject or after
	/// RemoveRenderObject.
	/// </summary>
	public GameObject GetGameObject()
	{
		if (renderObj != null)
		{
			return renderObj.GetGameObject();
		}
		else
		{
			return null;
		}
	}
	
	public RelativityObject Next
	{
		get { return next; }
		set { next = value; }
	}
	
	public RelativityObject Previous
	{
		get { return previous; }
		set { previous = value; }
	}
	
	public RelativityObject NearestEnemyObject
	{
		get { return nearestEnemyObject; }
		set { nearestEnemyObject = value; }
	}

	public ObjectLink Orbits
	{
		get { return orbits; }
		set { orbits = value; }
	}

	public Galaxy Galaxy
	{
		get { return galaxy; }
		set { galaxy = value; }
	}
	
	public Vector2 Position
	{
		get { return position; }
		set { position = value; }
	}

	/// <summary>
	/// Maps the plane's y to world z and puts the surface height on world y.
	/// </summary>
	public Vector3 Position3D
	{
		get { return new Vector3(position.x, height, position.y); }
	}
	
	public Vector2 Velocity
	{
		get { return velocity; }
		set { velocity = value; }
	}
	
	/// <summary>
	/// Also derives the render width and particle rate, so radius 8 gives width 0.8 and rate 0.025.
	/// </summary>
	public float Radius
	{
		get { return radius; }
		set
		{	
			radius = value;
			width = 0.1f * radius;
			habitableParticleRate = 0.2f / radius;
		}
	}

	public float LinearRadius
	{
		get { return linearRadius; }
	}
	
	public float NewHeight
	{
		get { return newHeight; }
		set { newHeight = value; }
	}
	
	public float WaveHeight
	{
		get { return waveHeight; }
		set { waveHeight = value; }
	}
	
	public float DistToObject
	{
		get { return distToObject; }
		set { distToObject = value; }
	}
	
	public float CheckRadius
	{
		get { return checkRadius; }
		set { checkRadius = value; }
	}
	
	public float ExtraProjectileRadius
	{
		get { return extraProjectileRadius; }
		set { extraProjectileRadius = value; }
	}
	
	public int ObjIndex { get { return objIndex; } }
	
	public int ObjectFlags
	{
		get { return objectFlags; }
		set { objectFlags = value; }
	}
	
	public int OwnerGod
	{
		get { return ownerGod; }
		set { ownerGod = value; }
	}
	
	/// <summary>
	/// Sets or clears only the ObjFlag_Fixed bit and leaves the other flags untouched.
	/// </summary>
	public bool IsFixed
	{
		get { return ((objectFlags & ObjFlag_Fixed) != 0); }
		set
		{
			if (value == true)
			{
				objectFlags |= ObjFlag_Fixed;
			}
			else
			{
				objectFlags &= ~(ObjFlag_Fixed);
			}
		}
	}
	
	public float Gravity
	{
		get { return gravity; }
	}
	
	public float FadeOutTime
	{
		get { return fadeOutTime; }
	}
	
	public float Height
	{
		get { return height; }
		set { height = value; }
	}
	
	public float Gamma
	{
		get { return gamma; }
		set { gamma = value; }
	}
	
	/// <summary>
	/// Also recomputes gravity as gamma * mass and gravityEffect as 30 * sqrt(gravity). Mass 100 at
	/// gamma 1 gives gravity 100 and effect 300.
	/// </summary>
	public float Mass
	{
		get { return mass; }
		set 
		{ 
			mass = value;
			gravity = gamma * mass;
			gravityEffect = 30.0f * Mathf.Sqrt(gravity);
		}
	}
	
	public float AddInTime
	{
		get { return addInTime; }
		set { addInTime = value; }
	}
	
	public float CurrentAddInTime
	{
		get { return currentAddInTime; }
		set { currentAddInTime = value; }
	}
	
	public float CurrentFadeOutTime
	{
		get { return currentFadeOutTime; }
		set { currentFadeOutTime = value; }
	}
	
	public float GravityEffect
	{
		get { return gravityEffect; }
	}
	
	public string TextureName
	{
		get { return textureName; }
		set { textureName = value; }
	}
	
	public float SpeedModifier 
	{
		get { return speedModifier; }
		set { speedModifier = value; }
	}
	
	public float GravityModifier
	{
		get { return gravityModifier; }
		set { gravityModifier = value; }
	}
	
	public int Type 
	{
		get { return type; }
		set { type = value; }
	}

	public Vector2 GravityAccel
	{
		get { return gravityAccel; }
		set { gravityAccel = value; }
	}
	
	public Vector2 ForwardsDirection
	{
		get { return forwardsDirection; }
		set { forwardsDirection = value; }
	}
	
	public Vector2 EffectMin
	{
		get { return effectMin; }
		set { effectMin = value; }
	}
	
	public Vector2 EffectMax
	{
		get { return effectMax; }
		set { effectMax = value; }
	}
	
	public Texture2D Texture
	{
		get { return texture; }
		set { texture = value; }
	}
	
	public float MaxRadius { get { return maxRadius; } }
	


	/// <summary>
	/// Subclasses override this to choose their visual; a null return means the object is never
	/// drawn.
	/// </summary>
	protected virtual RenderObject CreateRenderObject()
	{
		return new RenderObject_Disk(this, 0.2f);
	}

	/// <summary>
	/// Does nothing if a render object already exists, so repeated calls do not start a second one.
	/// </summary>
	public void AddRenderObject()
	{
		if (renderObj != null) { return; }

		renderObj = CreateRenderObject(); 

		if (renderObj != null)
		{
			renderObj.StartRendering();
		}
	}
	
	public virtual Color GetMapColor()
	{
		return new Color(0.5f, 0.5f, 0.8f, 0.3f);
	}
	
	/// <summary>
	/// Blends basecol toward red as a triangle wave with a period of MAP_FLASH_LENGTH. The timer is
	/// divided by 0.7 and only the fractional part is kept. A fraction of 0 gives pure red, 0.5
	/// gives basecol, and 0.25 gives an even mix. For example, a timer of 0.35 gives 0.5 and so
	/// basecol.
	/// </summary>
	public Color GetMapFlashColor(Color basecol)
	{
		float fullFlashTime = mapFlashTimer / MAP_FLASH_LENGTH;
		int fullFlashIter = (int)fullFlashTime;
		float fracFlashTime = fullFlashTime - fullFlashIter;
		float interp = 0.0f;
		
		if (fracFlashTime > 0.5f)
		{
			interp = 2.0f * (fracFlashTime - 0.5f);
		}
		else
		{
			interp = 2.0f * (0.5f - fracFlashTime);
		}
		
		return (interp * Color.red) + ((1.0f - interp) * basecol);
	}
	

	/// <summary>
	/// Resolves the orbit link's saved index back into an object once every object has been loaded.
	/// </summary>
	public virtual void FixLinks()
	{
		orbits.FixLink();
	}
	
	public virtual void Cleanup()
	{
		
	}
	
	public virtual void CreateExplosion()
	{
		Vector3 Pos = new Vector3(position.x, height, position.y);

		Vector3 vel = new Vector3(Velocity.x * speedModifier, 0.0f, Velocity.y * speedModifier);

		Explosion.Create(Pos, vel, Explosion.Type.Small);
	}

	public virtual void StopSounds()
	{
		
	}
	
	public virtual bool ShouldUserFire()
	{
		return false;
	}
	
	/// <summary>
	/// Starts a 5 second fade and map flash instead of removing the object at once; Update removes
	/// it when the fade runs out. A second call while fading does nothing.
	/// </summary>
	public virtual void Destroy(bool bAddParticles)
	{
		if (fadeOutTime > 0.0f)
			return;
		currentFadeOutTime = 5.0f;
		fadeOutTime = 5.0f;

		mapFlashTimer = 5.0f;
		
		// Stops the main screen from keeping a link to an object that is going away.
		if (game.MainScreen.LookAtObject.Object == this)
		{
			game.MainScreen.LookAtObject = new ObjectLink(null);
			game.MainScreen.CentralWheelMenu = null;
		}
		
		RemoveRenderObject();
		
		if (bAddParticles && IsVisible())
		{
			CreateExplosion();
			
			// Explosion volume grows with size up to radius 8; radius 4 plays at half volume.
			float gain = radius / 8.0f;
			
			if (gain > 1.0f) { gain = 1.0f; }
			
			if (type == ObjectType_Planet)
			{
				SoundManager.The().PlaySFX(SoundManager.SFX_PLANETEXPLOSION, gain);
			}
			else
			{
				SoundManager.The().PlaySFX(SoundManager.SFX_SHIPEXPLOSION, gain);
			}
		}
	}
	
	/// <summary>
	/// Strict comparisons, so a position exactly on the drawn edge counts as not visible.
	/// </summary>
	public bool IsVisible()
	{
		Vector2 min = game.MainScreen.DrawMin();
		Vector2 max = game.MainScreen.DrawMax();
		
		return position.x > min.x && position.x < max.x && position.y > min.y && position.y < max.y;
	}
	
	public virtual void HitByProjectile(Projectile Projectile)
	{
		
	}
	
	/// <summary>
	/// Writes one value per line; LoadObjectData has to read them back in this exact order,
	/// including the trailing texture name.
	/// </summary>
	public virtual void SaveObjectData(StringWriter sw)
	{
		HelperFunctions.Write(sw, position);
		HelperFunctions.Write(sw, velocity);
		HelperFunctions.Write(sw, gravityAccel);
		HelperFunctions.Write(sw, externalAccel);
		HelperFunctions.Write(sw, lightingDir);
		HelperFunctions.Write(sw, forwardsDirection);
		HelperFunctions.Write(sw, height);
		HelperFunctions.Write(sw, ownerGod);
		HelperFunctions.Write(sw, radius);
		HelperFunctions.Write(sw, mass);
		HelperFunctions.Write(sw, fadeOutTime);
		HelperFunctions.Write(sw, currentFadeOutTime);
		HelperFunctions.Write(sw, addInTime);
		HelperFunctions.Write(sw, currentAddInTime);
		HelperFunctions.Write(sw, textureName);
		
		HelperFunctions.Write(sw, objectFlags);
		HelperFunctions.Write(sw, objIndex);
		
		HelperFunctions.Write(sw, orbits.Index);
		HelperFunctions.Write(sw, orbitalDist);
		HelperFunctions.Write(sw, originalOrbitalDist);
		HelperFunctions.Write(sw, orbitHoldSpeed);
		HelperFunctions.Write(sw, orbitHoldStrength);
		HelperFunctions.Write(sw, orbitHoldGrav);
		HelperFunctions.Write(sw, maxOrbitHoldDist);

		HelperFunctions.Write(sw, textureName);
	}

	/// <summary>
	/// Radius and Mass go through their setters, so width, particle rate, gravity and gravityEffect
	/// are rebuilt. Gravity uses the gamma held at load time, since gamma is not saved. Integer
	/// lines are parsed without an explicit culture, while float lines use the invariant culture.
	/// </summary>
	public virtual void LoadObjectData(TextReader sr)
	{
		position = HelperFunctions.ReadVector2(sr);
		velocity = HelperFunctions.ReadVector2(sr);
		gravityAccel = HelperFunctions.ReadVector2(sr);
		externalAccel = HelperFunctions.ReadVector2(sr);
		lightingDir = HelperFunctions.ReadVector3(sr);
		forwardsDirection = HelperFunctions.ReadVector2(sr);
		
		string curLine = sr.ReadLine();
		height = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
		
		curLine = sr.ReadLine();
		ownerGod = Convert.ToInt32(curLine);
		
		curLine = sr.ReadLine();
		Radius = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
		
		curLine = sr.ReadLine();
		Mass = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
		
		curLine = sr.ReadLine();
		fadeOutTime = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);

		curLine = sr.ReadLine();
		currentFadeOutTime = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);

		curLine = sr.ReadLine();
		addInTime = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
		
		curLine = sr.ReadLine();
		currentAddInTime = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
		
		textureName = sr.ReadLine();
		
		curLine = sr.ReadLine();
		objectFlags = Convert.ToInt32(curLine);
		
		
		curLine = sr.ReadLine();
		objIndex = Convert.ToInt32(curLine);
		
		curLine = sr.ReadLine();
		// Only the index is restored here; FixLinks turns it into an object reference afterwards.
		orbits.Index = Convert.ToInt32(curLine);
		
		curLine = sr.ReadLine();
		orbitalDist = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
		
		curLine = sr.ReadLine();
		originalOrbitalDist = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
		
		curLine = sr.ReadLine();
		orbitHoldSpeed = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
		
		curLine = sr.ReadLine();
		orbitHoldStrength = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
		
		curLine = sr.ReadLine();
		orbitHoldGrav = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);

		curLine = sr.ReadLine();
		maxOrbitHoldDist = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);

		textureName = sr.ReadLine();
	}

	/// <summary>
	/// Factory for loading by type code; any code without a case returns null, so callers must
	/// check the result.
	/// </summary>
	public static RelativityObject Create(int type)
	{
		RelativityObject retval = null;

		switch(type)
		{
			case ObjectType_Planet:
				retval = new Planet();
				break;
			case ObjectType_Star:
				retval = new Star();
				break;
			case ObjectType_BlackHole:
				retval = new BlackHole();
				break;
			case ObjectType_Debris:
				retval = new Debris();
				break;
			case ObjectType_Ship:
				retval = new Ship();
				break;
			case ObjectType_Wave:
				retval = new SpaceTimeWave();
				break;
			case ObjectType_Wormhole:
				retval = new Wormhole();
				break;
		}

		return retval;
	}

	/// <summary>
	/// The hold speed is the circular-orbit speed sqrt(grav / dist); grav 400 at dist 100 gives 2.
	/// </summary>
	public void SetOrbitHold(RelativityObject orb, float dist, float stren, float maxDist, float grav)
	{
		orbitHoldGrav = grav;
		orbits = new ObjectLink(orb);
		orbitalDist = dist;
		originalOrbitalDist = dist;
		orbitHoldSpeed = Mathf.Sqrt(grav / dist);
		orbitHoldStrength = stren;
		maxOrbitHoldDist = maxDist;
	}
	
	public virtual bool PassButtonPress(int button, float gameTime)
	{
		return true;
	}
	
	public virtual bool PassThumbStick(float X, float Y, bool bRight, float gameTime)
	{
		return true;
	}

	/// <summary>
	/// Keeps the closest qualifying target seen so far in nearestEnemyObject, compared against
	/// distToObject, which starts at 1000000. Ships of another owner that is 0 or more qualify, as
	/// does debris of any owner, as do wormhole entrances whose owner is a different positive id.
	/// Objects that are fading out are skipped.
	/// </summary>
	public virtual void InCheckRadius(RelativityObject Obj, float dist)
	{
		if (Obj.OwnerGod != OwnerGod && 
		    Obj.OwnerGod >= 0 && 
		    Obj.Type == ObjectType_Ship && 
		    dist < distToObject && 
		    Obj.FadeOutTime <= 0.0f)
		{
			nearestEnemyObject = Obj;
			distToObject = dist;
		}
		
		if (Obj.Type == ObjectType_Debris && 
		    dist < distToObject && 
		    Obj.FadeOutTime <= 0.0f)
		{
			nearestEnemyObject = Obj;
			distToObject = dist;
		}
			
		if (Obj.OwnerGod != OwnerGod && 
		    Obj.OwnerGod > 0 &&
		    Obj.Type == ObjectType_Wormhole)
		{
			Wormhole holeObj = (Wormhole)Obj;
		
			if (!holeObj.IsEnd && dist < distToObject && Obj.FadeOutTime <= 0.0f)
			{
				nearestEnemyObject = Obj;
				distToObject = dist;
			}
		}
	}
	
	public virtual void LoadRelativityContent()
	{
		
	}
	
	/// <summary>
	/// Must run for every object before any CalculateHeightAndAccel2 pass, because that pass also
	/// adds into other objects' newHeight and gravityAccel.
	/// </summary>
	public void ClearHeightAndAccel()
	{
		newHeight = 0.0f;
		waveHeight = 0.0f;
		waveDamp = 1.0f;
		gravityAccel = new Vector2(0.0f, 0.0f);
	}
	
	/// <summary>
	/// Pairwise pass: this object meets only the objects after it in the list, and each pair
	/// updates both sides. That halves the work but makes the results depend on the prior clear of
	/// every object. The bands use this object's linearRadius and maxRadius for both members of the
	/// pair.
	/// </summary>
	public void CalculateHeightAndAccel2(RelativityObject objectListHead)
	{
		Vector2 gradVec = new Vector2(0.0f, 0.0f);
		
		gradVec = new Vector2(0.0f, 0.0f);
		
		// The body's own well at its centre, -gravityEffect / radius; with effect 300 and radius 8
		// this is -37.5.
		float calcHeight = -gravityEffect / radius;

		newHeight += calcHeight;
		
		if (calcHeight > 0)
		{
			waveHeight += calcHeight;
		}
	
		RelativityObject obj = next;
		
		while (obj != null)
		{
			Vector2 pair = obj.Position - position;
			
			float distance = pair.magnitude;
			
			// collision detection
			if (distance < obj.Radius + radius)
			{
				// Collision is reported once per overlapping pair, with this object first.
				game.Collision(this, obj);
			}

			// Wormhole exits never announce themselves to other objects' target searches or search
			// for targets themselves.
			if (type == ObjectType_Ship ||
			    type == ObjectType_Wormhole ||
			    type == ObjectType_Debris)
			{
				if (distance < obj.CheckRadius)
				{
					if (type == ObjectType_Wormhole)
					{
						Wormhole worm = (Wormhole)this;
					
						if (!worm.IsEnd)
						{
							obj.InCheckRadius(this, distance);
						}
					}
					else
					{
						obj.InCheckRadius(this, distance);
					}
				}
			}
		
			
			if (obj.Type == ObjectType_Ship || 
			    obj.Type == ObjectType_Wormhole)
			{
				if (distance < CheckRadius)
				{
					if (type == ObjectType_Wormhole)
					{
						Wormhole worm = (Wormhole)this;
					
						if (!worm.IsEnd)
						{
							InCheckRadius(obj, distance);
						}
					}
					else
					{
						InCheckRadius(obj, distance);
					}
				}
			}

			// if the "body" is too far away, or exactly here (no direction to pull in), continue
			if (distance > maxRadius || distance <= 0.0f)
			{
				obj = obj.Next;
				continue;
			}

			if (distance > linearRadius)
			{
				// In the outer band, height falls linearly to zero at maxRadius and no
				// acceleration is added.
				float ratio = 1.0f / linearRadius;

				gradVec = new Vector2(0.0f, 0.0f);
				
				// The outer band starts at -1/linearRadius, which matches the inner -1/distance at
				// the boundary, and rises linearly to 0 at maxRadius.
				calcHeight = -ratio * (maxRadius - distance) / (maxRadius - linearRadius);
			}
			else
			{
				// Inner band: inverse-square pull toward the other body. At distance 10 against a
				// body of gravity 100 the acceleration is 0.01 * 100 = 1.
				float gravDiv = (1.0f / (distance * distance));
				
				pair.Normalize();

				gradVec = gravDiv * pair;

				calcHeight = -1.0f / distance;
			}
			
			newHeight += obj.GravityEffect * calcHeight;
				
			if (calcHeight > 0)
			{
				waveHeight += obj.GravityEffect * calcHeight;
			}
			else
			{
				// The reaction goes to the other body with the opposite sign of gradVec, so both
				// bodies are drawn toward each other.
				obj.NewHeight += GravityEffect * calcHeight;
				obj.GravityAccel -= Gravity * gradVec;
			}

			gravityAccel += obj.Gravity * gradVec;

			// get the next element in the list
			obj = obj.Next;
		}
		
		height = newHeight;
	}

	/// <summary>
	/// Non-pairwise variant: resets this object's accumulators and sums the height and pull that
	/// each listed object reports at this position.
	/// </summary>
	public void CalculateHeightAndAccel(RelativityObject objectListHead)
	{
		// default to no height modifier
		newHeight = 0.0f;
		waveHeight = 0.0f;
		waveDamp = 1.0f;
		gravityAccel = new Vector2(0.0f, 0.0f);
		
		Vector2 gradVec = new Vector2(0.0f, 0.0f);
		
		for (RelativityObject obj = objectListHead; obj != null; obj = obj.Next)
		{
			gradVec = new Vector2(0.0f, 0.0f);
		
			// grab the height modifier and the direction of the surface tangent
			float calcHeight = obj.GetHeightandGradientModifier(position, ref gradVec, this);

			// add into our height modifier the addition from the current body being analyzed
			newHeight += calcHeight;
			
			if (calcHeight > 0)
			{
				waveHeight += calcHeight;
			}
			
			// add into the gravity the acceleration for the current body being analyzed
			gravityAccel += gradVec;
		}
		
		height = newHeight;
	}

	// used to compute the height modifier at Pos (in x/z coordinates) to this object
	public virtual float GetHeightModifier(Vector2 Pos)
	{
		// Height of this object's well at Pos. The result is 0 beyond maxRadius, linear in the
		// outer band, and -effect / distance inside linearRadius. Distance is clamped to radius so
		// the well bottoms out at -effect / radius, and both bands are scaled by the fade-in and
		// fade-out ratios.
		Vector2 gradVec = Pos - position;
		
		float distance = gradVec.magnitude;

		if (distance > maxRadius)
		{
			return 0.0f;
		}
		else
		{
			float effGravity = gravityEffect;

			if (distance > linearRadius)
			{
				// effGravity / linearRadius is the inner formula's value at linearRadius, so the
				// two bands meet without a step.
				float ratio = effGravity / linearRadius;
				
				// Partway through fade-in the well is shallower; 1.5 s of a 3 s add-in gives half
				// depth.
				if (currentAddInTime < addInTime)
				{
					ratio *= currentAddInTime / addInTime;
				}

				if (fadeOutTime > 0.0f)
				{
					ratio *= currentFadeOutTime / fadeOutTime;
				}
				
				return -ratio * (maxRadius - distance) / (maxRadius - linearRadius);
			}
			
			if (distance < radius)
			{
				distance = radius;
			}
			
			float amount = effGravity / distance;
			
			if (currentAddInTime < addInTime)
			{
				amount *= currentAddInTime / addInTime; 
			}
			
			if (fadeOutTime > 0.0f)
			{
				amount *= currentFadeOutTime / fadeOutTime;
			}

			return -amount;
		}
	}
	
	// functions below is used for 3d model representation
	public virtual void ModifyGrid(float[] heights, float xoffset, float zoffset, float gridSize)
	{		
		// Subtracts this object's well from a shared height grid centred on the given offsets.
		// Cells beyond maxRadius are skipped by comparing squared distances, which avoids a square
		// root for most cells.
		float effGravity = GravityEffect;
		float px = Position.x - xoffset;
		float pz = Position.y - zoffset;
		float radius = Radius;
		float maxRadius = MaxRadius;
		
		// modify gravity effect for distance from the camera
		float camZoom = CameraPan.singleton.cameraZoom;
		
		// No deformation when zoomed out past maxEffectZoom. Between falloffZoom and maxEffectZoom
		// the well fades linearly, so zoom 1.75 with the defaults 1.5 and 2.0 gives half strength.
		if (camZoom > maxEffectZoom)
		{
			return;
		}
		else if (camZoom > falloffZoom)
		{	
			float camRatio = (maxEffectZoom - camZoom) / (maxEffectZoom - falloffZoom);
		
			effGravity *= camRatio;
		}

		if (currentAddInTime < addInTime)
		{
			effGravity *= currentAddInTime / addInTime;
		}

		if (fadeOutTime > 0.0f)
		{
			effGravity *= currentFadeOutTime / fadeOutTime;
		}

		float linearR = LinearRadius;

		float maxR2 = maxRadius * maxRadius;
		float lin2 = linearR * linearR;

		int index = 0;
		
		Continuum cont = Continuum.The();
		
		int leftOffset = cont.GetCalcLeftGridSquares();
		int rightOffset = cont.GetCalcRightGridSquares();
		int upOffset = cont.GetCalcUpGridSquares();
		int downOffset = cont.GetCalcDownGridSquares();
		int xZeroOffset = cont.GetLeftGridSquares();
		int zZeroOffset = cont.GetUpGridSquares();
		int xSize = cont.Xsize;
		
		for (int z = -upOffset; z <= downOffset; z++)
		{
			float dz = pz - (z * gridSize);
			float pz2 = dz * dz;

			for (int x = -leftOffset; x <= rightOffset; x++)
			{
				// Row-major index into heights: the grid zero offsets shift the loop range to
				// start at 0, and each z row is xSize cells wide.
				index = (x + xZeroOffset) + ((z + zZeroOffset) * xSize);

				float dx = px - (x * gridSize);

				float distSq = (dx * dx) + pz2;

				if (distSq > maxR2)
				{
				}
				else if (distSq > lin2)
				{		
					float realDist = Mathf.Sqrt(distSq);
				
					float ratio = effGravity / realDist;
					
					// Outer band of the grid: effG / distance times the linear falloff, which
					// equals effG / linearR at the inner edge and 0 at maxRadius.
					heights[index] -=  ((maxRadius - realDist) / (maxRadius - linearR)) * ratio;
				}
				else
				{
					float realDist = Mathf.Sqrt(distSq);

					if (realDist < radius)
					{
						realDist = radius;
					}

					heights[index] -= effGravity / realDist;
				}
			}
		}
	}
	
	virtual public void RemoveRenderObject()
	{
		if (renderObj != null)
		{
			renderObj.StopRendering();
		}

		renderObj = null;
	}

	virtual public void PausedUpdate()
	{
		
	}

	/// <summary>
	/// Integrates one frame: advances the timers, applies acceleration slowed by gamma, caps speed,
	/// moves the object, refreshes the radii and bounds, and steers any orbit hold. It then
	/// rebuilds gravity from mass * gamma and clears externalAccel.
	/// </summary>
	virtual public void Update(RelativityObject objectListHead, float elapsedSecs)
	{
		// Caps the step at 0.1 s so a long frame cannot throw objects far.
		if (elapsedSecs > 0.1f)
		{
			elapsedSecs = 0.1f;
		}

		if (mapFlashTimer > 0.0f)
		{
			mapFlashTimer -= elapsedSecs;
		}
		
		if (currentAddInTime < addInTime)
		{
			currentAddInTime += elapsedSecs;
		}

		// While fading, the object neither moves nor updates its gravity. Once the timer passes
		// zero it is removed from the galaxy and its timers are reset for reuse.
		if (fadeOutTime > 0.0f)
		{
			currentFadeOutTime -= elapsedSecs;
			
			if (currentFadeOutTime < 0.0f)
			{
				galaxy.RemoveHeavyObject(this);

				addInTime = 3.0f;
				currentAddInTime = 0.0f;
				currentFadeOutTime = 0.0f;
				fadeOutTime = 0.0f;
			}
			
			return;
		}

		float workerTime = elapsedSecs * speedModifier;

		if (!IsFixed)
		{
			// Acceleration is scaled by 12 and divided by gamma squared, so a faster object
			// responds less to the same pull.
			Vector2 trialVelocity = velocity + workerTime * 12.0f * (gravityModifier * gravityAccel + externalAccel) / 
				(gamma * gamma);
			
			float speedRatio = trialVelocity.magnitude / 40.0f;

			// At or above the cap the gamma formula would divide by zero or take the square root
			// of a negative number, so gamma is left as it was and acceleration is applied only
			// when it lowers the speed.
			if (speedRatio >= 1.0f)
			{
				if (trialVelocity.magnitude < velocity.magnitude)
				{
					velocity += workerTime * 12.0f * (gravityModifier * gravityAccel + externalAccel) / 
						(gamma * gamma);
				}
			}
			else
			{
				// gamma = 1 / sqrt(1 - (speed/40)^2); a trial speed of 24 gives ratio 0.6, then
				// 0.64, then 0.8, so gamma is 1.25. Velocity then gets the acceleration divided by
				// 1.5625.
				gamma = 1.0f - (speedRatio * speedRatio);
				gamma = Mathf.Sqrt(gamma);
				gamma = 1.0f / gamma;

				velocity += workerTime * 12.0f * (gravityModifier * gravityAccel + externalAccel) / 
					(gamma * gamma);
			}

			float mag = velocity.magnitude;
		
			// Hard cap in case the velocity still ends up above 40 after the gamma step.
			if (mag > 40.0f)
			{	
				velocity.Normalize();
				velocity *= 40.0f;
			}

			position += workerTime * velocity;

			// Faster objects reach further: at gamma 1.25 and mass 100, maxRadius becomes 3145.
			maxRadius = mass * gamma * MAXRANGE_DISTANCE_PER_MASS + MAXRANGE_DISTANCE_OFFSET;
			linearRadius = mass * gamma * LINEAR_DISTANCE_PER_MASS + LINEAR_DISTANCE_OFFSET;
		
			effectMin = position - new Vector2(maxRadius, maxRadius);
			effectMax = position + new Vector2(maxRadius, maxRadius);

			if (orbits.Object != null)
			{
				Vector2 orbDir = orbits.Object.Position - position;
				float orbDist = orbDir.magnitude;
				float orbitCompare = orbDist - orbitalDist;
				float checkAllOrbit = orbitCompare;

				if (checkAllOrbit < 0.0f)
				{
					checkAllOrbit = -checkAllOrbit;
				}
				
				orbDir.Normalize();
				
				// Within maxOrbitHoldDist of the target radius, radial steering pushes back toward
				// the ring unless the body already moves that way faster than 0.2.
				if (checkAllOrbit < maxOrbitHoldDist)
				{
					if (orbitCompare > 0.0f)
					{
						if (Vector2.Dot(velocity, orbDir) < 0.2f)
						{
							velocity += 1.0f * workerTime * orbDir * orbitHoldStrength;
						}
					}
					else
					{
						if (Vector2.Dot(velocity, orbDir) > -0.2f)
						{
							velocity -= 1.0f * workerTime * orbDir * orbitHoldStrength;
						}
					}

					// Removes the radial part of velocity to leave the tangential motion, then
					// nudges the tangential speed toward orbitHoldSpeed. A zero tangential vector
					// normalizes to zero in Unity, so nothing is added in that case.
					Vector2 velCpy = velocity;

					velCpy -= orbDir * Vector2.Dot(velCpy, orbDir);
					
					float currentOrbitalSpeed = velCpy.magnitude;
					
					float needAdjustSpeed = orbitHoldSpeed - currentOrbitalSpeed;
					
					Vector2 velNorm = velCpy;
					velNorm.Normalize();
					
					velocity += 3.0f * workerTime * needAdjustSpeed * orbitHoldStrength * velNorm;
				}
				else
				{
					// Outside the hold band, the body takes its current distance as the new orbit
					// when it is still within 20 of the original radius, using a weaker strength
					// of 0.5.
					float originalCompare = orbDist - originalOrbitalDist;
					
					if (originalCompare < 0.0f)
					{
						originalCompare = -originalCompare;
					}
					
					if (originalCompare < 20.0f)
					{
						orbitalDist = orbDist;
						orbitHoldSpeed = Mathf.Sqrt(orbitHoldGrav / orbitalDist);
						orbitHoldStrength = 0.5f;
					}
				}
			}
		}
		else
		{
			// Fixed objects do not move and keep gamma at 1, but their radii and bounds are still
			// kept current.
			gamma = 1.0f;
			
			maxRadius = mass * gamma * MAXRANGE_DISTANCE_PER_MASS + MAXRANGE_DISTANCE_OFFSET;
			linearRadius = mass * gamma * LINEAR_DISTANCE_PER_MASS + LINEAR_DISTANCE_OFFSET;
		
			effectMin = position - new Vector2(maxRadius, maxRadius);
			effectMax = position + new Vector2(maxRadius, maxRadius);
		}
		
		// Runs in both the fixed and moving branches, so gravity and gravityEffect follow this
		// frame's gamma.
		gravity = mass * gamma;
		gravityEffect = 30.0f * Mathf.Sqrt(gravity);

		externalAccel = new Vector2(0.0f, 0.0f);

		if (renderObj != null)
		{
			renderObj.Update();
		}
		
		// Objects that leave the galaxy's extents by more than a margin of 150 begin fading out
		// silently.
		if (galaxy != null && !galaxy.IsWithinExtents(position, 150.0f))
		{
			Destroy(false);
		}
	}
	
	/// <summary>
	/// Perpendicular distance from the object's 3D position to a line, correct only when lineDir is
	/// unit length. Fading objects return a huge value so they lose any nearest-object test.
	/// </summary>
	public virtual float FindDistance(Vector3 linePoint, Vector3 lineDir)  
	{
		if (fadeOutTime > 0.0f)
		{
			return 10000000.0f;
		}
		
		Vector3 pair = new Vector3(position.x, height, position.y);
		
		pair -= linePoint;
		
		pair -= Vector3.Dot(pair, lineDir) * lineDir;
		
		return pair.magnitude;
	}
}
