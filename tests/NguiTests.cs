using UnityEngine;
using Xunit;

// The NGUI stand-in's UICamera: a pointer press and release over a UI collider is a click on that object.
public class NguiTests
{
	class ClickRecorder : MonoBehaviour
	{
		public int clicks;

		void OnClick()
		{
			clicks++;
		}
	}

	[Fact]
	public void PressAndReleaseOverColliderSendsOnClick()
	{
		Host.Reset();
		Host.SetScreen(800, 600);
		GameObject root = new GameObject("UI Root");
		GameObject cam = new GameObject("Camera");
		cam.transform.parent = root.transform;
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		GameObject button = new GameObject("Button");
		button.transform.parent = root.transform;
		button.transform.localPosition = new Vector3(0f, 0f, 10f);
		button.AddComponent<BoxCollider>();
		ClickRecorder recorder = button.AddComponent<ClickRecorder>();

		Host.SetMouse(400f, 300f);
		Host.Frame(0.02f);
		Host.SetMouseButton(0, true);
		Host.Frame(0.02f);
		Assert.Equal(0, recorder.clicks);
		Host.SetMouseButton(0, false);
		Host.Frame(0.02f);

		Assert.Equal(1, recorder.clicks);
	}
}
