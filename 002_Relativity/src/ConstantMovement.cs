using UnityEngine;

/// <summary>
/// Moves its object at a fixed velocity, so an explosion drifts on with the body it came from.
/// </summary>
public class ConstantMovement : MonoBehaviour
{
	public Vector3 velocity;

	void Update()
	{
		transform.position += velocity * Time.deltaTime;
	}
}
