// The start: does the engine's part that Unity would do. It loads the garage and race scenes as
// the editor would have built them, plays their frames and the cars' physics, and prints what the
// game's own classes show. Run: dotnet run --project example -- [key=value ...]
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GMATools.Common;

/// <summary>
/// Each builder starts with LoadLevel, which destroys every active GameObject, so only the inactive
/// car prefabs carry over from the scene before.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Garage is added last, after the menus, the car manager and GarageScene already exist.
	/// </summary>
	public static Garage Garage()
	{
		Application.LoadLevel("Garage");
		new GameObject("Light").AddComponent<Light>();
		Menus("PlayerMenu", "StoreMenu", "GarageMenu");
		Cars();
		new GameObject("GarageScene").AddComponent<GarageScene>();
		return new GameObject("Garage").AddComponent<Garage>();
	}

	public static GameController Race()
	{
		Application.LoadLevel("Race");
		new GameObject("Light").AddComponent<Light>();
		new GameObject("Terrain").AddComponent<Terrain>();
		GameController game = new GameObject("GameController").AddComponent<GameController>();
		game.lblWrongDirection = new GameObject("lblWrongDirection").AddComponent<Text>();
		game.lblProgress = new GameObject("lblProgress").AddComponent<Text>();
		game.lblLaps = new GameObject("lblLaps").AddComponent<Text>();
		RCCMobileButtons buttons = new GameObject("MobileButtons").AddComponent<RCCMobileButtons>();
		buttons.leftButton = new GameObject("Left");
		buttons.leftButton.AddComponent<RCCUIController>();
		buttons.rightButton = new GameObject("Right");
		buttons.rightButton.AddComponent<RCCUIController>();
		game.tiltController = new GameObject("Tilt").AddComponent<TiltController>();
		game.steerController = new GameObject("SteeringWheel").AddComponent<SteeringWheelController>();
		game.carCamera = new GameObject("Camera").AddComponent<RCCCarCamera>();
		// The track runs counterclockwise seen from above; its start lies on the x axis.
		game.spawner = new GameObject("Spawner").AddComponent<Spawner>();
		for(int i = 0; i < 8; i++)
		{
			Transform point = new GameObject("SpawnPoint" + i).transform;
			// Two columns 20 apart, with rows 15 apart along -z: i = 0 gives (190, 0, -20), i = 1
			// gives (210, 0, -20) and i = 7 gives (210, 0, -65).
			point.position = new Vector3(190 + 20 * (i % 2), 0, -20 - 15 * (i / 2));
			game.spawner.spawnPoints.Add(point);
		}
		// The TrackGenerator gives the container its closed loop of waypoints at the race start.
		new GameObject("Waypoints").AddComponent<RCCAIWaypointsContainer>();
		game.trackGenerator = new GameObject("TrackGenerator").AddComponent<TrackGenerator>();
		Menus("PauseMenu");
		Cars();
		game.music = new AudioClip();
		game.music.name = "Music";
		return game;
	}

	/// <summary>
	/// The new MenuManager takes the singleton slot because LoadLevel destroyed the previous one,
	/// which then compares equal to null; the menus stay inactive until ShowMenu turns one on.
	/// </summary>
	static void Menus(params string[] names)
	{
		MenuManager menus = new GameObject("MenuManager").AddComponent<MenuManager>();
		foreach(string name in names)
		{
			GameObject menu = new GameObject(name);
			menu.SetActive(false);
			menus.menus.Add(menu);
		}
	}

	// The car prefabs: inactive GameObjects, weakest first. As assets, they are made once and
	// outlive the scenes, so what the garage sets on them reaches the race.
	static List<GMACar> prefabs;

	static void Cars()
	{
		CarManager manager = new GameObject("CarManager").AddComponent<CarManager>();
		// The prefabs are built on the first call only; being inactive, they survive Unload and
		// get neither Start nor Update.
		if(prefabs == null)
		{
			prefabs = new List<GMACar>();
			string[] models = { "Hatchback", "Coupe", "Roadster" };
			for(int i = 0; i < models.Length; i++)
			{
				GameObject prefab = new GameObject(models[i]);
				prefab.SetActive(false);
				GMACar car = prefab.AddComponent<GMACar>();
				prefab.AddComponent<GMADriver>();
				prefab.AddComponent<RCCCarControllerV2>();
				prefab.AddComponent<Rigidbody>();
				prefab.AddComponent<Renderer>();
				car.model = models[i];
				// Torque 300, 400 and 500 and red 0, 0.2 and 0.4, so the list order is weakest
				// first.
				car.baseEngineTorque = 300 + 100 * i;
				car.tireFactor = 1;
				car.color = new Color(0.2f * i, 0.3f, 0.8f);
				prefabs.Add(car);
			}
		}
		manager.cars.AddRange(prefabs);
	}
}

