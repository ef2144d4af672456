/*
 * Shows a screen of game links built from the MoreGames UI layout and held by its own GameObject.
 * Show creates the object and Init finds the three buttons. Unity then calls Update every frame to
 * poll them, and Destroy removes the layout and the object.
 */
using System;
using UnityEngine;
using Priralin;

class MoreGamesMenuPopup : MonoBehaviour
{
	public delegate bool Callback();
	private Callback callback;
	
	UIControl_Container gamesPop;
	
	UIControl_Button backButton;
	UIControl_Button relButton;
	UIControl_Button fgcButton;
	
	public static MoreGamesMenuPopup Show(Callback cb)
	{
		GameObject go = new GameObject();
		go.name = "MoreGames";
		
		MoreGamesMenuPopup popup = go.AddComponent<MoreGamesMenuPopup>();
		popup.Init(cb);
		
		return popup;
	}
	
	protected void Init(Callback cb)
	{
		callback = cb;
		
		gamesPop = UISystem.CreateControl<UIControl_Container>("MoreGames");
		
		backButton = gamesPop.FindControl<UIControl_Button>("mg_back_button");
		relButton = gamesPop.FindControl<UIControl_Button>("mg_rel_button");
		fgcButton = gamesPop.FindControl<UIControl_Button>("mg_priralin_button");
				
		game.ui.Add(gamesPop);
	}
	

	public void Destroy()
	{
		if(game.ui.Contains(gamesPop))
			game.ui.Remove(gamesPop);
		UnityEngine.Object.Destroy(gameObject);
	}
	
	public void Update()
	{
		if(backButton != null && backButton.Clicked())
		{
			// With no callback, Back does nothing; the popup closes only when the callback returns
			// true.
			if(callback != null)
			{
				if(callback())
				{
					Destroy();
				}
			}
		}

		if(relButton != null && relButton.ClickedOnce())
		{
			// Each link button opens an external address through the platform's URL handler.
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.relativity&hl=en");
		}
		
		if(fgcButton != null && fgcButton.ClickedOnce())
		{
			Application.OpenURL("http://www.games-studio.example/games.php");
		}
	}
}
