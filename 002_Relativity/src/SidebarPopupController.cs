using UnityEngine;

public class SidebarPopupController : MonoBehaviour {
	public UILabel[] labels;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// An id must be inside the labels array, or this throws.
	/// </summary>
	public void SetLabelWithID(int id, int value) {
		labels[id].text = value.ToString();
	}
}
