/*
 * Draws a vertical zoom slider near the left screen edge and keeps it in step with the camera
 * zoom. Each Update reads the camera zoom as a 0 to 1 value, moves toward a pressed or forced
 * target at a capped speed, writes the new zoom back to the camera and places the knob sprite;
 * positions and sizes are in normalised screen units.
 */
using UnityEngine;

public class ZoomSlider
{
    public float width = 0.1f;
    public float height = 1.0f;
    public float border = 0.125f;
    public Vector2 position = Vector2.zero;
    public float maxSpeed = 1.5f;
    public float lastPerc = 0;
    public float forcePos = -1.0f;

    public static bool sliderHit = false;
    UISpriteHelper sliderBackground = new UISpriteHelper();
    UISpriteHelper sliderTop = new UISpriteHelper();
    public void AddControls()
    {
        height = 0.4f;
        width = 0.07f;
        // The top offset depends on the aspect ratio; at 1920 by 1080, 1 - 0.15 * 1.78 - 0.05 -
        // 0.4 gives about 0.28.
        float verticalPos = (1.0f - (0.15f * ((float)Screen.width / (float)Screen.height))) - 0.05f - height;
        position.y = verticalPos;
        position.x = 0.01f;

        sliderBackground.AddSprite("UI_ScrollBar", "main", -10);
        sliderBackground.width = (100.0f * width) + "%sh";
        sliderBackground.height = (100.0f * height) + "%sh";
        sliderBackground.position = position;

        sliderTop.AddSprite("ZoomSlider", "main", -20);
        sliderTop.width = (100.0f * width) + "%sh";
        // The knob is half as tall as the slider is wide.
        sliderTop.height = (50.0f * width) + "%sh";
        sliderTop.position = position;

        SetPositionFromPerc(lastPerc);
    }
    public void RemoveControls()
    {
        sliderBackground.RemoveSprite();
        sliderTop.RemoveSprite();
    }

    public virtual float CheckPressPosition()
    {
        // Returns -1 without a press inside the slider, otherwise the press height as a 0 to 1
        // fraction of the slider.
        float requestPos = -1.0f;
        if (Input.GetMouseButton(0) || Input.touchCount>0)
        {
            Vector2 pos = game.GetMouseOrTouchPositionNormalised();
            pos -= position;
            if (pos.x > 0 && pos.x < width && pos.y > 0 && pos.y < height) {
                requestPos = pos.y / height;
                if (requestPos > 1.0f)
                    requestPos = 1.0f;
                if (requestPos < 0.0f)
                    requestPos = 0.0f;
                requestPos = requestPos / 1.0f;
            }
        }
        return requestPos;
    }
    public virtual void PercChanged(float perc)
    {
    }
    public void SetPositionFromPerc(float perc)
    {
        // The knob's height is 0.5 * width, so subtracting 0.25 * width centres it on the value.
        sliderTop.position = position + new Vector2(0.0f, perc * height - 0.25f * width);
        PercChanged(perc);
        lastPerc = perc;
    }

    public void UpdateMotion(float elapsed)
    {
        float zoomRange = 4.5f;
        // The value is taken from the camera every frame, so a zoom changed elsewhere moves the
        // knob too; the zoom spans MIN_CAMERA_ZOOM to MIN_CAMERA_ZOOM + 4.5.
        lastPerc = (CameraPan.singleton.cameraZoom - CameraPan.MIN_CAMERA_ZOOM) / zoomRange;
        float requestPos = CheckPressPosition();
        if (forcePos >= 0)
        {
            requestPos = forcePos;
        }
        sliderHit = false;
        if (requestPos >= 0.0f && requestPos != lastPerc)
        {
            // Each frame moves at most elapsed * maxSpeed; with elapsed 0.1, maxSpeed 1.5, value
            // 0.2 and target 0.9, the value becomes 0.35 and the zoom MIN_CAMERA_ZOOM + 1.575.
            float maxMove = elapsed * maxSpeed;
            float moveDist = requestPos - lastPerc;
            float newPos = requestPos;
            if (moveDist > maxMove)
            {
                newPos = (lastPerc + maxMove);
            }
            else if (moveDist < -maxMove)
            {
                newPos = (lastPerc - maxMove);
            }
            else
            {
                // A forced target is held until it is reached within one step, then forcePos goes
                // back to -1.
                if (forcePos >= 0)
                {
                    forcePos = -1.0f;
                }
            }
            SetPositionFromPerc(newPos);

            float scrollZoom = (newPos * zoomRange) + CameraPan.MIN_CAMERA_ZOOM;
            CameraPan.singleton.cameraZoom = scrollZoom;
        }
        else if(forcePos>=0)
        {
            forcePos = -1.0f;
            SetPositionFromPerc(lastPerc);
        }
        else
        {
            SetPositionFromPerc(lastPerc);
        }

        // sliderHit tells other code the slider took input this frame; a forced target also sets
        // it.
        if (requestPos >= 0.0f)
        {
            sliderHit = true;
        }
    }

    public virtual void Update(float elapsed)
    {
        UpdateMotion(elapsed);
        if (sliderTop.spriteDraw == null) return;
        sliderBackground.position.x = position.x;
        sliderTop.position.x = position.x;
        sliderBackground.UpdateSprite(elapsed);
        sliderTop.UpdateSprite(elapsed);
    }
}
