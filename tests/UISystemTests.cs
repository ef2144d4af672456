/*
 * Builds controls from text descriptions written into a temporary Resources folder, one
 * "id_property value" per line, then drives them with a simulated pointer. A control takes its
 * type, size, text, children, group or handler from its own keys and those of its _base. Register
 * resets the host and screen before each file, and Frame feeds UI one pointer state per update.
 * Each test prefixes its ids because registered descriptions persist between tests.
 */
using System.IO;
using Priralin;
using UnityEngine;
using Xunit;

// Named by a description's _handler; counts its updates and stops after the third.
public class CountingHandler : UIControlHandler
{
	/// <summary>
	/// Static and shared by every instance, so the handler test sets it to zero before it counts.
	/// </summary>
	public static int updates;
	public static UIControl lastOwner;

	public override bool Update()
	{
		updates++;
		lastOwner = owner;
		// True after updates 1 and 2, false after 3; five UI updates therefore leave the count at
		// 3.
		return updates < 3;
	}
}

public class UISystemTests : System.IDisposable
{
	readonly string resourcesPath = Host.ResourcesPath;

	// Other tests read the game's own Resources.
	public void Dispose()
	{
		Host.ResourcesPath = resourcesPath;
	}

	// UISystem keeps what it registered, so each test uses its own ids.
	static void Register(string name, string text)
	{
		Host.Reset();
		// Frame flips y against 768, so this height must stay in step with it.
		Host.SetScreen(1024, 768);
		string dir = Path.Combine(Path.GetTempPath(), "uisystemtests", "Resources");
		Host.ResourcesPath = dir;
		Directory.CreateDirectory(Path.Combine(dir, "Settings"));
		File.WriteAllText(Path.Combine(dir, "Settings", name + ".txt"), text);
		UISystem.RegisterConfig("Settings/" + name);
	}

	// Pointer at (x, y) from the top-left; one ui.Update per frame, as the game does.
	static void Frame(UI ui, float x, float y, bool down)
	{
		// Converts from a top-left origin to the pointer's bottom-left one: (150, 120) becomes
		// (150, 648).
		Host.SetMouse(x, 768 - y);
		Host.SetMouseButton(0, down);
		ui.Update();
		Host.Frame(0.02f);
	}

	[Fact]
	public void BuildsControlsFromDescriptionsAndBases()
	{
		// t1_title takes its width from t1_label and overrides the text; t1_value inherits "base
		// text", with everything from "$" dropped. t1_extra is not a child of anything and is
		// added by hand.
		Register("UITestBuild",
			"t1_root_type DrawCall\n" +
			"t1_root_children t1_panel\n" +
			"t1_panel_position 10%,100\n" +
			"t1_panel_children t1_title,t1_row\n" +
			"t1_label_type Label\n" +
			"t1_label_width 200\n" +
			"t1_label_text base text $ a comment\n" +
			"t1_title_base t1_label\n" +
			"t1_title_text Level 1\n" +
			"t1_row_children t1_value\n" +
			"t1_value_base t1_label\n" +
			"t1_extra_base t1_label\n");
		// A later file overrides a key of an earlier one.
		Register("UITestBuild2", "t1_panel_position 20,30\n");

		// As UISystemTest.Start does.
		UI ui = new UI();
		ui.Add(UISystem.CreateControl<UIControl>("t1_root"), true, -1);
		ui.FindControl<UIControl_Container>("t1_root", true).Add(UISystem.CreateControl<UIControl>("t1_extra"), true, -1);

		UIControl_Label title = ui.FindControl<UIControl_Label>("t1_title", true);
		Assert.Equal("Level 1", title.text);
		Assert.Equal(200f, title.width);
		// "20,30" from the second file replaces "10%,100".
		Assert.Equal(new Vector2(20, 30), title.parent.position);
		Assert.Equal("base text", ui.FindControl<UIControl_Label>("t1_value", true).text);
		Assert.Equal("t1_panel", title.FindParent<UIControl_Container>().id);
		// The three labels are t1_title, t1_value and t1_extra.
		Assert.Equal(3, ui.FindControls<UIControl_Label>().Count);
		// Without true the search does not find t1_value, which sits inside t1_panel and t1_row.
		Assert.Null(ui.FindControl<UIControl_Label>("t1_value"));
		// t1_title is a Label, so asking for a Button gives null.
		Assert.Null(UISystem.CreateControl<UIControl_Button>("t1_title"));

		// A unique info changes one control only.
		UIControl_Container row = UISystem.CreateControl<UIControl_Container>("t1_row");
		row.MakeInfoUnique();
		row.info.id = "t1_row_copy";
		Assert.Equal("t1_row_copy", row.id);
		Assert.Equal("t1_row", UISystem.CreateControl<UIControl_Container>("t1_row").id);
		Assert.Equal("base text", row.FindControl<UIControl_Label>("t1_value").text);
	}

