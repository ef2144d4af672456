using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine rules the game's results rest on: copies of prefabs, destroyed objects, picking, projection, saves.
public class EngineTests : IDisposable
{
	public class Holder : MonoBehaviour
	{
		public GameObject child;
		public Holder peer;
		public GameObject outside;
		public Holder[] list;
		public Vector3 offset;
		public TextAlignment align;
		[NonSerialized] public int awakes;

		void Awake()
		{
			awakes++;
		}
	}

	readonly string resources = Host.ResourcesPath;
	readonly string data = Host.DataPath;
	readonly string temp = Path.Combine(Path.GetTempPath(), "relativity-engine-" + Guid.NewGuid().ToString("N"));

	public EngineTests()
	{
		Host.Reset();
		Host.SetScreen(1024, 768);
	}

	public void Dispose()
	{
		Host.ResourcesPath = resources;
		Host.DataPath = data;
		Host.Reset();
	}

	[Fact]
	public void InstantiateRepointsInsideReferencesAndDestroyNullsTheCopy()
	{
		GameObject outside = new GameObject("Outside");
		GameObject root = new GameObject("Root");
		GameObject child = new GameObject("Child");
		child.transform.parent = root.transform;
		Holder a = root.AddComponent<Holder>();
		Holder b = child.AddComponent<Holder>();
		a.child = child;
		a.peer = b;
		a.outside = outside;
		a.list = new Holder[] { b };

		GameObject copy = (GameObject)UnityEngine.Object.Instantiate(root);
		Holder ca = copy.GetComponent<Holder>();
		Transform copiedChild = copy.transform.GetChild(0);

		Assert.Same(copiedChild.gameObject, ca.child);
		Assert.Same(copiedChild.GetComponent<Holder>(), ca.peer);
		Assert.Same(ca.peer, ca.list[0]);
		Assert.Same(b, a.list[0]);
		Assert.Same(outside, ca.outside);
		Assert.Equal(1, ca.awakes);

		UnityEngine.Object.Destroy(copy);
		Host.Frame(0.02f);
		Assert.True(copy == null);
		Assert.True(ca.peer == null);
		Assert.False(root == null);
	}

	[Fact]
	public void RaycastHitsTheNearestLiveCollider()
	{
		GameObject far = new GameObject("Far");
		far.transform.position = new Vector3(0f, 0f, 10f);
		far.AddComponent<BoxCollider>();
		GameObject near = new GameObject("Near");
		near.transform.position = new Vector3(0f, 0f, 5f);
		near.AddComponent<SphereCollider>().radius = 1f;
		GameObject hidden = new GameObject("Hidden");
		hidden.transform.position = new Vector3(0f, 0f, 2f);
		hidden.AddComponent<BoxCollider>();
		hidden.active = false;

		RaycastHit hit;
		Assert.True(Physics.Raycast(new Ray(Vector3.zero, Vector3.forward), out hit));
		Assert.Same(near.transform, hit.transform);

		near.active = false;
		Assert.True(Physics.Raycast(new Ray(Vector3.zero, Vector3.forward), out hit));
		Assert.Same(far.transform, hit.transform);
	}

	[Fact]
	public void ScreenPointToRayPassesThroughTheWorldPointOnScreen()
	{
		GameObject cam = new GameObject("Camera");
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(3f, 40f, -20f);
		cam.transform.LookAt(Vector3.zero);
		Vector3 world = new Vector3(5f, 1f, 7f);

		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		Ray ray = Camera.main.ScreenPointToRay(new Vector2(screen.x, screen.y));
		Vector3 toPoint = world - ray.GetPoint(0f);
		Vector3 along = ray.GetPoint(toPoint.magnitude);

		Assert.True((along - world).magnitude < 0.01f);
		Assert.True(screen.x > 0f && screen.x < 1024f && screen.y > 0f && screen.y < 768f);
	}

	[Fact]
	public void PlayerPrefsSurviveRereadingTheDataFolder()
	{
		Host.DataPath = temp;
		PlayerPrefs.SetString("save", "line one\n\tline two\\");
		PlayerPrefs.SetInt("level", 7);

		Host.DataPath = Path.Combine(temp, "other");
		Assert.False(PlayerPrefs.HasKey("level"));
		Host.DataPath = temp;

		Assert.Equal("line one\n\tline two\\", PlayerPrefs.GetString("save", ""));
		Assert.Equal(7, PlayerPrefs.GetInt("level", 0));
		Assert.Equal(2, File.ReadAllLines(Path.Combine(temp, "prefs.txt")).Length);
	}

	[Fact]
	public void LoadedPrefabIsAnAssetWhoseCopyHoldsItsReferences()
	{
		Host.ResourcesPath = temp;
		Directory.CreateDirectory(Path.Combine(temp, "Views"));
		File.WriteAllText(Path.Combine(temp, "Views", "Menu.prefab"), @"{ ""objects"": [
			{ ""path"": ""Menu"", ""components"": [ { ""type"": ""Holder"", ""fields"": {
				""child"": ""@Menu/Title"", ""peer"": ""@Menu/Title:Holder"", ""list"": [""@Menu/Title""],
				""offset"": [1,2,3], ""align"": ""Center"" } } ] },
			{ ""path"": ""Menu/Title"", ""active"": false, ""position"": [0,40,0], ""components"": [ { ""type"": ""Holder"" } ] }
		]}");

		GameObject asset = Resources.Load("Views/Menu") as GameObject;
		Holder template = asset.GetComponent<Holder>();
		Assert.Equal(0, template.awakes);
		Assert.Same(asset.transform.GetChild(0).GetComponent<Holder>(), template.peer);

		GameObject live = (GameObject)UnityEngine.Object.Instantiate(asset);
		Holder h = live.GetComponent<Holder>();
		Transform title = live.transform.GetChild(0);
		Assert.Equal(1, h.awakes);
		Assert.Same(title.gameObject, h.child);
		Assert.Same(h.peer, h.list[0]);
		Assert.Equal(0, h.peer.awakes);
		Assert.False(title.gameObject.active);
		Assert.Equal(40f, title.position.y);
		Assert.Equal(new Vector3(1f, 2f, 3f), h.offset);
		Assert.Equal(TextAlignment.Center, h.align);
		Assert.Null(Resources.Load("Views/Missing"));
	}
}
