/*
 * Keeps a battle info panel, a label and two sprites, pinned over a planet on screen. Update
 * projects a point above the planet through the main camera, hides or shows the children when that
 * point leaves or enters the view, and moves the panel to the matching UI camera position; the
 * setters skip work when the value is unchanged.
 */
using UnityEngine;

public class BattleInfoController : MonoBehaviour
{
	public UILabel label;
	public UISprite leftSprite;
	public UISprite rightSprite;
	
	void Update()
	{
		if(plan == null)
			return;
		
		Vector3 planetPos = plan.GetGameObject().transform.position;
		// Lifting by the planet's y scale puts the anchor above its top rather than at its centre.
		planetPos.y += plan.GetGameObject().transform.localScale.y;
		
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(planetPos);
		
		// z > 0 keeps out points behind the camera, which have a negative viewport z.
		bool inView = viewportPoint.z > 0 && viewportPoint.x > 0 && viewportPoint.x < 1   && viewportPoint.y > 0 && viewportPoint.y < 1;
		
		if(inView != isVisible)
		{
			isVisible = inView;
			for(int i = 0 ; i < transform.childCount ; i++)
			{
				transform.GetChild(i).gameObject.SetActiveRecursively(isVisible);
			}
		}
		if(isVisible)
		{
			viewportPoint = UICamera.mainCamera.ViewportToWorldPoint(viewportPoint);
			viewportPoint.z = 0;
			transform.position = viewportPoint;
			Vector3 localPos = transform.localPosition;
			// The position is set in world space with z 0, then local z is fixed at 5 so the panel
			// keeps a set depth under its parent.
			localPos.z = 5.0f;
			transform.localPosition = localPos;
		}		
	}

	public void SetText(string str)
	{
		if(label.gameObject.active)
			label.text = str;
	}
	
	public void SetPlanet(RenderObject planet)
	{
		plan=planet;
		transform.localScale = Vector3.one;
	}

	string previousLeftImage;

	public void SetLeftImage(string imagePath)
	{
		if(previousLeftImage != imagePath)
		{
			leftSprite.spriteName = imagePath;
			previousLeftImage = imagePath;
		}
	}

	string previousRightString;

	public void SetRightImage(string str, bool isText)
	{
		// The cache means a repeated string never toggles the label or sprite again; text that the
		// hidden label could not take is not cached, so it is set once the label shows.
		if(str != previousRightString)
		{
			if(label.enabled == !isText)
		        label.enabled = isText;
			if(rightSprite.enabled == isText)
		        rightSprite.enabled = !isText;
			
			if(isText)
		        SetText(str);
			else
		        rightSprite.spriteName = str;
			
			if(!isText || label.gameObject.active)
				previousRightString = str;
		}
	}

	private RenderObject plan;
	bool isVisible;
}