public static class Program
{
	/// <summary>
	/// Per car: the index of the waypoint it heads for and its speed in units per second, both set
	/// when Drive first sees that car.
	/// </summary>
	static Dictionary<RCCCarControllerV2, int> targets = new Dictionary<RCCCarControllerV2, int>();
	static Dictionary<RCCCarControllerV2, float> speeds = new Dictionary<RCCCarControllerV2, float>();

	/// <summary>
	/// Every argument must hold an '='; Split with 2 keeps any later '=' in the value, and the
	/// pairs land in PlayerPrefs before any scene reads them.
	/// </summary>
	public static void Main(string[] args)
	{
		// A car file written at or after this moment came from this run.
		System.DateTime started = System.DateTime.UtcNow;
		foreach(string arg in args)
		{
			string[] pair = arg.Split('=', 2);
			PlayerPrefs.SetString(pair[0], pair[1]);
		}

		ShowGarage();
		if(PlayerPrefs.GetString("selectedCarModel") == "")
			PlayerPrefs.SetString("selectedCarModel", CarManager.Instance().cars[0].model);

		GameController game = Scenes.Race();
		game.StartNewGame();
		string laps = null, place = null;
		// At timeScale 1, 20000 frames of 0.05 s allow 1000 s of race.
		for(int frame = 0; frame < 20000; frame++)
		{
			Time.PlayFrame(0.05f);
			// The race is over once the Garage level has been loaded.
			if(Application.loadedLevelName == "Garage")
			{
				ShowGarage();
				Debug.Log("Money " + PlayerPrefs.GetInt("playerMoney") + ", XP " + Player.Instance().GetXP() + ", level " + Player.Instance().level + ", reputation " + Player.Instance().reputation);
				GMACar car = CarManager.Instance().GetCar(PlayerPrefs.GetString("selectedCarModel"));
				string file = System.IO.Path.Combine(Application.persistentDataPath, "carWithID" + car.carID + ".car");
				bool stored = System.IO.File.Exists(file) && System.IO.File.GetLastWriteTimeUtc(file) >= started;
				Debug.Log("Car file " + file + (stored ? " stored" : " not stored"));
				return;
			}
			Drive();
			// Logs only when the lap or place text has changed.
			if(game.lblLaps.text != laps || game.lblProgress.text != place)
			{
				laps = game.lblLaps.text;
				place = game.lblProgress.text;
				Debug.Log(laps + ", place " + place);
			}
		}
		Debug.Log("The race did not end.");
	}

	static void ShowGarage()
	{
		Garage garage = Scenes.Garage();
		// Plays one frame so that Start runs on the new behaviours before anything is listed.
		Time.PlayFrame(0.05f);
		foreach(GameObject menu in MenuManager.Instance().menus)
		{
			if(menu.activeSelf)
				Debug.Log("Menu shown: " + menu.name);
		}
		foreach(GMACar car in garage.cars)
			Debug.Log("Garage car " + car.carID + ": " + car.model);
	}

	// The physics: every car drives along the waypoints at a steady speed of its own.
	static void Drive()
	{
		// Only active cars are found, so the prefabs stay put.
		List<Transform> waypoints = Object.FindObjectOfType<RCCAIWaypointsContainer>().waypoints;
		foreach(RCCCarControllerV2 car in Object.FindObjectsOfType<RCCCarControllerV2>())
		{
			if(!targets.ContainsKey(car))
			{
				targets[car] = 0;
				speeds[car] = Random.Range(28f, 36f);
			}
			Vector3 way = waypoints[targets[car]].position - car.transform.position;
			// Within 5 units the car aims at the next waypoint, and with 20 waypoints, 19 wraps to
			// 0. At timeScale 1 a frame moves a car at most 36 × 0.05 = 1.8 units, so it cannot
			// pass through the 5-unit circle without landing inside it.
			if(way.magnitude < 5)
				targets[car] = (targets[car] + 1) % waypoints.Count;
			Rigidbody body = car.GetComponent<Rigidbody>();
			body.velocity = way.normalized * speeds[car];
			// The car is moved by hand, since the stub controller drives nothing.
			car.transform.position += body.velocity * Time.deltaTime;
		}
	}
}
