using UnityEngine;

/// <summary>
/// Space-time: the grid drawn under the galaxy, following the camera and warped by the well of
/// every heavy body. RelativityScreen updates it at the start of each frame, before the bodies
/// move, so its Update is also where the bodies feel each other: heights, pulls, check radii and
/// collisions (RelativityObject.CalculateHeightAndAccel2), then wave heights (CalculateHeightAndAccel).
/// </summary>
public class Continuum : GridAlignedMesh
{
	private static Continuum theContinuum;

	public static Continuum The()
	{
		if (theContinuum == null)
		{
			theContinuum = new Continuum();
		}
		return theContinuum;
	}

	private Continuum()
	{
		m_GridSize = GameSettings.Graphical().gridSize;

		lowGlowTextureName = "Continuum/LowGlow";
		hiGlowTextureName = "Continuum/HighGlow";
	}

	// The part of the grid whose heights the bodies compute: the grid less the excluded edge rows.
	public int GetCalcLeftGridSquares()
	{
		return m_LeftGridSquares - m_RowsToExclude;
	}

	public int GetCalcRightGridSquares()
	{
		return m_RightGridSquares - m_RowsToExclude;
	}

	public int GetCalcUpGridSquares()
	{
		return m_UpGridSquares - m_RowsToExclude;
	}

	public int GetCalcDownGridSquares()
	{
		return m_DownGridSquares - m_RowsToExclude;
	}

	public void Update(float gameTime)
	{
		RelativityObject head = game.TheGalaxy.HeavyObjectListHead;

		for (RelativityObject obj = head; obj != null; obj = obj.Next)
		{
			obj.ClearHeightAndAccel();
		}

		for (RelativityObject obj = head; obj != null; obj = obj.Next)
		{
			obj.CalculateHeightAndAccel2(head);
		}

		// The pairwise pass finds touches; the full pass gives each body its height, waves included.
		for (RelativityObject obj = head; obj != null; obj = obj.Next)
		{
			obj.CalculateHeightAndAccel(head);
		}

		// The grid itself, made again after Disable.
		if (m_GameObject == null)
		{
			InitGridMesh();
		}

		GraphicalSettings settings = GameSettings.Graphical();
		m_GridSize = settings.gridSize;
		UpdateLOD(settings.extraUpSquares, settings.extraDownSquares);

		float x, z;
		ComputeGridCentre(out x, out z);

		for (int i = 0; i < NUM_POINTS; i++)
		{
			heights[i] = 0.0f;
		}

		for (RelativityObject obj = head; obj != null; obj = obj.Next)
		{
			obj.ModifyGrid(heights, x, z, m_GridSize);
		}

		for (int i = 0; i < NUM_POINTS; i++)
		{
			vertices[i].y = heights[i];
		}

		m_Mesh0.vertices = vertices;
		m_GameObject.transform.position = new Vector3(x, planeHeight, z);
	}
}
