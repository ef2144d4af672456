/*
 * Each frame, faces the main camera, then tilts 90 degrees about local x.
 */
using UnityEngine;

public class CameraAlignedBillboard : MonoBehaviour 
{
	void Update() 
	{
        transform.LookAt(Camera.main.transform.position, Vector3.up);
        transform.rotation *= Quaternion.AngleAxis(90, Vector3.right);
	}
}
