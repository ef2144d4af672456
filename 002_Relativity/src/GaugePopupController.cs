/*
 * Wraps a UISlider as a gauge: SetValue passes the value through to the slider, and the tint
 * methods recolour its sprites.
 */
using UnityEngine;

public class GaugePopupController : PopupController
{
    public UISlider slider = null;
    public UISprite background = null;
    public UISprite foreground = null;
    public UISprite icon = null;

    public UIStretchTransform iconStretchTransform = null;
    private UIStretchTransform stretchTransform;
		
	public override void OnStart()
	{
    
	}
	
    void Update() {

	    }
	
	public void SetValue(float currentValue)
	{
        slider.sliderValue= currentValue;
	}

    public void SetTint(Color color)
    {
        SetOuterTint(color);
        SetInnerTint(color);
    }

    public void SetInnerTint(Color color)
    {
        // The second UISprite found under the slider takes the inner tint and the first takes the
        // outer one, so the slider's hierarchy needs at least two sprites in that order.
        UISprite[] sprites = slider.GetComponentsInChildren<UISprite>();
        sprites[1].color = color;
    }

    public void SetOuterTint(Color color)
    {
        UISprite[] sprites = slider.GetComponentsInChildren<UISprite>();
        sprites[0].color = color;
    }
}
