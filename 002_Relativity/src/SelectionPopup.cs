/*
 * Keeps a menu's selected index and moves it with the left thumbstick, wrapping at both ends.
 * PassThumbStick steps currentSelected by one, waits a short delay before the next step, then
 * passes the same input to any chained nextPopup, whose answer becomes the return value.
 * NumSelections must be set before input arrives, because the wrap uses it as the item count.
 */
using UnityEngine;

public class SelectionPopup : TextPopup
{
    protected string title;
    protected int currentSelected;
    protected float moveTimer;
    protected int numSelections;

    public SelectionPopup()
    {
        currentSelected = 0;
        moveTimer = 0.0f;
        numSelections = 0;
    }

    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    public int CurrentSelected
    {
        get { return currentSelected; }
        set { currentSelected = value; }
    }

    public int NumSelections
    {
        get { return numSelections; }
        set { numSelections = value; }
    }

    public override bool IsStaticMenu()
    {
        return true;
    }

    public override bool PassThumbStick(float X, float Y, bool bRight, float gameTime)
    {
        if (bRight == false)
        {
            // While the repeat delay is running the stick is ignored. The frame that brings
            // moveTimer to zero or below still reads nothing.
            if (moveTimer > 0.0f)
            {
                moveTimer -= gameTime;
            }
            else
            {
                float Yabs = Mathf.Abs(Y);
                // Only a deflection past half counts. With the 0.2 delay, holding the stick steps
                // roughly five items a second.
                if (Yabs > 0.5f)
                {
                    // move up
                    if (Y > 0.0f)
                    {
                        currentSelected--;
                        moveTimer = 0.2f;

                        // With four items, going up from 0 gives -1, which wraps to 3.
                        if (currentSelected < 0)
                        {
                            currentSelected = numSelections - 1;
                        }
                    }
                    // move dowm
                    else
                    {
                        currentSelected++;
                        moveTimer = 0.2f;

                        if (currentSelected >= numSelections)
                        {
                            currentSelected = 0;
                        }
                    }
                }
            }
        }

        // Returns false only when the chained popup returns false, otherwise true.
        if (nextPopup != null)
        {
            if (nextPopup.PassThumbStick(X, Y, bRight, gameTime) == false)
            {
                return false;
            }
        }

        return true;
    }
}
