/*
 * Builds a test UI from the registered configs and, each frame, animates six bars of a status
 * indicator. Start creates the root, a nested clipping test and the indicator; Update accumulates
 * time and gives each bar a progress of |sin(time + offset)|.
 */
using UnityEngine;
using Priralin;

public class UISystemTest : MonoBehaviour {

	private UI ui;
	private UIControl_Container planetProgress;
	private float time = 0f;

	public UIControl_Container CreatePlanetProgress() {
		return UISystem.CreateControl<UIControl_Container>("StatusIndicator");
	}

	public void SetProgress(UIControl_Container planetProgressIndicator, int item, float progress) {
		if(planetProgressIndicator != null) {
			// Bars are found by the name "progress_bar_" plus the index, and a missing bar is
			// skipped.
			UIControl_Container progressBar = planetProgressIndicator.FindControl<UIControl_Container>("progress_bar_" + item, true);
			if(progressBar != null) {
				UIControl top = progressBar.FindControl<UIControl>("top", true);
				UIControl bottom = progressBar.FindControl<UIControl>("bottom", true);

				
				if(top != null && bottom != null) {
					// Top takes the progress share of the height and bottom the rest, placed right
					// under top; for example, height 100 at progress 0.3 gives top 30 and bottom
					// 70, starting 30 below top.
					top.height = progressBar.height * progress;
					bottom.height = progressBar.height * (1f - progress);
					
					bottom.position = top.position + new Vector2(0f, top.height);
					
					progressBar.DrawCallChanged();
				}
			}
		}
	}

	void Start() {
		UISystem.RegisterConfig("Settings/UIBase");
		UISystem.RegisterConfig("Settings/UIInGame");
		UISystem.RegisterConfig("Settings/UIFrontEnd");
		UISystem.RegisterConfig("Settings/UICampaignProgress");
		ui = new UI();
		ui.Add(UISystem.CreateControl<UIControl>("rootDrawCall"), true, -1);
		ui.FindControl<UIControl_Container>("rootDrawCall", true).Add(UISystem.CreateControl<UIControl>("clippingTest"), true, -1);
		planetProgress = CreatePlanetProgress();
		ui.Add(planetProgress, true, -1);
	}
	
	void Update() {
		ui.Update();
		time += Time.deltaTime;
		// Mathf.Sin takes radians, so the offsets put the bars out of phase, and Abs keeps each
		// progress in the range 0 to 1.
		SetProgress(planetProgress, 0, Mathf.Abs(Mathf.Sin(time)));
		SetProgress(planetProgress, 1, Mathf.Abs(Mathf.Sin(time + 20)));
		SetProgress(planetProgress, 2, Mathf.Abs(Mathf.Sin(time + 40)));
		SetProgress(planetProgress, 3, Mathf.Abs(Mathf.Sin(time + 60)));
		SetProgress(planetProgress, 4, Mathf.Abs(Mathf.Sin(time + 80)));
		SetProgress(planetProgress, 5, Mathf.Abs(Mathf.Sin(time + 100)));
	}
	
	void OnGUI() {
	}
}
