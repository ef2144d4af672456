using UnityEngine;

public class Projectile : RelativityObject {

	protected float range;
	protected float damage;
	

	//determines both the ammount the projectile gets pulled by and how long the projectile lasts.
	protected float length;

	private Color projectileColor;
	

	
	#region accessors
	public Color ProjectileColor
	{
		get { return (projectileColor); }
		set {  projectileColor = value; } 
	}	
	
	
	public Projectile NextProjectile
	{
		get { return (Projectile)next; }
		set {  next = value; }
	}
	
	public Projectile PreviousProjectile
	{
		get { return (Projectile)previous; }
		set { previous = value; }
	}
	
	public float Damage
	{
		get { return damage; }
		set{ damage = value; }
	}
	
	
	public float Range
	{
		get {return range;}
		set { range = value; }
	}
	
	public float Length{
		get { return length; }
		set{ length = value; }
	}
	
	
	#endregion		
	
	//works out the height and gradient for the given location on the map.  Used to find the height of both projectiles and ships
	public void CalculateHeight( RelativityObject objectListHead )
	{
		//null checking in here, but it's unlikely we'd ever want it to not be there, so can be taken out in optimisation if needed.


		float newHeight = 0;


		
		// Reset every call so the acceleration holds only this frame's contributions.
		gravityAccel = new Vector2(0,0);
		
		
		Vector2 gradient = new Vector2(0,0);

		RelativityObject itr = objectListHead;
		
		while(itr != null)
		{
			// Only objects whose effect rectangle strictly contains the position contribute; a
			// point exactly on an edge is excluded.
			if(position.x > itr.EffectMin.x)
				if(position.x < itr.EffectMax.x)
					if(position.y > itr.EffectMin.y)
						if(position.y < itr.EffectMax.y)
						{

								// Heights and gradient pulls from overlapping objects add up, so
								// two equal sources double the pull.
								newHeight += itr.GetProjectileHeightandGradientModifier(position, ref gradient, this);
								gravityAccel += gradient;
						}
						

					
					

			
			itr = itr.Next;
		}
		
		height = newHeight;
		
		
	}
	
	
	
	public Projectile(Color col) : base()
	{
		
		
		position = new Vector2(0,0);
		velocity = new Vector2(0,0);
	
		length = 2;
		range = 120;
		damage = 50;
		
		ownerGod = -1;
		
		TextureName = "projectile1";
		
		
		
		projectileColor = col;
		
		StartRendering();
		

		
	}
	
	public override void LoadRelativityContent(){}
	
	protected override RenderObject CreateRenderObject(){ 
		
		RenderObject r = new RenderObject_Quad(this);
		r.color = projectileColor;
		return r;
	}
	
	public override void Update( RelativityObject objectListHead, float gameTime)
	{
		float gm = gameTime;
		
		Vector2 displacement = gm * velocity ;

		position += (gm * velocity);
		Radius = 2;
	
		forwardsDirection = velocity;
		forwardsDirection.Normalize();
		// The forward vector has length 7 times length, for example 14 with the default length of
		// 2; a zero velocity leaves it at zero after Normalize.
		forwardsDirection *= 7 * length;

		CalculateHeight( objectListHead );


		//update range
		
		range -= displacement.magnitude;
		
		
		// Removal happens before the render update below, which still runs for this frame.
		if(range < 0)
		{
			//note: this is most likely worth optimizing, 
			//remove if projectile is no longer in range
			galaxy.RemoveProjectile(this);
		}
		
		if(renderObj != null)
			renderObj.Update();
		
	}
	
	public void StartRendering()
	{
		AddRenderObject();
	}
	
	public void StopRendering()
	{
		RemoveRenderObject();
	}
	

}
