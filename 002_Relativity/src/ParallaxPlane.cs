using System;
using UnityEngine;

/// <summary>
/// Starfield layer that uses the grid mesh and moves only in steps of 2x grid size, so the stars
/// stay fixed in the world between steps.
/// </summary>
public class ParallaxPlane : GridAlignedMesh
{
	public ParallaxPlane()
	{
		m_GridSize = 350.0f;
		planeHeight = -100;
		
		this.hiGlowTextureName = "Parallax/starfield1";
		this.lowGlowTextureName = "Parallax/starfield1";
	}
	
	public void Update(float dt)
	{
		// The grid is 2x m_GridSize so we update its pos once the camera moves further than m_GridSize
		float gridUpdateSize = 2.0f * m_GridSize;
		float x = game.TheCamera.CameraLookAt.x;
		x /= gridUpdateSize;
		// Math.Round uses banker's rounding, so exact halfway values round to the even step.
		x = (float)Math.Round(x, 0);
		x *= gridUpdateSize;
		
		float z = game.TheCamera.CameraLookAt.z;
		z /= gridUpdateSize;
		z = (float)Math.Round(z, 0);
		z *= gridUpdateSize;
		
		m_GameObject.transform.position = new Vector3(x, planeHeight, z);
	}

}
