using UnityEngine;

public class TiltController : MonoBehaviour
{
	public RCCUIController left;
	public RCCUIController right;
	public bool active;

	/// <summary>
	/// Tilting right presses the right button, tilting left the left one.
	/// </summary>
	void Update()
	{
		if(!active)
			return;

		right.input = Mathf.Clamp01(Input.acceleration.x);
		left.input = Mathf.Clamp01(-Input.acceleration.x);
	}
}
