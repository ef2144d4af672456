/*
 * Renders a wormhole device from a prefab path given at construction. Each Update places the
 * device over the object's position and scales it to twice its radius. It orients only the inner
 * tube taken from WormholeDeviceBehaviour, using the gravity and forwards directions, and passes a
 * ship's booster use to that behaviour. A small gauge popup class for shields takes its prefab
 * from UIPrefabReference.
 */
using UnityEngine;

/// <summary>
/// Render Object for the device shown when using wormholes.
/// </summary>
public class RenderObject_WormholeDevice : RenderObject
{
    protected GameObject innerTube;
    protected WormholeDeviceBehaviour behaviour;

    private string prefabToUse;

    public RenderObject_WormholeDevice(RelativityObject obj, string prefabToUse) : base(obj)
    {
        this.prefabToUse = prefabToUse;
    }

    public override GameObject CreateGameObject()
	{
		UnityEngine.Object prefab = Resources.Load (prefabToUse);
        
        if (prefab == null)
        {
            Debug.LogError("Error loading prefab " + prefabToUse);
            return null;
        }
        
		return Object.Instantiate(prefab) as GameObject;
	}

	public override void StartRendering()
    {
		base.StartRendering();

        if (gameObject != null)
        {

            gameObject.name = "WormholeDevice";
            
            // The behaviour and its inner tube are looked up only once, here; if either is
            // missing, Update leaves the tube unrotated.
            behaviour = gameObject.GetComponent<WormholeDeviceBehaviour>();

            if(behaviour != null)
            {
                innerTube = behaviour.innerTube;
            }
		}
	}

    public override void Update()
    {
        base.Update();

        if (gameObject == null)
        {
            return;
        }
		
        gameObject.transform.position = new Vector3(relativityObject.Position.x, relativityObject.Height + .5f, relativityObject.Position.y);
        
        // Written on every frame without a change check, unlike the cached scales in the other
        // render objects.
        gameObject.transform.localScale = Vector3.one*relativityObject.Radius*2.0f;

        // Essentially upwards pointing inner tubes

        if(innerTube != null)
        {
            Vector3 up = new Vector3(relativityObject.GravityAccel.x,.7f,relativityObject.GravityAccel.y); up.Normalize();
            
            Vector3 forwards = new Vector3(relativityObject.ForwardsDirection.x,1f,relativityObject.ForwardsDirection.y); forwards -= up*Vector3.Dot(forwards,up); forwards.Normalize();
            
            Vector3 right = -Vector3.Cross(forwards,up); right.Normalize();
            
            innerTube.transform.up=up;
            innerTube.transform.right=right;
            innerTube.transform.forward=forwards;
        }

        var ship = relativityObject as Ship;
        if (ship != null)
        {
			// Copied on every frame so boosterState follows the ship's isUsingBooster; for objects
			// that are not ships, boosterState is left unchanged.
			behaviour.boosterState = ship.isUsingBooster;
        }
    }
}

public class ShieldGaugePopup : GaugePopup
{
    public override GameObject GetPrefab()
    {
        return UIPrefabReference.Instance.ShieldGaugePopup;
    }
}