	[Fact]
	public void PressReleasedOverAnEnabledVisibleButtonClicksOnce()
	{
		// t2_button covers x 100 to 300 and y 100 to 150; t2_other's 10% of 1024 makes it 102.4
		// wide from x 400.
		Register("UITestButton",
			"t2_root_children t2_button,t2_other\n" +
			"t2_button_type Button\n" +
			"t2_button_position 100,100\n" +
			"t2_button_width 200\n" +
			"t2_button_height 50\n" +
			"t2_other_type Button\n" +
			"t2_other_position 400,100\n" +
			"t2_other_width 10%\n" +
			"t2_other_height 50\n");
		UI ui = new UI();
		UIControl_Container root = UISystem.CreateControl<UIControl_Container>("t2_root");
		ui.Add(root);
		UIControl_Button button = root.FindControl<UIControl_Button>("t2_button");
		UIControl_Button other = root.FindControl<UIControl_Button>("t2_other");

		Frame(ui, 150, 120, true);
		Assert.True(button.IsPressedOnce());
		Assert.False(button.IsPressedOnce());
		Assert.False(button.Clicked());
		Frame(ui, 160, 125, false);
		Assert.True(button.Clicked());
		// Clicked stays true through the frame of the release; ClickedOnce reports it a single
		// time.
		Assert.True(button.Clicked());
		Assert.True(button.ClickedOnce());
		Assert.False(button.ClickedOnce());
		Assert.False(other.Clicked());
		Frame(ui, 160, 125, false);
		Assert.False(button.Clicked());

		// Released over another button, disabled, or under a hidden parent: no click.
		Frame(ui, 150, 120, true);
		// Released over t2_other, which was not the button pressed.
		Frame(ui, 450, 120, false);
		Assert.False(button.Clicked() || other.Clicked());
		button.enabled = false;
		Frame(ui, 150, 120, true);
		Frame(ui, 150, 120, false);
		Assert.False(button.Clicked());
		button.enabled = true;
		root.visible = false;
		Frame(ui, 150, 120, true);
		Frame(ui, 150, 120, false);
		Assert.False(button.Clicked());
	}

	[Fact]
	public void ClickingAGroupedToggleSelectsItAlone()
	{
		// Both toggles share group "levels" through t3_toggle; t3_level_2 spans x 200 to 300.
		Register("UITestToggle",
			"t3_root_children t3_level_1,t3_level_2\n" +
			"t3_toggle_type ToggleButton\n" +
			"t3_toggle_width 100\n" +
			"t3_toggle_height 100\n" +
			"t3_toggle_group levels\n" +
			"t3_level_1_base t3_toggle\n" +
			"t3_level_2_base t3_toggle\n" +
			"t3_level_2_position 200,0\n");
		UI ui = new UI();
		ui.Add(UISystem.CreateControl<UIControl>("t3_root"));
		UIControl_ToggleButton level1 = ui.FindControl<UIControl_ToggleButton>("t3_level_1", true);
		UIControl_ToggleButton level2 = ui.FindControl<UIControl_ToggleButton>("t3_level_2", true);

		Frame(ui, 50, 50, true);
		Frame(ui, 50, 50, false);
		Assert.True(level1.selected);
		Frame(ui, 250, 50, true);
		Frame(ui, 250, 50, false);
		Assert.False(level1.selected);
		Assert.True(level2.selected);
		// A click on the selected one keeps it selected.
		Frame(ui, 250, 50, true);
		Frame(ui, 250, 50, false);
		Assert.True(level2.selected);
	}

	[Fact]
	public void GridRealignPlacesChildrenInCells()
	{
		// Two columns of 100 by 50 cells: inserting at index 0 moves the first cell to column 1,
		// (100, 0), and the third child wraps to row 1, (0, 50).
		Register("UITestGrid",
			"t4_grid_type Grid\n" +
			"t4_grid_columns 2\n" +
			"t4_grid_cell 100,50\n" +
			"t4_grid_children t4_cell,t4_cell\n" +
			"t4_cell_width 10\n");
		UIControl_Grid grid = UISystem.CreateControl<UIControl_Grid>("t4_grid");
		UIControl first = grid.FindControl<UIControl>();
		grid.Add(UISystem.CreateControl<UIControl>("t4_cell"), true, 0);

		Assert.Equal(new Vector2(100, 0), first.position);
		Assert.Equal(new Vector2(0, 50), grid.FindControls<UIControl>()[2].position);
	}

	[Fact]
	public void HandlerRunsEachFrameUntilItReturnsFalse()
	{
		Register("UITestHandler",
			"t5_panel_handler CountingHandler\n");
		CountingHandler.updates = 0;
		UI ui = new UI();
		UIControl panel = UISystem.CreateControl<UIControl>("t5_panel");
		ui.Add(panel);

		for (int i = 0; i < 5; i++)
			ui.Update();

		Assert.Equal(3, CountingHandler.updates);
		Assert.Same(panel, CountingHandler.lastOwner);
	}
}
