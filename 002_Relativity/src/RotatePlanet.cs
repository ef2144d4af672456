using UnityEngine;

/// <summary>
/// Turns a planet model about its upright axis, at a planet's top speed (Planet.MAX_ROTATE_SPEED).
/// </summary>
public class RotatePlanet : MonoBehaviour
{
	void Update()
	{
		float degrees = Planet.MAX_ROTATE_SPEED * Mathf.Rad2Deg * Time.deltaTime;
		transform.localRotation = Quaternion.AngleAxis(degrees, Vector3.up) * transform.localRotation;
	}
}
