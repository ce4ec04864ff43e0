/*
 * Runs a race scene from setup to result. StartNewGame, or StartSoloGame when the "solo"
 * preference is 1, applies audio, graphics and control preferences, rebuilds the cars from the
 * saved selection plus AI opponents, spawns them, hands the waypoint positions to TrackController
 * and starts the CheckDirection coroutine. The cars, drivers, driversRB and waypoints lists are
 * state shared between methods: FindAllDrivers and FindWay fill them, and each CheckDirection pass
 * reads them to set places and the wrong-way flag that Update shows. Lap and finish events arrive
 * through EventManager listeners that each start method registers again, leading to LapEnd, Finish
 * and the rewards. EndGame ends the coroutine loop and loads the Garage scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GMATools.Common;
using UnityEngine.UI;

public class GameController : MonoBehaviour 
{

	/// <summary>
	/// Shared instance returned by Instance(); Awake sets it and removes any later duplicate
	/// component.
	/// </summary>
	private static GameController instance;
	public RCCCarControllerV2 playerCar;
	public Spawner spawner;
	public Text lblWrongDirection;
	public Text lblProgress;
    public Text lblLaps;
	public RCCCarCamera carCamera;
	/// <summary>
	/// Skill level that ApplyPreferences overwrites from the league preferences and player level,
	/// giving 1, 2, 3, 6 or 9; StartNewGame tunes AI cars with a copy clamped to 0–9.
	/// </summary>
	public int difficulty;
	public TrackGenerator trackGenerator;
    public AudioClip music;
    public SteeringWheelController steerController;
    public TiltController tiltController;

	/// <summary>
	/// Every car in the race, in spawn order; StartNewGame appends the AI cars first and the player
	/// car last.
	/// </summary>
	private List<RCCCarControllerV2> cars = new List<RCCCarControllerV2>();
	/// <summary>
	/// FindWay replaces this with the scene container's own waypoint list object, and
	/// CheckDirection indexes it modulo its count.
	/// </summary>
	private List<Transform> waypoints = new List<Transform>();
	private List<GMADriver> drivers = new List<GMADriver>();
	/// <summary>
	/// FindAllDrivers adds one body here for each driver it adds, and CheckDirection reads
	/// driversRB[d] as the body of drivers[d].
	/// </summary>
	private List<Rigidbody> driversRB = new List<Rigidbody>();
	/// <summary>
	/// Written by CheckDirection only for the non-NPC driver and shown by Update through
	/// lblWrongDirection.
	/// </summary>
	private bool wrongDirection;
	public int laps = 3;
	/// <summary>
	/// Laps the player still has to finish; ApplyPreferences resets it to laps, and LapEnd counts
	/// it down and raises OnFinish at zero.
	/// </summary>
	private int lapsLeft = 3;
	/// <summary>
	/// Set by EndGame; it ends the while loop in CheckDirection.
	/// </summary>
	private bool gameEnd;

    /// <summary>
    /// When no instance exists, a new GameObject gets a GameController; its Awake runs inside
    /// AddComponent, finds instance still null and keeps the component.
    /// </summary>
    public static GameController Instance()
	{
		if(instance == null)
		{
			GameObject go = new GameObject("GameController");
			instance = go.AddComponent<GameController>();
		}
		return instance;
	}

	void Awake()
	{
		if(instance != null)
		{
			// Only the duplicate component is removed; the GameObject it sits on stays in the
			// scene.
			DestroyImmediate(this);
		}
		else
		{
			instance = this;
		}
	}

	void Start()
	{
		// Saved volume, or 0.5 when it was never set.
		float vol = PlayerPrefs.GetFloat("volume", 0.5f);
		AudioManager.Instance().SetVolume(vol);
	}

	/// <summary>
	/// Starts the music, resets the lap count, and derives difficulty and graphics settings from
	/// PlayerPrefs; both start methods call it before building the race.
	/// </summary>
	public void ApplyPreferences()
	{
        AudioManager.Instance().Play(music);
        lapsLeft = laps;
        if (lblLaps != null)
            lblLaps.text = Localizer.GetString("lblLap") + " 1/" + laps;

        // Elite league gives 9 and pro league 6. Otherwise the base is 3, lowered to 2 below
        // player level 6 and to 1 below level 3, with the second check overriding the first; a
        // level 2 player gets 1.
        int league = PlayerPrefs.GetInt("eliteLeague", 0);
        if (league == 1)
        {
            difficulty = 9;
        }
        else
        {
            league = PlayerPrefs.GetInt("proLeague", 0);
            if (league == 1)
            {
                difficulty = 6;
            }
            else {
                difficulty = 3;
                if (Player.Instance().level < 6)
                    difficulty = 2;

                if (Player.Instance().level < 3)
                    difficulty = 1;
            }
        }

		// Any positive shadow setting gives hard shadows to every light found; zero or below turns
		// shadows off.
		float shadow = PlayerPrefs.GetFloat("shadow", 0);
		if(shadow > 0)
		{
			Light[] lights = FindObjectsOfType<Light>();
			for(int i = 0; i < lights.Length; i++)
			{
				lights[i].shadows = LightShadows.Hard;
			}
		}
		else
		{
			Light[] lights = FindObjectsOfType<Light>();
			for(int i = 0; i < lights.Length; i++)
			{
				lights[i].shadows = LightShadows.None;
			}
		}
		float foliage = PlayerPrefs.GetFloat("foliage", 0);
		if(foliage > 0)
		{
			Terrain[] terrains = FindObjectsOfType<Terrain>();
			for(int i = 0; i < terrains.Length; i++)
			{
				terrains[i].drawTreesAndFoliage = true;
				// Density grows with the square of foliage and the distances grow linearly:
				// foliage 0.5 gives density 0.1 + 0.5 * 0.9 * 0.5 = 0.325, detail distance 150 and
				// tree distance 550, while foliage 1 gives 1, 250 and 1000.
				terrains[i].detailObjectDensity = 0.1f + foliage * 0.9f * foliage;
				terrains[i].detailObjectDistance = 50f + 200 * foliage;
				terrains[i].treeDistance = 100f + 900 * foliage;
			}
		}
		else
		{
			Terrain[] terrains = FindObjectsOfType<Terrain>();
			for(int i = 0; i < terrains.Length; i++)
			{
				terrains[i].drawTreesAndFoliage = false;
			}
		}
		
	}

    /// <summary>
    /// Switches steering input between on-screen buttons, tilt and steering wheel according to the
    /// controlType preference; it returns without changes when the scene has no RCCMobileButtons.
    /// </summary>
    public void ApplyControlsSettings()
    {
        RCCMobileButtons mobileButtons = FindObjectOfType<RCCMobileButtons>();
        if (mobileButtons == null)
            return;

        RCCUIController leftControl = mobileButtons.leftButton.GetComponent<RCCUIController>();
        RCCUIController rightControl = mobileButtons.rightButton.GetComponent<RCCUIController>();

        // Both alternative controllers are looked up when unassigned and then disabled, so only
        // the one chosen below is enabled again.
        if (tiltController == null)
        {
            tiltController = FindObjectOfType<TiltController>();
        }
        
        if (tiltController != null)
            tiltController.gameObject.SetActive(false);

        if (steerController == null)
        {
            steerController = FindObjectOfType<SteeringWheelController>();
        }

        if (steerController != null)
            steerController.gameObject.SetActive(false);

        int controlType = PlayerPrefs.GetInt("controlType", (int)ControlType.Buttons);
        Debug.Log("CONTROL TYPE " + controlType);

        // Tilt and wheel modes hide the left and right buttons, mark them externalControl and pass
        // them to the chosen controller; when that controller is missing, neither branch runs and
        // the buttons keep their previous state.
        if (controlType == (int)ControlType.Accelerometer && tiltController != null)
        {
            leftControl.gameObject.SetActive(false);
            rightControl.gameObject.SetActive(false);
            leftControl.externalControl = true;
            rightControl.externalControl = true;

            tiltController.left = leftControl;
            tiltController.right = rightControl;
            tiltController.active = true;
            tiltController.gameObject.SetActive(true);
        }

        if (controlType == (int)ControlType.SteeringWheel && steerController != null)
        {
            leftControl.gameObject.SetActive(false);
            rightControl.gameObject.SetActive(false);
            leftControl.externalControl = true;
            rightControl.externalControl = true;

            steerController.left = leftControl;
            steerController.right = rightControl;
            steerController.gameObject.SetActive(true);
        }

        // Buttons mode shows the buttons again and clears externalControl, which undoes an earlier
        // tilt or wheel setup.
        if (controlType == (int)ControlType.Buttons)
        {
            leftControl.gameObject.SetActive(true);
            rightControl.gameObject.SetActive(true);
            leftControl.externalControl = false;
            rightControl.externalControl = false;
        }

    }

	/// <summary>
	/// Builds a full race with AI opponents; when the solo preference is 1 it runs StartSoloGame
	/// instead.
	/// </summary>
	public void StartNewGame()
	{
        if (PlayerPrefs.GetInt("solo", 0) == 1)
        {
            StartSoloGame();
            return;
        }

		ApplyPreferences();
        ApplyControlsSettings();
		Debug.Log("Start new race");
		if(trackGenerator != null)
		{
			trackGenerator.Generate();
		}

		// Destroys every car controller already in the scene before the new cars are created.
		RCCCarControllerV2[] playerCars = FindObjectsOfType<RCCCarControllerV2>();
		for(int i = 0; i < playerCars.Length; i++)
		{
			DestroyImmediate(playerCars[i].gameObject);
		}

		// An empty model name creates no player car here; a selectedCarID of -1 skips restoring a
		// saved car file.
		string carModel = PlayerPrefs.GetString("selectedCarModel", string.Empty);
        int carID = PlayerPrefs.GetInt("selectedCarID", -1);

		List<string> models = new List<string>();
		if(carModel != string.Empty)
		{
			GMACar car = CarManager.Instance().GetCar(carModel);
			if(car != null)
			{
				GMACar myCar = Instantiate(car);
				playerCar = myCar.GetComponent<RCCCarControllerV2>();
				playerCar.dashBoard = true;
                GMADriver driver = myCar.GetComponent<GMADriver>();
                driver.npc = false;
                // Gear change time grows as reaction falls: reaction 100 gives 0.05, and reaction
                // 0 gives 0.05 * (1 + 10) = 0.55.
                driver.changingGearSpeed = 0.05f * (1f+(100-Player.Instance().reaction)/10f);
                driver.handling = 0.0025f * Player.Instance().handling;
				carCamera.playerCar = myCar.transform;

                if (carID != -1)
                {
                    myCar.Restore("carWithID" + carID + ".car");
                }

				myCar.Apply();
                models.Add(myCar.model);
			}


            // Android and iPhone builds switch the player car to the mobile controller.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                playerCar.mobileController = true;
            }
            else
            {
                playerCar.mobileController = false;
            }
		}
		
		// The clamped copy drives the tuning below, while GetRandomCar receives the unclamped
		// field.
		int diff = difficulty;
		if(diff < 0)
			diff = 0;
		if(diff > 9)
			diff = 9;
		
		// Fills every spawn point but one with AI cars and leaves the last for the player car
		// added after the loop; 6 spawn points and an empty cars list give 5 opponents.
		for(int i = cars.Count; i < spawner.spawnPoints.Count-1; i++)
		{
			GMACar car = CarManager.Instance().GetRandomCar(difficulty);
			if(car != null)
			{
                GMACar aiCar = Instantiate(car);
				aiCar.gameObject.AddComponent<RCCAICarController>();
                RCCCarControllerV2 carController = aiCar.GetComponent<RCCCarControllerV2>();
				cars.Add(carController);
				carController.dashBoard = false;
				GMADriver driver = aiCar.GetComponent<GMADriver>();
                driver.npc = true;
                // Higher diff makes opponents sharper: diff 0 gives stupidity 3, gear time 1 and
                // handling 0, while diff 9 gives stupidity 0.3, gear time 0.1 and handling 0.09.
                driver.stupidity = 3f / (diff+1);
                driver.changingGearSpeed = 1f / (diff+1);
                driver.handling = 0.01f * diff;

                // At diff 9 the car gains 0.09 steerHelper, 450 engine torque and 0.45 tireFactor.
                aiCar.steerHelper = 0.01f * diff;
                aiCar.baseEngineTorque += diff * 50;
                aiCar.tireFactor += diff * 0.05f;
                aiCar.SetLevel(diff);

                // A model already present in the race gets a random colour, so identical cars can
                // be told apart.
                if (models.Contains(aiCar.model))
                {
                    aiCar.color.r = Random.Range(0f, 1f);
                    aiCar.color.g = Random.Range(0f, 1f);
                    aiCar.color.b = Random.Range(0f, 1f);
                }

				aiCar.Apply();

                models.Add(aiCar.model);
			}
		}
		// The player car is added last, so it is spawned after all opponents.
		cars.Add(playerCar);
		Debug.Log ("Spawn " + cars.Count + " " + spawner.spawnPoints.Count);
		for(int i = 0; i < cars.Count; i++)
		{
			spawner.Spawn(cars[i]);
		}

		waypoints.Clear();
		FindWay();
		
		// Copies the waypoint positions into an array for TrackController; checkpoints and the
		// minimap are created only after Set.
		Vector3[] pts = new Vector3[waypoints.Count];
		for(int i = 0; i < waypoints.Count; i++)
		{
			pts[i] = waypoints[i].position;
		}
		TrackController.Instance().Set(pts, 1000);
		TrackController.Instance().CreateCheckPoints(50, 50);
		TrackController.Instance().CreateMinimap(50);
		
		// Must run after spawning and before CheckDirection starts, because the coroutine reads
		// drivers and driversRB.
		FindAllDrivers();
		
		StartCoroutine(CheckDirection());

		// Detaching first means that a repeated start leaves a single registration of each
		// handler.
		EventManager.Instance().DetachListeners("OnFinishCrossed");
		EventManager.Instance().DetachListeners("OnFinish");
		EventManager.Instance().DetachListeners("Resume");
		EventManager.Instance().DetachListeners("Restart");
		EventManager.Instance().DetachListeners("GoHome");
		EventManager.Instance().AddListener(FinishCrossed, "OnFinishCrossed");
		EventManager.Instance().AddListener(Finish, "OnFinish");
		EventManager.Instance().AddListener(OnResume, "Resume");
		EventManager.Instance().AddListener(OnRestart, "Restart");
		EventManager.Instance().AddListener(OnGoHome, "GoHome");

		if(lblWrongDirection != null)
		{
			lblWrongDirection.text = Localizer.GetString("lblWrongDirection");
			lblWrongDirection.color = Color.red;
		}

		// Clears any pause left by Pause: full listener volume, unpaused audio and normal time
		// scale.
		AudioListener.volume = 1;
		AudioListener.pause = false;
		Time.timeScale = 1;
	}

	/// <summary>
	/// Single-car version of StartNewGame with no opponents, where the control type also sets the
	/// player car's own accelerometer and steering-wheel flags.
	/// </summary>
	public void StartSoloGame()
	{
		ApplyPreferences();
        ApplyControlsSettings();
		Debug.Log("Start solo race");
		if(trackGenerator != null)
		{
			trackGenerator.Generate();
		}
		
		RCCCarControllerV2[] playerCars = FindObjectsOfType<RCCCarControllerV2>();
		for(int i = 0; i < playerCars.Length; i++)
		{
			DestroyImmediate(playerCars[i].gameObject);
		}
		
		string carModel = PlayerPrefs.GetString("selectedCarModel", string.Empty);
        int carID = PlayerPrefs.GetInt("selectedCarID", -1);
		
		if(carModel != string.Empty)
		{
			GMACar car = CarManager.Instance().GetCar(carModel);
			if(car != null)
			{
				GMACar myCar = Instantiate(car);
				playerCar = myCar.GetComponent<RCCCarControllerV2>();
				playerCar.dashBoard = true;
                GMADriver driver = myCar.GetComponent<GMADriver>();
                driver.npc = false;
                driver.changingGearSpeed = 0.05f * (1f+(100-Player.Instance().reaction)/10f);
                driver.handling = 0.0025f * Player.Instance().handling;
				carCamera.playerCar = myCar.transform;

                if (carID != -1)
                {
                    myCar.Restore("carWithID" + carID + ".car");
                }

                int controlType = PlayerPrefs.GetInt("controlType", (int)ControlType.Buttons);
                Debug.Log("CONTROL TYPE " + controlType);

                // Only accelerometer mode turns on accelerometer steering on the car, and
                // steeringWheelControl is cleared in every mode.
                if (controlType == (int)ControlType.Accelerometer)
                {
                    playerCar.useAccelerometerForSteer = true;
                }
                else
                {
                    playerCar.useAccelerometerForSteer = false;
                }
                playerCar.steeringWheelControl = false;

                if (controlType == (int)ControlType.Buttons)
                {
                    playerCar.useAccelerometerForSteer = false;
                    playerCar.steeringWheelControl = false;
                }
			}
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                playerCar.mobileController = true;
            }
            else
            {
                playerCar.mobileController = false;
            }
		}
		
		// Only the player car is added, so Spawn runs for it and for any cars already in the list.
		cars.Add(playerCar);


		for(int i = 0; i < cars.Count; i++)
		{
			spawner.Spawn(cars[i]);
		}
		
		waypoints.Clear();
		FindWay();
		
		Vector3[] pts = new Vector3[waypoints.Count];
		for(int i = 0; i < waypoints.Count; i++)
		{
			pts[i] = waypoints[i].position;
		}
		TrackController.Instance().Set(pts, 1000);
		TrackController.Instance().CreateCheckPoints(50, 50);
		TrackController.Instance().CreateMinimap(50);
		
		FindAllDrivers();
		
		StartCoroutine(CheckDirection());
		
		EventManager.Instance().DetachListeners("OnFinishCrossed");
		EventManager.Instance().DetachListeners("OnFinish");
		EventManager.Instance().DetachListeners("Resume");
		EventManager.Instance().DetachListeners("Restart");
		EventManager.Instance().DetachListeners("GoHome");
		EventManager.Instance().AddListener(FinishCrossed, "OnFinishCrossed");
		EventManager.Instance().AddListener(Finish, "OnFinish");
		EventManager.Instance().AddListener(OnResume, "Resume");
		EventManager.Instance().AddListener(OnRestart, "Restart");
		EventManager.Instance().AddListener(OnGoHome, "GoHome");
		
		if(lblWrongDirection != null)
		{
			lblWrongDirection.text = Localizer.GetString("lblWrongDirection");
			lblWrongDirection.color = Color.red;
		}
		
		AudioListener.volume = 1;
		AudioListener.pause = false;
		Time.timeScale = 1;
	}

	/// <summary>
	/// Copies the wrongDirection flag set by CheckDirection to the label's visibility each frame.
	/// </summary>
	void Update()
	{
		if(lblWrongDirection != null)
		{
			if(wrongDirection)
				lblWrongDirection.gameObject.SetActive(true);
			else
				lblWrongDirection.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Takes a GMADriver from each car and skips cars without one, so drivers can be shorter than
	/// cars.
	/// </summary>
	public void FindAllDrivers()
	{
		drivers.Clear();
		
		for(int i = 0; i < cars.Count; i++)
		{
			GMADriver driver = cars[i].GetComponentInChildren<GMADriver>();
			if(driver == null)
				continue;
			drivers.Add(driver);
			driversRB.Add(cars[i].GetComponent<Rigidbody>());
		}
		
		Debug.Log("Found " + drivers.Count + " drivers");
	}

	public void FindWay()
	{
		// Uses the first RCCAIWaypointsContainer found; the scene needs one, or cont.waypoints
		// fails on null.
		RCCAIWaypointsContainer cont = FindObjectOfType<RCCAIWaypointsContainer>();
		waypoints = cont.waypoints;
	}

	/// <summary>
	/// Driver index k paired with that driver's progress v, for ranking.
	/// </summary>
	private struct Pair
	{
		public int k;
		public float v;
		public Pair(int _k, float _v)
		{
			k = _k;
			v = _v;
		}
	}
	
	/// <summary>
	/// Sorts by descending v so the driver with the most progress comes first; equal progress
	/// compares as 0.
	/// </summary>
	private class PairComparer : IComparer<Pair>
	{
		public int Compare(Pair p1, Pair p2)
		{
			if(p1.v < p2.v)
				return 1;
			if(p1.v > p2.v)
				return -1;
			
			return 0;
		}
	}

	/// <summary>
	/// Runs until gameEnd. It tracks each driver's nearest waypoint, flags
	/// wrong-way driving for the player and ranks places about every 0.1 s.
	/// </summary>
	public IEnumerator CheckDirection()
	{
		// The direction test needs a previous, a current and a next waypoint, so fewer than three
		// ends the coroutine.
		if(waypoints.Count < 3)
			yield break;

		List<Pair> driversProgres = new List<Pair>();
		PairComparer comparer = new PairComparer();

		// Index of the first non-NPC driver, or -1 when every driver is an NPC; places are ranked
		// only when such a driver exists.
		int plIndex = -1;
		for(plIndex = 0; plIndex < drivers.Count; plIndex++)
		{
            if (!drivers[plIndex].npc)
				break;
		}
		if(plIndex >= drivers.Count)
			plIndex = -1;

		for(int i = 0; i < drivers.Count; i++)
		{
			drivers[i].currentWayPoint = 0;
		}
		
		yield return null;
		
		while(!gameEnd)
		{	
			
			yield return null;
            driversProgres.Clear();
			for(int d = 0; d < drivers.Count; d++)
			{
				Vector3 drPos = drivers[d].transform.position;
				Rigidbody drRB = driversRB[d];

				// Checks the current waypoint and the next two, wrapping past the end, and moves
				// currentWayPoint to the nearest. With 10 waypoints and current 9 it checks 9, 0
				// and 1, so the index only moves forward along the loop.
				int startIndex = drivers[d].currentWayPoint;
				float closestDist = (drPos - waypoints[startIndex].position).sqrMagnitude;
				int index1 = startIndex;
				for(int i = startIndex+1; i < startIndex+3; i++)
				{
					int ind = i%waypoints.Count;
					float dist = (drPos - waypoints[ind].position).sqrMagnitude;
					if(dist < closestDist)
					{
						index1 = ind;
						closestDist = dist;
						drivers[d].currentWayPoint = ind;
					}
				}

				// Neighbours of the nearest waypoint, wrapping at both ends; with index1 0 and 10
				// waypoints, index0 is 9 and index2 is 1.
				int index2 = (index1+1)%waypoints.Count;
				int index0 = (index1-1+waypoints.Count)%waypoints.Count;

				Vector3 dir1 = waypoints[index2].position - waypoints[index1].position;
				Vector3 dir2 = waypoints[index1].position - waypoints[index0].position;

                driversProgres.Add(new Pair(d, drivers[d].progress));
                if (!drivers[d].npc)
				{
					// Below sqrMagnitude 0.1 the short raw vector is kept, so a car moving slower
					// than 0.2 can never pass the -0.2 test.
					Vector3 vel = drRB.velocity;
                    if (vel.sqrMagnitude > 0.1f)
						vel.Normalize();
					// Wrong way requires motion against both the incoming and the outgoing
					// segment, so at a corner, heading against just one of them is not enough.
					if(Vector3.Dot(vel, dir1.normalized) < -0.2f && Vector3.Dot(vel, dir2.normalized) < -0.2f)
					{
                        wrongDirection = true;
                    } else
                    {
                        wrongDirection = false;
                    }
				}
				// Yields after each driver, which spreads one pass over several frames.
				yield return null;
			}

			if(plIndex >= 0)
			{
				// Places are 1-based in order of descending progress, so place 1 goes to the
				// driver with the most progress.
				driversProgres.Sort(comparer);
				for(int i = 0; i < driversProgres.Count; i++)
				{
					drivers[driversProgres[i].k].place = i+1;
					if(driversProgres[i].k == plIndex)
					{
						drivers[plIndex].place = i + 1;
					}
				}
				if(lblProgress != null)
				{
					// Label text comes from a localized key for each place, such as lblPlace1.
					lblProgress.text = Localizer.GetString("lblPlace" + drivers[plIndex].place);
				}
			}

			yield return new WaitForSeconds(0.1f);
		}
		
		yield return null;
	}

	/// <summary>
	/// Counts a player lap and raises OnFinish when lapsLeft reaches zero; otherwise it shows the
	/// next lap, so laps 3 with lapsLeft dropping to 2 shows " 2/3".
	/// </summary>
	public void LapEnd(GMADriver driver)
	{
        driver.lap++;

        lapsLeft--;
        if(lapsLeft <= 0)
        {
            EventManager.Instance().TriggerEvent("OnFinish");
        }

        if (lblLaps != null && lapsLeft > 0)
        {
            lblLaps.text = Localizer.GetString("lblLap") + " " + (laps-lapsLeft+1).ToString() + "/" + laps;
        }
	}

    /// <summary>
    /// OnFinishCrossed handler whose data must be a GMADriver; a crossing counts only when its
    /// checkpoint value is above 500, with player laps going through LapEnd and NPC laps only
    /// incremented.
    /// </summary>
    public void FinishCrossed(object data)
    {
        GMADriver driver = (GMADriver)data;
        Debug.Log("Finish crossed " + driver.name + " " + driver.npc);
        if (driver.checkpoint > 500)
        {
            if (!driver.npc)
            {
                LapEnd(driver);
            }
            else {
                driver.lap++;
            }
        }
    }

	/// <summary>
	/// Freezes time and audio and opens the pause menu; Resume restores time and audio.
	/// </summary>
	public void Pause()
	{
		Time.timeScale = 0;
        MenuManager.Instance().ShowMenu("PauseMenu", false, null, true, true);
		AudioListener.pause = true;
	}

	public void Resume()
	{
		Time.timeScale = 1;
		AudioListener.pause = false;
	}

	public void OnResume(object data)
	{
		Resume();
	}

	/// <summary>
	/// Counts restarts in PlayerPrefs and, on every fifth, sets Restart as the ads controller's
	/// video-finished callback; Resume runs before the reload so the reloaded scene does not start
	/// with time frozen.
	/// </summary>
	public void Restart()
	{

        int restarts = PlayerPrefs.GetInt("restarts", 0);
        restarts++;
        PlayerPrefs.SetInt("restarts", restarts);

		if(restarts % 5 == 0)
		{
			AdsController.Instance().onVideoFinished = Restart;
		}

		Resume();
		Application.LoadLevel(Application.loadedLevelName);
	}

	public void OnRestart(object data)
	{
		Restart();
	}

	/// <summary>
	/// Unpauses before EndGame loads the Garage scene.
	/// </summary>
	public void OnGoHome(object data)
	{
		Resume();
		EndGame();
	}

	/// <summary>
	/// Money goes only to places 1 to 3: second place at diff 6 earns 2 * 500 * 6 = 6000.
	/// </summary>
	public int GetRewardMoney(int place, int diff)
	{
		if(place < 4)
		{
			return (4 - place) * 500 * diff;
		}

		return 0;
	}

	/// <summary>
	/// Integer XP that shrinks with place and turns negative after seventh; first place at diff 3
	/// gives (6 * 200 * 3) / 3 = 1200.
	/// </summary>
	public int GetRewardXP(int place, int diff)
	{
		return ((7 - place) * 200 * diff)/3;
	}

	/// <summary>
	/// Starts from 4 - place. A negative value becomes 0 when diff is below 4 or place is below 6,
	/// and is otherwise floored at -1. At diff 6, place 7 gives -3 capped to -1, and place 5 gives
	/// 0.
	/// </summary>
	public int GetRewardRep(int place, int diff)
	{
		int reward = 4 - place;
		if(reward < 0 && diff < 4)
			reward = 0;
		if(reward < -1)
			reward = -1;

		if(reward < 0 && place < 6)
		{
			reward = 0;
		}

		return reward;
	}

	public void Finish(object data)
	{
		// Unity's destroyed-object comparison makes these checks return early when the handler
		// reaches a destroyed controller.
		if(this == null)
			return;
		if(gameObject == null)
			return;

		Debug.Log("Finish");
		carCamera.playerCar = null;
		Debug.Log("player " + playerCar);
		if(playerCar != null)
		{
			// An AI controller takes over the player car once the race is finished.
			playerCar.gameObject.AddComponent<RCCAICarController>();
		}

        if (PlayerPrefs.GetInt("solo", 0) == 1)
        {
            Invoke("EndGame", 3);
            return;
        }

		GMADriver driver = playerCar.GetComponent<GMADriver>();

		PlayerPrefs.SetInt("prevPlayerXP", Player.Instance().GetXP());
		PlayerPrefs.SetInt("prevPlayerLevel", Player.Instance().level);

		// The reward multiplier depends only on the league (9 elite, 6 pro, 3 otherwise), not on
		// player level; the reputation call passes the difficulty field instead.
		int diff = 1;
		{
			int league = PlayerPrefs.GetInt("eliteLeague", 0);
			if(league == 1)
			{
				diff = 9;
			}
			else
			{
				league = PlayerPrefs.GetInt("proLeague", 0);
				if(league == 1)
				{
					diff = 6;
				}else
				{
					diff = 3;
				}
			}
		}

		Player.Instance().AddMoney(GetRewardMoney(driver.place, diff));
		Player.Instance().AddXP(GetRewardXP(driver.place, diff));
		Player.Instance().reputation += GetRewardRep(driver.place, difficulty);
		// Reputation is clamped at zero after the reward is added.
		if(Player.Instance().reputation < 0)
			Player.Instance().reputation = 0;

		Player.Instance().Save();
		if(playerCar != null)
		{
			GMACar car = playerCar.GetComponent<GMACar>();
			// Saved under the same carWithID file name that the start methods restore from.
			car.Store("carWithID" + car.carID + ".car");
		}

		Invoke("EndGame", 3);
	}

	/// <summary>
	/// Ends the CheckDirection loop and loads the Garage scene.
	/// </summary>
	public void EndGame()
	{
		gameEnd = true;
		Application.LoadLevel("Garage");
	}

	public void AntiAliasingOn()
	{
		// 4 samples per pixel; AntiAliasingOff sets 0.
		QualitySettings.antiAliasing = 4;
	}

	public void AntiAliasingOff()
	{
		QualitySettings.antiAliasing = 0;
	}
}
