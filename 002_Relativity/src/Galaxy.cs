/*
 * Holds the playfield: a box of centre plus or minus extents (700 each way by default), a doubly
 * linked list of heavy objects, a separate list of projectiles, and an array of nebulae. Objects
 * link through their own Next and Previous fields, so one object can sit in only one of these
 * lists at a time. SaveData writes the heavy-object count and then each object's type and data;
 * LoadData rebuilds them in that order through RelativityObject.Create. Projectiles and nebulae
 * are not saved.
 */
using UnityEngine;
using System.IO;

public class Galaxy {
	protected int numObjects;
	
	protected Vector2 centre;
	protected Vector2 extents; // Distance from centre to top corner.
	
	// Heavy Objects	
	protected RelativityObject heavyObjectListHead;
	protected RelativityObject heavyObjectListTail;
	
	// Light Objects
	protected Projectile projectileListHead;
	protected Projectile projectileListTail;
	
	public int numNebula;
	public Nebula[] nebulae;
	
	public Galaxy () {
		centre = new Vector2(0, 0);
		extents = new Vector2(700, 700);
	}
	
	public RelativityObject HeavyObjectListHead {
		get {return heavyObjectListHead;}
		set {heavyObjectListHead = value;} 
	}
	
	/// <summary>
	/// With the default values this is (-700, -700), and CreateGalaxy uses it as the origin for
	/// star placement.
	/// </summary>
	public Vector2 TopCorner {
		get {return centre - extents;}
	}
	public Vector2 BottomCorner {
		get {return centre + extents;}
	}
	public Vector2 Centre {
		get {return centre;}
		set {centre = value;} 
	}
	
	public Vector2 Extents {
		get {return extents;}
		set {extents = value;} 
	}
	
	public int NumObjects {
		get {return numObjects;}
		set {numObjects = value;} 
	}
	
	public RelativityObject HeavyObjectListTail {
		get {return heavyObjectListTail;}
		set {heavyObjectListTail = value;} 
	}
	
	public Projectile ProjectileListHead {
		get {return projectileListHead;}
		set {projectileListHead = value;} 
	}
	
	public void FixLinks()
	{
		for (RelativityObject Object = heavyObjectListHead; Object != null; Object = Object.Next)
		{
			Object.FixLinks();
		}
	}
	
	/// <summary>
	/// Appends at the tail in constant time. The links are cleared first so stale pointers from an
	/// earlier list are dropped, and the object gets its Galaxy back-reference and a render object.
	/// </summary>
	public void AddHeavyObject (RelativityObject newobj) {
		newobj.Previous = null;
		newobj.Next = null;
		
		if (heavyObjectListHead == null) {
			heavyObjectListHead = newobj;
			heavyObjectListTail = newobj;
		}
		else {
			heavyObjectListTail.Next = newobj;
			newobj.Previous = heavyObjectListTail;
			heavyObjectListTail = newobj;
		}
		
		newobj.Galaxy = this;
		
		newobj.AddRenderObject ();
	}

	/// <summary>
	/// Removes the renderers of the old nebulae, using the old count, before replacing them. With
	/// num 0 the old array is kept with null slots. Varieties cycle from a random start, so 3
	/// varieties starting at 2 give 2, 0, 1, 2.
	/// </summary>
	public void SetupNebulae(int num) {
		for (int i = 0; i < numNebula; i++) {
			nebulae[i].RemoveRenderObject();
			nebulae[i] = null;
		}

		numNebula = num;
		
		if (num == 0) {
			return;
		}
	
		nebulae = new Nebula[num];
		int numVarieties = GameSettings.Graphical().nebulaVarieties;
		int currVariety = game.GeneralRandom.Next(0, numVarieties);

		for (int i = 0; i < num; i++) {
			nebulae[i] = new Nebula();
			nebulae[i].SetupRandom(TopCorner, BottomCorner, currVariety);
			nebulae[i].AddRenderObject();
			++currVariety;
			if (currVariety >= numVarieties) {
				currVariety = 0;
			}
		}
	}

