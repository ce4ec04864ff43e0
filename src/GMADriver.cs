/*
 * Holds a racer's tuning and race state. At Start it passes the gear delay, an extra steer help
 * added on top of the controller's own, and stupidity when an AI controller is present. These must
 * be set before the first frame.
 */
using UnityEngine;

public class GMADriver : MonoBehaviour
{
	public bool npc;
	public float changingGearSpeed;
	public float handling;
	public float stupidity;
	public int currentWayPoint;
	public int lap;
	public int place;
	/// <summary>
	/// Track point index of the last checkpoint passed.
	/// </summary>
	public int checkpoint;
	public float progress;

	void Start()
	{
		RCCCarControllerV2 controller = GetComponent<RCCCarControllerV2>();
		controller.gearShiftingDelay = changingGearSpeed;
		controller.steerHelper += handling;
		RCCAICarController ai = GetComponent<RCCAICarController>();
		if(ai != null)
		{
			ai.stupidity = stupidity;
		}
	}
}
