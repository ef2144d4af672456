/*
 * Lets taps on world objects carrying this component select a planet or take manual control of a
 * ship. The static UpdateRaycasts reads a finished touch or a mouse release, ignores presses in
 * the outer 12% of the screen, raycasts through the main camera and calls HitDisk on the listener
 * that was hit, which acts only when no NGUI widget took the press.
 */
using UnityEngine;

public class DiskHitListener : MonoBehaviour
{
	public RelativityObject obj;

	void HitDisk()
	{
		RaycastHit hit = UICamera.lastHit;
		// The press counts only when NGUI reports no hovered or selected widget and its last
		// raycast hit nothing, so taps on the UI do not also reach the world.
		if (obj != null &&
			UICamera.hoveredObject == null	&& UICamera.selectedObject == null && hit.collider == null)
		{
			Planet pl = obj as Planet;
			Ship sh = obj as Ship;

			if (pl != null)
			{
				SoundManager.The().PlaySFX(SoundManager.SFX_OPEN); //Planet Click SFX
				int selectFlags = 0;
				// Flag_Close and Flag_MoveCamera are both set for a planet tap.
				selectFlags |= Messenger.Flag_Close;
				selectFlags |= Messenger.Flag_MoveCamera;
				game.MainScreen.PlanetSelected(pl, selectFlags);
			}
			else if(sh != null && game.MainScreen.ControlledShip == null
					&& sh.OwnerGod == God.GOD_HUMAN && game.MainScreen.CentralWheelMenu == null 
					&& sh.Fuel > 0.0f && sh.OnAutoPilot)
			{
				game.MainScreen.ControlledShip = sh;
				sh.OnAutoPilot = false;
				SoundManager.The().RequestVoice(SoundManager.VOICE_MANUAL);
			}
		}
	}

	//Touch support
	public static void UpdateRaycasts()
	{
		// Flag_Paused on the main screen suppresses all world taps.
		if(game.MainScreen != null && (game.MainScreen.Flags & RelativityScreen.Flag_Paused) != 0)
			return;

		DiskHitListener hitListener = null;
		RaycastHit hit;
		// Touch platforms use touches that ended this frame; other platforms use a left mouse
		// release.
		if(Application.platform == RuntimePlatform.IPhonePlayer || 
		   Application.platform == RuntimePlatform.Android ||
		   Application.platform == RuntimePlatform.MetroPlayerARM)
		{        
			for (int i = 0; i < Input.touchCount; ++i) 
			{
				if(Input.GetTouch(i).phase.Equals(TouchPhase.Ended))
				{
					// Only the central 76% of each axis is accepted; on a 1000 by 600 screen x
					// must lie between 120 and 880 and y between 72 and 528.
					float leftScreenBound = 0.12f * Screen.width;
					float rightScreenBound = 0.88f * Screen.width;
					float bottomScreenBound = 0.12f * Screen.height;
					float topScreenBound = 0.88f * Screen.height;
					
					if(Input.GetTouch(i).position.x > rightScreenBound)
						continue;
					if(Input.GetTouch(i).position.x < leftScreenBound)
						continue;
					if(Input.GetTouch(i).position.y > topScreenBound)
						continue;
					if(Input.GetTouch(i).position.y < bottomScreenBound)
						continue;
					
					Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position); 
					if(Physics.Raycast(ray, out hit)) 
					{
						GameObject hitObj = hit.transform.gameObject;
						if(hitObj != null)
						{
							hitListener = hitObj.GetComponent<DiskHitListener>();
							// The first ended touch whose ray hits a listener wins, and later
							// touches are not checked.
							if(hitListener != null)
								break;
						}
					}
				}
			}
		}
		else if(hitListener == null && Input.GetMouseButtonUp(0))
		{
			float leftScreenBound = 0.12f * Screen.width;
			float rightScreenBound = 0.88f * Screen.width;
			float bottomScreenBound = 0.12f * Screen.height;
			float topScreenBound = 0.88f * Screen.height;

			if(Input.mousePosition.x > rightScreenBound)
				return;
			if(Input.mousePosition.x < leftScreenBound)
				return;
			if(Input.mousePosition.y > topScreenBound)
				return;
			if(Input.mousePosition.y < bottomScreenBound)
				return;

			Ray ray = Camera.main.ScreenPointToRay(new Vector2(Input.mousePosition.x, Input.mousePosition.y)); 
			if(Physics.Raycast(ray, out hit)) 
	        {
				GameObject hitObj = hit.transform.gameObject;
				if(hitObj != null)
				{
					hitListener = hitObj.GetComponent<DiskHitListener>();
				}
	        }
		}

		if(hitListener != null)
			hitListener.HitDisk();
	}
}
