/*
 * Shows a text box with scrolling text and up to three buttons. Its layout is worked out from
 * relative sizes and positions on every Update, in the editor as well as at runtime. SetParams
 * chooses a preset or an explicit layout and hides all the buttons. A timer in FixedUpdate then
 * shows the centre button and starts auto-scrolling after their set delays, unless the user has
 * stopped the scrolling. Reaching the bottom of the text also shows the centre button. Button
 * clicks are reported as the sender's position in buttonEventHandlers.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class TextPopupController : PopupController {
	
	
	/// <summary>
	/// Horizontal offsets for the left, centre and right buttons, as fractions of the screen width.
	/// ButtonsGO must have no more than three entries.
	/// </summary>
	private static float[] relativeXPositions = new float[] {-0.25f, 0f, 0.25f};
	public Vector2 relativeSize;
	public Vector2 relativePosition;
	
	public Vector2 innerBorder;
	public Vector2 innerOffset;
	public float timeBeforeContinueButtonShows;
	public float timeBeforeTextScrolls;
	
	public UIStretch backgroundUIStretch;
	public UITextScroller textScroller;
	public UIStretchTransform textUIStretchTransform;
	public UIStretchTransform backgroundStretchTransform;
	public GameObject[] ButtonsGO;
	public ButtonPressedEventHandler[] buttonEventHandlers;
	
	public ButtonClickedDelegate buttonClicked;
	
	//Temp vars
	private TextPopupButtonLayout buttonLayout;
	private float timerCounter;
	private bool scrollingCanceled;
	
	public override void OnStart () {
		// The default layout is a bottom box with only the centre button.
		SetParams(TextPopupType.Bottom, TextPopupButtonLayout.CenterOnly);
		for (int i = 0; i < buttonEventHandlers.Length; i++) {
			if (buttonEventHandlers[i].buttonClicked == null) {
				buttonEventHandlers[i].buttonClicked = ButtonClicked;
			}
		}
		
		// The scroller calls back when its text reaches the bottom and when the user stops the
		// scrolling.
		textScroller.scrolledToBottom = ScrolledToBottom;
		textScroller.forceStopScrolling = ForceStopScrolling;
	}
	
	/// <summary>
	/// This re-applies the default layout, and hides the buttons, every time the popup is enabled.
	/// Any other layout must be set after that.
	/// </summary>
	void OnEnable() {
		SetParams(TextPopupType.Bottom, TextPopupButtonLayout.CenterOnly);
	}
	
	
	
	void Update () {
		backgroundUIStretch.relativeSize = relativeSize;
		// The text area is the box minus the inner border, so a 0.95 by 0.25 box with a 0.1 by 0.1
		// border leaves 0.85 by 0.15.
		textScroller.ScreenPercentage = relativeSize - innerBorder;
		// The offset is subtracted, so the Bottom preset at (0, -0.28) with an offset of (0.01, 0)
		// places the text at (-0.01, -0.28).
		textUIStretchTransform.relativeLocalPosition = relativePosition - innerOffset;
		backgroundStretchTransform.relativeLocalPosition = relativePosition;
		
		for (int i = 0; i < ButtonsGO.Length; i++) {
			// Buttons sit on the background's bottom edge, at its y position minus half its
			// height. Their x is the offset times the screen width, so -0.25 on a 1024-pixel
			// screen gives -256.
			ButtonsGO[i].transform.localPosition = new Vector3((relativeXPositions[i]) * Screen.width, ((backgroundStretchTransform).transform.localScale.y / -2f) + ((backgroundStretchTransform).transform.localPosition.y), ButtonsGO[i].transform.localPosition.z);
		}
	}
	
	void FixedUpdate() {
		// The timer is never reset, so re-showing the popup will not delay the buttons again.
		// Inside a fixed step deltaTime is the fixed step.
		timerCounter += Time.deltaTime;
		
		// Only the centre button is timed. Layouts other than AllThree and CenterOnly never show
		// it.
		if (timerCounter > timeBeforeContinueButtonShows && !ButtonsGO[1].active) {
			if (buttonLayout == TextPopupButtonLayout.AllThree || buttonLayout == TextPopupButtonLayout.CenterOnly) {
				ButtonsGO[1].SetActiveRecursively(true);
			}
		}
		
		if (timerCounter > timeBeforeTextScrolls && !scrollingCanceled) {
			textScroller.enableAutoScroll = true;
		}
	}
	
	void ForceStopScrolling (object sender) {
		// Once this flag is set, FixedUpdate no longer turns auto-scroll back on.
		scrollingCanceled = true;
		textScroller.enableAutoScroll = false;
	}
	
	void ScrolledToBottom (object sender) {
		// Reaching the bottom shows the centre button early, before its timer runs out.
		if (!ButtonsGO[1].active) {
			if (buttonLayout == TextPopupButtonLayout.AllThree || buttonLayout == TextPopupButtonLayout.CenterOnly) {
				ButtonsGO[1].SetActiveRecursively(true);
			}
		}
	}
	
	public void SetParams(TextPopupType popupType, TextPopupButtonLayout buttonLayout) {
		SetParams(true, true, buttonLayout, popupType);
	}
	
	public void SetParams(bool backgroundEnabled, bool scrollbarEnabled, TextPopupButtonLayout buttonLayout, TextPopupType popupType) {
		
		float yAdjust = 0;
		// Because the offset is subtracted, -0.01 raises the text by 0.01; the Bottom preset's
		// text then sits at y -0.27.
		if (buttonLayout == TextPopupButtonLayout.None) {
			yAdjust = -0.01f;
		}
		
		// A type outside these four changes nothing, not even the stored button layout.
		switch (popupType) {
			case TextPopupType.Bottom:
				SetParams(backgroundEnabled,scrollbarEnabled, buttonLayout, 0.95f, 0.25f, 0, -0.28f, 0.1f, 0.1f, 0.01f, yAdjust);
				break;
			case TextPopupType.Top:
				SetParams(backgroundEnabled,scrollbarEnabled, buttonLayout, 0.95f, 0.25f, 0, 0.34f, 0.1f, 0.1f, 0.01f, yAdjust);
				break;
			case TextPopupType.Center:
				SetParams(backgroundEnabled,scrollbarEnabled, buttonLayout, 0.95f, 0.25f, 0, 0, 0.1f, 0.1f, 0.01f, yAdjust);
				break;
			case TextPopupType.Fullscreen:
				SetParams(backgroundEnabled,scrollbarEnabled, buttonLayout, 0.95f, 0.9f, 0, 0, 0.1f, 0.1f, 0.01f, yAdjust);
				break;
		}
	}
	
	
	public void SetParams(bool backgroundEnabled, bool scrollbarEnabled, TextPopupButtonLayout buttonLayout, float sizeX, float sizeY, float positionX, float positionY, float innerBorderX, float innerBorderY, float innerOffsetX, float innerOffsetY) {
		
		// FixedUpdate and ScrolledToBottom read this stored layout to decide whether to show the
		// centre button.
		this.buttonLayout = buttonLayout;
		relativeSize = new Vector2(sizeX,sizeY);
		relativePosition = new Vector2(positionX, positionY);
		innerBorder = new Vector2(innerBorderX, innerBorderY);
		innerOffset = new Vector2(innerOffsetX, innerOffsetY);
		
		// This always hides three buttons, so ButtonsGO needs exactly three entries.
		for (int i = 0; i < 3; i++) {
			NGUITools.SetActive(ButtonsGO[i], false);
		}
	}
	
	public void EnableContinueButton() {
		
	}
	
	public void DisableContinueButton() {
		
	}
	
	
	public void SetText(string text) {
		textScroller.SetText(text);
	}
	
	public void SetTextOnLine(int lineNum, string text) {
	}
	
	private void ButtonClicked(object sender) {
		
		List<ButtonPressedEventHandler> list = new List<ButtonPressedEventHandler>(buttonEventHandlers);
		// The index is the sender's position in the array, or -1 if it is not in it.
		int index = list.IndexOf((ButtonPressedEventHandler)sender);
		if (buttonClicked != null) {
			buttonClicked.Invoke(index);
		}
	}
}
