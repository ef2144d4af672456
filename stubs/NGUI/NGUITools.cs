// Stand-in for NGUI 2.x (Tasharen) NGUITools: adding a prefab copy as a child, activating and destroying
// objects, on the engine stand-in's object model.
using UnityEngine;

static public class NGUITools
{
	// A copy of the prefab, placed under the parent at its origin with unit scale.
	static public GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = GameObject.Instantiate(prefab) as GameObject;

		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		return go;
	}

	// Taken out of its parent at once, destroyed at the end of the frame.
	static public void Destroy (UnityEngine.Object obj)
	{
		if (obj != null)
		{
			GameObject go = obj as GameObject;
			if (go != null) go.transform.parent = null;
			UnityEngine.Object.Destroy(obj);
		}
	}

	static public void SetActive (GameObject go, bool state)
	{
		if (state) Activate(go.transform);
		else go.active = false;
	}

	// Activates the object; when all of its children are inactive (left so by a recursive
	// deactivation), they are activated too.
	static void Activate (Transform t)
	{
		t.gameObject.active = true;

		for (int i = 0; i < t.childCount; ++i)
		{
			if (t.GetChild(i).gameObject.active) return;
		}

		for (int i = 0; i < t.childCount; ++i)
		{
			Activate(t.GetChild(i));
		}
	}
}
