/*
 * A popup that shows a block of text through a TextPopupController. Text set before the controller
 * exists is kept in a field and pushed when AddToScene runs. AddToScene also places the prefab,
 * wires the continue button and copies the continue and scroll delays, which are zeroed in dev
 * setups. A button press is reported to messageTo along with buttonType.
 */
using System.IO;
using UnityEngine;

public class TextPopup : Popup
{

	/// <summary>
	/// Bit flags. TextLineFlag_Title applies to lineFlags entries; the TextPopupFlags values are
	/// powers of two and combine in textPopupFlags.
	/// </summary>
	public static int TextLineFlag_Title = 1;
	public static int TextPopupFlags_NoBackGround = 1;
	public static int TextPopupFlags_NoBorder = 2;
	public static int TextPopupFlags_SelectionSpacing = 4;

	protected string[] lines;
	protected int[] lineFlags;
	protected int numLines;
	public int buttonType;
	protected int textPopupFlags;
	protected int gapAtEnd;
	
	private string text;
	/// <summary>
	/// Delay in seconds before the continue button appears. It is copied to the controller only in
	/// AddToScene, so the setter must be called before that.
	/// </summary>
	private float timeBeforeContinueButtonShows = 2;
	private float timeBeforeTextScrolls = 8;
	
	public TextPopup()
	{
		numLines = 0;
		gapAtEnd = 0;
	}
	
	public string[] Lines { get { return lines; } }
	public int[] LineFlags { get { return lineFlags; } }
	public int NumLines { get { return numLines; } }
	
	public int TextPopupFlags { get { return textPopupFlags; } set { textPopupFlags = value; } }
	public int GapAtEnd { get { return gapAtEnd; } set { gapAtEnd = value; } }

	
	public override GameObject GetPrefab()
    {
        return UIPrefabReference.Instance.TextPopup;
    }
	
	public override bool IsStaticMenu()
    {
        return false;
    }
	
	/// <summary>
	/// Replaces both line arrays with new, empty ones of the given size.
	/// </summary>
	public void SetNumberOfLines(int no)
	{
		lines = new string[no];
		lineFlags = new int[no];
		numLines = no;
	}
	
	public void SetTimeUntilContinueButtonShows(float value)
	{
		timeBeforeContinueButtonShows = value;
	}
	
	
	public void SetTimeUntilTextScrolls(float value)
	{
		timeBeforeTextScrolls = value;	
	}
	
	/// <summary>
	/// Shows the text now if the controller exists; otherwise it is kept for AddToScene to push.
	/// </summary>
	public void AddText(string text)
	{
		this.text = text;
		TextPopupController tpc = controller as TextPopupController;
		if (tpc != null)
		{
			tpc.SetText(text);
		}
	}

	public void AddText(string text, int startLine)
	{
		AddText(text);
	}

    public void AddTextFrom(string fileName, int startLine, int skipLines, bool bWrap)
    {
        // If no reader can be created, the method does nothing and the existing text is kept.
        StreamReader sr = TextAssetStreamReader.Create(fileName);
        if (sr != null)
        {
            // The first skipLines lines are read and discarded; the rest of the file becomes the
            // popup text.
            for (int i = 0; i < skipLines; i++)
            {
                sr.ReadLine();
            }
            text = sr.ReadToEnd();
            AddText(text);
        }
    }

    /// <summary>
    /// The colour is ignored; the controller shows the text in its own colour.
    /// </summary>
    public void AddTextFrom(string fileName, Color colour)
    {
        AddTextFrom(fileName, 0, 0, true);
    }

    public override void AddToScene()
    {
        base.AddToScene();

        TextPopupController tpc = controller as TextPopupController;

        if (tpc != null)
        {
            // Sets the popup at z -5 relative to its parent.
            prefabInstance.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);

            tpc.SetParams(TextPopupType.Bottom, TextPopupButtonLayout.CenterOnly);

            tpc.buttonClicked = new ButtonClickedDelegate(ButtonPressed);

            // In a dev setup both delays are zero, so the button shows and the text scrolls at
            // once.
            if (game.DEV_SETUP)
            {
                tpc.timeBeforeContinueButtonShows = 0f;
                tpc.timeBeforeTextScrolls = 0f;
            }
            else
            {
                tpc.timeBeforeContinueButtonShows = timeBeforeContinueButtonShows;
                tpc.timeBeforeTextScrolls = timeBeforeTextScrolls;
            }

            tpc.SetText(text);
        }
    }

    /// <summary>
    /// The index of the pressed button is not used; messageTo receives this popup's buttonType.
    /// </summary>
    private void ButtonPressed(int index)
	{
        messageTo.ButtonClicked(buttonType, this);
    }

    public void StartAutoScroll(float speed)
    {
    }
}
