using UnityEngine;

/// <summary>
/// Render Object for wormholes, wrapping a prefab chosen by the wormhole's owner and direction.
/// </summary>
public class RenderObject_Wormhole : RenderObject
{
	private RenderObject inner;
    private Wormhole wormhole;
	public RenderObject_Wormhole(Wormhole obj) : base(obj)
    {
        wormhole = obj;// relativity object passed in is already of type wormhole.
    }
	private RenderObject CreateInnerObject()
	{
        // The prefab is chosen from the owner and from whether this is the exit end, giving IN or
        // OUT.
        string inOrOut = wormhole.isEnd ? "OUT" : "IN";
        if(wormhole.OwnerGod != God.GOD_ALIEN)
           return new RenderObject_Prefab(wormhole, "Wormhole/Wormhole_Toodian_"+inOrOut);
        else 
           return new RenderObject_Prefab(wormhole, "Wormhole/Wormhole_Squishian_"+inOrOut);
    }
	/// <summary>
	/// The base is not called here, so all drawing goes through the inner prefab object.
	/// </summary>
	public override void StartRendering()
    {
		inner = CreateInnerObject();
		currentGraphicsLOD = UserSettings.graphicsLOD;
		if (inner!= null)
		{
			inner.StartRendering();
		}
	}
	public override void Update()
	{
		base.Update();
		
		if (inner != null)
		{
            inner.Update();
        }
	}

	/// <summary>
	/// The inner object is dropped after it stops, so a later start builds a new one from the
	/// current owner.
	/// </summary>
	public override void StopRendering()
	{
		if (inner != null)
		{
			inner.StopRendering();
		    inner = null;
	    }
	}
}
