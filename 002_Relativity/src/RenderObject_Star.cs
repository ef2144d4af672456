/*
 * Renders a star as one of the numbered Stars/Star_N prefabs. The variant depends on the star's
 * place among the galaxy's heavy objects plus the current level. When rendering starts, the
 * instance's name gets a prefix and the StarController's light becomes a point light. Update keeps
 * the star over its position, raised by 0.7 of its radius and scaled to twice its radius.
 */
using UnityEngine;

/// <summary>
/// Create the Render Object for stars.
/// </summary>
public class RenderObject_Star : RenderObject
{
    private float lightRange = 250f;

    float lastScale = -1;

    public RenderObject_Star(RelativityObject obj) : base(obj)
    {
    }

    /// <summary>
    /// Probes Star_0, Star_1 and so on until a load returns null, so only an unbroken run of
    /// indices from 0 is counted; CreateGameObject's modulo needs this to be nonzero.
    /// </summary>
    public int CountTotalStarVariations()
    {
        int count = 0;
        while (Resources.Load("Stars/Star_"+count)!=null)
        {
            count++;
        }

        return count;
    }

    public override GameObject CreateGameObject()
    {
        int index = 0;
        int total = CountTotalStarVariations();
        
        var star = relativityObject as Star;
        if (star != null && game.TheGalaxy != null && game.TheGalaxy.HeavyObjectListHead != null)
        {
            // The index counts Star entries after the head up to and including this star. If the
            // head is this star the index is 0; a non-star head followed by this star gives 1.
            RelativityObject obj = game.TheGalaxy.HeavyObjectListHead;
            while (obj != null)
            {
                if (obj == star)
                    break;
                obj = obj.Next;
                if (obj is Star)
                    ++index;
            }
            if (game.CurrentFlowController != null)
               index += game.CurrentFlowController.GetLevel();
        }
        // Example: index 4 with 3 variants selects Star_1.
        int starID = index % total;
        
        Object starPrefab = Resources.Load("Stars/Star_"+starID);
        if (starPrefab != null)
        {
            return Object.Instantiate(starPrefab) as GameObject;
        }
        else
        {
            return null;
        }
    }

    public override void StartRendering()
    {
        base.StartRendering();
        if (gameObject != null)
        {
            gameObject.name = "Star:"+ gameObject.name;
            StarController sc = gameObject.GetComponent<StarController>();
            if (sc!=null)
            {
                Light lit = sc.starLight;
                if (lit != null)
                {
                    lit.type = LightType.Point;
                    lit.range = lightRange;
                    lit.intensity = 5f;
                }
            }
        }

        lastScale = -1;
    }

    /// <summary>
    /// Stores the range for later StartRendering calls and sets it on a Light found directly on the
    /// root object, whereas StartRendering configures StarController.starLight.
    /// </summary>
    public void SetLightRange( float lightRange )
    {
        this.lightRange = lightRange;

        if (gameObject != null)
        {
            Light lit = gameObject.GetComponent<Light> ();
			if (lit!=null)
			{
				lit.range = lightRange;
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
		
		Vector3 position = new Vector3(relativityObject.Position.x, relativityObject.Height + .5f, relativityObject.Position.y);

		gameObject.transform.position = position + new Vector3(0,relativityObject.Radius*.7f,0);

		if (lastScale != relativityObject.Radius)
		{
			gameObject.transform.localScale = new Vector3(2*relativityObject.Radius, 2*relativityObject.Radius, 2*relativityObject.Radius);

			lastScale = relativityObject.Radius;
		}
	}
}
