/*
 * Splits the Horizontal axis into right and left presses, each clamped 0 to 1.
 */
using UnityEngine;

public class SteeringWheelController : MonoBehaviour
{
	public RCCUIController left;
	public RCCUIController right;

	void Update()
	{
		float wheel = Input.GetAxis("Horizontal");
		right.input = Mathf.Clamp01(wheel);
		left.input = Mathf.Clamp01(-wheel);
	}
}
