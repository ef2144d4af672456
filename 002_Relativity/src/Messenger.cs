/*
 * Base whose empty virtual callbacks subclasses override to receive button clicks, planet
 * selections and yes/no results; the constants name the int codes those calls pass.
 */
using UnityEngine;

// interface to allow attatched objects (wheel) to communicate with the office scene

public class Messenger
{
    public const int ButtonType_A = 0;
    public const int ButtonType_LeftStick = 1;
    public const int ButtonType_RightStick = 2;
    public const int ButtonType_B = 3;
    public const int ButtonType_Start = 4;
    public const int ButtonType_ImageTimer = 5;
    public const int ButtonType_Y = 5;
    public const int ButtonType_Image = 6;

    /// <summary>
    /// Flag values are separate bits, so they can be OR-ed together into selFlags.
    /// </summary>
    public const int Flag_MoveCamera = 1;
    public const int Flag_Close = 2;
    public const int Flag_FromPlanetSelect = 4;
    public const int Flag_DontOpenWheel = 128;

	virtual public void ButtonClicked( int button, Messenger clicker ) {}
    virtual public void PlanetSelected( Planet planet, int selFlags  ) {}
	virtual public void SureResult( bool bResult, int passParam ) {}
}
