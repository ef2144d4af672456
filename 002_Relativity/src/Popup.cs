/*
 * Base for chained UI popups. Each popup builds its prefab under the UI root, or reuses a cached
 * instance for its type, and attaches the prefab's PopupController. It fades the prefab's widgets
 * in or out inside Update. Update, content refreshes, button presses, scene adds and Destroy are
 * passed down the nextPopup chain. A fade-in is started by calling SetUIWidgetsAlpha(0) and then
 * SetUIWidgetsAlphaOverTime.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Popup : Messenger
{
	protected Popup nextPopup;
	protected Popup previousPopup;
	
	protected GameObject prefabInstance;
	protected GameObject prefab;
	protected PopupController controller;
	
	public Planet planet;
	
	protected Messenger messageTo;
	
	public bool addedToScene = false;
	
	/// <summary>
	/// Shared by all popups and keyed by the runtime type name, so for static menus a later popup
	/// of the same type reactivates the stored GameObject instead of building a new one.
	/// </summary>
	private static Dictionary<string, GameObject > sceneDictionary = new Dictionary<string, GameObject>();
	public bool useSceneDictionary = true;
	
	private float currentAlphaValue;
	private float alphaStep;
		
	private float alphaTime;
	private float alphaTimeCounter;
	
	private float targetAlpha;
	private float currentAlphaResult;
	
	private float startAlpha;
	
	/// <summary>
	/// Fade length in milliseconds, used when SetUIWidgetsAlphaOverTime is given -1.
	/// </summary>
	int DEFAULT_ALPHA_TIME = 250;
	
	public Popup NextPopup{
		get{return nextPopup;}
		set{
			// Clearing the link calls Destroy(false) on the old chain, which hides it rather than
			// deleting it. Assigning a popup that is not yet in the scene adds it first.
			if(value == null && nextPopup != null)
			{
				nextPopup.Destroy(false);
			}
			else if(value != null && !value.addedToScene)
			{
				value.AddToScene();
			}
			nextPopup = value;
		}
	}
	
	public Popup PreviousPopup{
		get{return previousPopup;}
		set{
			if(value == null && previousPopup != null)
			{
			}
			else if(value != null)
			{
				// Setting a previous popup hides that popup's instance, so only the newest popup
				// in the chain stays visible.
				value.DisableInScene();
			}
			previousPopup = value;
		}
	}
	
	public Messenger MessageTo{
		get{return messageTo;}
		set{messageTo = value;}
	}
	
	public PopupController PopupController
	{
		get
		{
			return controller;
		}
	}
	
	public Popup ()
	{
		NextPopup = null;
		PreviousPopup = null;
		
		prefab = GetPrefab();
		
		if(prefab != null && !StartInactive())
		{
			AddToScene();
		}
		
		currentAlphaValue = 0f;
	}
	
	/// <summary>
	/// Works recursively: the popups further down the chain are handled first, then this one is
	/// removed or only hidden.
	/// </summary>
	public void Destroy(bool removeFromScene)
	{
		if(nextPopup != null)
		{
			nextPopup.Destroy(removeFromScene);
		}
		
		if(removeFromScene)
		{
			RemoveFromScene();
		}
		else
		{
			DisableInScene();
		}
		
		addedToScene = false;
	}
	
	public virtual bool IsStaticMenu()
	{
		return true;
	}
	
	public abstract GameObject GetPrefab();
	
	public virtual void UpdatePopupContents()
	{
		if(nextPopup != null)
		{
			nextPopup.UpdatePopupContents();
		}
	}
	
	public virtual void OnGUI () {
	}
	
	public virtual void Update (float time) {
		
		// The fade runs until the elapsed fraction passes 1. For example, with alphaTime 250 and a
		// 16 ms frame, the fraction is 0.064 and SmoothStep gives a value near startAlpha.
		if (currentAlphaResult <= 1 && currentAlphaValue >= 0 && prefabInstance != null) {
			// smoothDeltaTime is in seconds, so it is multiplied by 1000 to match alphaTime in
			// milliseconds.
			alphaTimeCounter += Time.smoothDeltaTime*1000;
			currentAlphaResult = (alphaTimeCounter / alphaTime); 
			
			currentAlphaValue = Mathf.SmoothStep (startAlpha, targetAlpha, currentAlphaResult);
			SetAlpha(prefabInstance.transform,currentAlphaValue);
			// When a fade to 0 finishes, the object is deactivated so the hidden popup no longer
			// shows.
			if(currentAlphaValue == 0 && targetAlpha == 0)
			{
				NGUITools.SetActive(prefabInstance, false);
			}
		}
		
		if(nextPopup != null)
		{
			nextPopup.Update(time);
		}
	}
	
	public virtual void AddControls () {
	}
	
	public virtual void RemoveControls () {
	}
	
	public virtual void AddToScene () {
		if(useSceneDictionary && IsStaticMenu()) {
			// TryGetValue leaves prefabInstance null when nothing is cached for this type, so the
			// code falls through to building a new instance.
			sceneDictionary.TryGetValue(this.GetType().ToString(), out prefabInstance);
			if(prefabInstance != null) {
				NGUITools.SetActive(prefabInstance, true);
				// The widgets are set to 0 at once and then faded to 1 over the default 250 ms.
				SetUIWidgetsAlpha(0);
				SetUIWidgetsAlphaOverTime(1, -1);
				
				controller = prefabInstance.GetComponent<PopupController>();
				if(controller != null)
				{controller.owner = this;
					controller.OnStart();}
				if(nextPopup != null)
				{
					nextPopup.AddToScene();
				}
				addedToScene = true;
				return;
			}
		}
		
		if(prefab != null)
		{
			
			//Instantiate the prefab and get the controller
			prefabInstance = NGUITools.AddChild(UIRootSingleton.Root.gameObject, prefab);
			// The transform is reparented and its position and scale reset, so the prefab sits at
			// the root's origin at unit scale.
			prefabInstance.transform.parent = UIRootSingleton.Root;
			prefabInstance.transform.localPosition = Vector3.zero;
			prefabInstance.transform.localScale = Vector3.one;
			
		
			controller = prefabInstance.GetComponent<PopupController>();
			if(controller != null)
			{controller.owner = this;
			 controller.OnStart();}
			
			// A popup that starts inactive is hidden without a fade.
			if(StartInactive())
			{
				SetActive(false);
			}
			else
			{
				SetUIWidgetsAlpha(0);
				SetUIWidgetsAlphaOverTime(1, -1);
			}
			
			// Only the first instance of each type is cached; later instances of that type are not
			// stored, unless the cached one was removed from the scene.
			if(!sceneDictionary.ContainsKey(this.GetType().ToString()) || sceneDictionary[this.GetType().ToString()] == null) {
				sceneDictionary[this.GetType().ToString()] = prefabInstance;}
		}
		
		if(nextPopup != null)
		{
			nextPopup.AddToScene();
		}
		
		addedToScene = true;
		
	}

	public virtual void SetActive(bool active) {
		if(prefabInstance != null)
		{
			NGUITools.SetActive(prefabInstance, active);
		}
	}
	
	public virtual bool StartInactive () {
		return false;
	}
	
	public virtual bool IsActive()
	{
		if(prefabInstance != null)
		{
			return prefabInstance.active;	
		}
		return false;
	}
	
	
	public virtual void RemoveFromScene () {
		NGUITools.Destroy(prefabInstance);
		addedToScene = false;
	}
	

	public virtual void DisableInScene()
	{
		
		if(prefabInstance != null)
		{
			NGUITools.SetActive(prefabInstance, false);
		}
	}
	
	public void SetUIWidgetsAlpha(float alpha)
	{
		// Resets all fade state to 0. Because of this, the next SetUIWidgetsAlphaOverTime call
		// takes 0 as its startAlpha.
		startAlpha = 0;
		targetAlpha = alpha;
		
		currentAlphaResult = 0;
		alphaTimeCounter = 0;
		
		currentAlphaValue = 0;
		
		if(prefabInstance != null)
		{
			SetAlpha(prefabInstance.transform,alpha);
		}
	}
	
	public void SetUIWidgetsAlphaOverTime(float alpha, float mills)
	{
		// The instance is activated even when the target is 0, so a fade-out is visible. Update
		// deactivates it once the value reaches 0.
		NGUITools.SetActive(prefabInstance, true);
		if(mills == -1)
		{
			alphaTime = DEFAULT_ALPHA_TIME;
		}
		else
		{
			alphaTime = mills;
		}
		
		startAlpha = currentAlphaValue;
		targetAlpha = alpha;
		
		currentAlphaResult = 0;
		alphaTimeCounter = 0;
	}
	
	private void SetAlpha(Transform transform, float alpha)
	{
		// Every transform has its UIWidget components set, then its children.
		SetComponentsAlpha(transform.GetComponents(typeof(UIWidget)),alpha);
		for(int i = 0; i < transform.childCount; i ++)
		{
			SetAlpha(transform.GetChild(i),alpha);
		}
	}
	
	private void SetComponentsAlpha(Component[] components, float alpha)
	{
		for(int i = 0; i < components.Length; i++)
		{
			UIWidget widget = components[i] as UIWidget;
			// Every component here was fetched by the UIWidget type, so the cast matches each
			// entry.
			widget.alpha  = alpha;
		}
	}
	
	public virtual void SetCentreAndMargin(int xmargin, int ymargin)
	{
	}
	
	#region input
	//returns true if further back input listeners should evaluate data in light of this event (i.e. false means that this class
	//used the input, but the back input listeners should not rely on it
	public virtual bool PassButtonPress(int button, float gameTime)
	{
		if(nextPopup != null)
		{
			// The next popup's return value is ignored, and this method returns true.
			nextPopup.PassButtonPress(button, gameTime);
		}
		return true;
	}
	
	public virtual bool PassThumbStick(float X, float Y, bool bRight, float gameTime)
	{
	
		return true;
	}
	#endregion
	
	#region empty methods
	
	public void SetHeight(int h)
	{
	}
	
	public void SetX(int h)
	{
	}
	
	public void SetY(int h)
	{
	}
		
	public void SetWidth(int w)
	{
	}
	
	#endregion
}
