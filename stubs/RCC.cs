// Stand-in for the bought car-physics add-on (the RCC* classes): only the fields that the game's
// scripts set and read. It drives nothing: whoever plays the physics (the example) moves the cars.
using System.Collections.Generic;
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
	public bool dashBoard;
	public bool mobileController;
	public bool useAccelerometerForSteer;
	public bool steeringWheelControl;
	public float engineTorque;
	public float steerHelper;
	public float tireFactor;
	public float gearShiftingDelay;
}

public class RCCCarCamera : MonoBehaviour
{
	public Transform playerCar;
}

public class RCCMobileButtons : MonoBehaviour
{
	public GameObject leftButton;
	public GameObject rightButton;
}

public class RCCUIController : MonoBehaviour
{
	public bool externalControl;
	public float input;
}

public class RCCAICarController : MonoBehaviour
{
	public float stupidity;
}

public class RCCAIWaypointsContainer : MonoBehaviour
{
	public List<Transform> waypoints = new List<Transform>();
}
