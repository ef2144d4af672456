/*
 * Shows a RelativityObject as an instance of a prefab loaded from Resources by path, and names the
 * instance after that path when rendering starts. Each Update places it over the object's 2D
 * position at its height and scales it by the object's radius times a fixed factor. Unless
 * rotation updates are turned off, it also turns the instance to the object's gravity and forwards
 * directions.
 */
using UnityEngine;

/// <summary>
/// The Render Object for placing a generic prefab in a given place with a given name and size factor.
/// </summary>
public class RenderObject_Prefab : RenderObject
{
	protected float scaleFactor = 0.5f;

	protected float lastScale;

	/// <summary>
	/// Negative sentinel: StartRendering resets it to -1 so the first Update writes the scale,
	/// because the new value is compared against it with a 0.001 tolerance.
	/// </summary>
	protected float previousScale = -1f;

	protected bool updateRotation;

	public string prefabPath;

	public RenderObject_Prefab(RelativityObject obj, string prefabPath, float scaleFactor = .5f, bool updateRotation = true) : base(obj)
	{
		// An empty or null path is only logged; it is still stored, and CreateGameObject then
		// fails to load it.
		if (prefabPath == null || prefabPath.Length == 0)
		{
			Debug.LogError ("RenderObject_Prefab: meshName is null");
		}

		this.prefabPath = prefabPath;
		this.scaleFactor = scaleFactor;
		this.updateRotation = updateRotation;
	}

	public override GameObject CreateGameObject()
	{
		Object prefab = Resources.Load(prefabPath);
        
        if (prefab == null)
        {
            Debug.LogError("Error loading prefab " + prefabPath);
            return null;
        }
        
		return Object.Instantiate(prefab) as GameObject;
	}

	public override void StartRendering()
	{
		base.StartRendering();

		if (gameObject != null)
		{
			gameObject.name = prefabPath;
		}

		previousScale = -1f;
	}
	
	public override void Update()
	{
		base.Update();

		if (gameObject == null)
		{
			return;
		}

		// The object's 2D position maps to world x and z, and y is its height raised by 0.5.
		gameObject.transform.position = new Vector3(relativityObject.Position.x, relativityObject.Height + 0.5f, relativityObject.Position.y);

		// Update the scale
		float actualScaleFactor = relativityObject.Radius*scaleFactor;

        // Example: Radius 2 with the default factor 0.5 gives 1.0; the transform is rewritten only
        // when this differs from the last applied scale by more than 0.001.
        if ( Mathf.Abs(previousScale - actualScaleFactor) > .001f)
        {
            gameObject.transform.localScale = Vector3.one*actualScaleFactor;
            previousScale = actualScaleFactor;
        }

        if ( updateRotation )
        {
            // Update the rotation
            
            Vector3 up = new Vector3(relativityObject.GravityAccel.x,.7f,relativityObject.GravityAccel.y); up.Normalize();
            
            // The component of forwards along up is removed, so forwards is perpendicular to up;
            // with zero gravity, up is (0,1,0) and forwards becomes the horizontal (x, 0, y) of
            // ForwardsDirection.
            Vector3 forwards = new Vector3(relativityObject.ForwardsDirection.x,1f,relativityObject.ForwardsDirection.y); forwards -= up*Vector3.Dot(forwards,up); forwards.Normalize();
            
            Vector3 right = -Vector3.Cross(forwards,up); right.Normalize();
            
            gameObject.transform.up=up;
            gameObject.transform.right=right;
            gameObject.transform.forward=forwards;

        }
    }
}