	public RelativityObject FindObjectFromGameObject(GameObject findGameObj) {
		for(RelativityObject Object = heavyObjectListHead; Object != null; Object = Object.Next) {
			GameObject gameObj = Object.GetGameObject ();
			if(gameObj == findGameObj){
				return Object;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Unlinks the object and moves head or tail if needed. Its Galaxy reference and render object
	/// are not touched.
	/// </summary>
	public void RemoveHeavyObject (RelativityObject Object) {
		if (heavyObjectListHead == Object) {
			heavyObjectListHead = Object.Next;
		}
		
		if (heavyObjectListTail == Object) {
			heavyObjectListTail = Object.Previous;
		}
		
		if (Object.Next != null) {
			Object.Next.Previous = Object.Previous;
		}
		
		if (Object.Previous != null) {
			Object.Previous.Next = Object.Next;
		}
		
		Object.Next = null;
		Object.Previous = null;
	}

	public void StopAllSounds () {
		for (RelativityObject Object = heavyObjectListHead; Object != null; Object = Object.Next)
		{
			Object.StopSounds();
		}
	}
	
	public void ClearHeavyObjectList() {
		// The next pointer is read before Cleanup and Destroy, because the links are cleared and
		// the object is torn down.
		for (RelativityObject Object = heavyObjectListHead; Object != null;) {
			RelativityObject toDestroy = Object;
			Object = Object.Next;
			
			toDestroy.Previous = null;
			toDestroy.Next = null;
			toDestroy.Cleanup ();
			toDestroy.Destroy(false);
		}
		
		heavyObjectListHead = null;
		heavyObjectListTail = null;
	}

	
	public void AddProjectile (Projectile newobj) {
		newobj.LoadRelativityContent ();
		
		newobj.Previous = null;
		newobj.Next = null;
		
		if (projectileListHead == null) {
			projectileListHead = newobj;
			projectileListTail = newobj;
		}
		else {
			projectileListTail.Next = newobj;
			newobj.Previous = projectileListTail;
			projectileListTail = newobj;
		}
		
		newobj.Galaxy = this;
		newobj.CalculateHeight (heavyObjectListHead);
	}
	
	public void RemoveProjectile (Projectile Object) {
		Object.StopRendering ();
		
		if (projectileListHead == Object) {
			projectileListHead = Object.NextProjectile;
		}
		
		if (projectileListTail == Object) {
			projectileListTail = Object.PreviousProjectile;
		}
		
		if (Object.Next != null) {
			Object.Next.Previous = Object.Previous;
		}
		
		if (Object.Previous != null) {
			Object.Previous.Next = Object.Next;
		}
		
		Object.Next = null;
		Object.Previous = null;
	}
	
	public void ClearProjectileList() {
		for (Projectile Object = projectileListHead; Object != null;) {
			Projectile toDestroy = Object;
			Object = Object.NextProjectile;
			
			toDestroy.StopRendering ();
			
			toDestroy.Previous = null;
			toDestroy.Next = null;
		}
		
		projectileListHead = null;
		projectileListTail = null;
	}

	public void Empty() {
		// Remove Everything from the galaxy.
		ClearHeavyObjectList();
		ClearProjectileList();
	}

	public void SaveData(StringWriter sw)
	{
		// The list is counted again here because AddHeavyObject and RemoveHeavyObject do not keep
		// numObjects up to date.
		numObjects = 0;
		for (RelativityObject Object = heavyObjectListHead; Object != null; Object = Object.Next)
		{
			numObjects++;
		}
		HelperFunctions.Write(sw, numObjects);
		
		for (RelativityObject Object = heavyObjectListHead; Object != null; Object = Object.Next)
		{
			HelperFunctions.Write(sw, Object.Type);
			Object.SaveObjectData(sw);
		}
	}

	public void LoadData(TextReader sr)
	{
		int i, type;
		string line;
		
		line = sr.ReadLine();	numObjects = System.Convert.ToInt32(line);
		
		// Loaded objects are appended after any objects already in the list, in the saved order,
		// so FindObject by ObjIndex sees them in that order.
		for (i = 0; i < numObjects; i++)
		{
			line = sr.ReadLine();	type = System.Convert.ToInt32(line);
			RelativityObject newobj = RelativityObject.Create(type);
			newobj.LoadObjectData(sr);

			newobj.LoadRelativityContent();
			newobj.Galaxy = this;
			AddHeavyObject (newobj);
		}
	}

	public RelativityObject FindObject(int idx)
	{
		for ( RelativityObject Object = heavyObjectListHead; Object != null; Object = Object.Next )
		{
			if (Object.ObjIndex == idx)
			{
				return Object;
			}
		}
	
		return null;
	
	}

	public void UpdateNebulae() {
		for (int i = 0; i < numNebula; i++) {
			nebulae[i].UpdateNebula();
		}
	}

	/// <summary>
	/// The test is a strict comparison against a box enlarged by plusDistance. For example, with
	/// extents 700, x = 705 and plusDistance 10 gives 695 &lt; 700, so the point counts as inside.
	/// </summary>
	public bool IsWithinExtents(Vector2 pos, float plusDistance = 0f) {
		pos = pos - centre;
		return (System.Math.Abs (pos.x) - plusDistance < extents.x && System.Math.Abs (pos.y) - plusDistance < extents.y);
	}
}
