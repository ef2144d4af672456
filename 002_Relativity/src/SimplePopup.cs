/*
 * Shows a message with one button on its own GameObject and counts how many such popups are open.
 * Show plays the pop-up sound and builds the SimplePopup layout, and Unity then polls the button
 * in Update every frame.
 */
using System;
using UnityEngine;
using Priralin;

class SimplePopup : MonoBehaviour
{
	public delegate bool Callback();
	private Callback callback;
	
	UIControl_Container splashAlert;
	UIControl_Button button;
	
	/// <summary>
	/// Shared by all instances: it is incremented in Init and decremented when one closes, so it
	/// equals popups shown minus popups closed.
	/// </summary>
	static int popUpCount = 0;
	
	public static int numberOfActivePopUps
	{
		get { return popUpCount; }
	}
	
	public static void Show(string text,string buttonText, Callback cb=null)
	{
		SoundManager.The().PlaySFX(SoundManager.SFX_POP_UP, -1f);
		
		GameObject go = new GameObject();
		go.name = "SimplePopup";
		
		SimplePopup popup = go.AddComponent<SimplePopup>();
		popup.Init(cb,text,buttonText);
	}
	
	protected void Init(Callback cb, string text, string buttonText)
	{
		callback = cb;
		
		splashAlert = UISystem.CreateControl<UIControl_Container>("SimplePopup");

		splashAlert.FindControl<UIControl_Label>("SimplePopupText").text = text;
		button = splashAlert.FindControl<UIControl_Button>();
		button.SetTextInChildLabels(buttonText);
		
		splashAlert.Realign();
		
		game.ui.Add(splashAlert);
		popUpCount++;
	}
	
	public void Update()
	{		
		if(button.Clicked())
		{
			// A null callback closes the popup at once; otherwise the callback's return value
			// decides.
			if(callback == null || callback())
			{
				if(game.ui.Contains(splashAlert))
					game.ui.Remove(splashAlert);
				UnityEngine.Object.Destroy(gameObject);
				popUpCount--;
			}
		}
	}
}
