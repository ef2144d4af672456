/*
 * Holds the parts of one build-queue row, the item button, its label, the speed-up button and
 * label and a stretch transform, with helpers that size the item button and set its text.
 */
using UnityEngine;

public class FreemiumButton : MonoBehaviour 
{
	public GameObject itemButton;
	public GameObject itemButtonLabel;
	public GameObject itemFinishNowButton;
    public UIStretchTransform butTrans;

	public UILabel finishLabel;
	
	public Vector2 ComputeAllObjectScalers(bool apply)
	{
		// Only the item button's scaler is computed, and its result returned.
		return itemButton.GetComponent<UIObjectScaler>().Compute(apply);
	}
	
	public void SetItemButtonText(string text)
	{
		UILabel label = itemButtonLabel.GetComponentInChildren<UILabel>();
		label.text = text;
	}
	
}
