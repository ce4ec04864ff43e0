/*
 * Drives the racing game through its race and garage scenes, its tween helper and its reward,
 * level, car-storage and random-car rules. Each test seeds preferences as "key=value" strings,
 * loads a scene, calls into the controllers or fires named events, then advances time in fixed
 * 0.05-second frames through Play before checking the results. The game is reached through static
 * scene loaders and Instance() singletons, so a test sees whatever the previous scene load left
 * behind.
 */
using System.Collections;
using System.IO;
using System.Linq;
using GMATools.Common;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests load their scenes one at a time.
public class GameTests
{
	/// <summary>
	/// Every preference a test here may set. The constructor deletes each one so values from an
	/// earlier test can't leak in. Money, XP and reputation are not listed, so tests measure them
	/// as differences or reset them first.
	/// </summary>
	static readonly string[] keys = { "solo", "eliteLeague", "proLeague", "controlType", "shadow", "foliage", "selectedCarModel", "selectedCarID", "restarts", "volume", "PlayerCar0", "PlayerCar1" };
	/// <summary>
	/// Directory.CreateDirectory returns the existing folder when it is already there, so car files
	/// from earlier runs can remain; the finish test deletes its file before checking that one is
	/// written.
	/// </summary>
	static readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "racing-tests")).FullName;

	/// <summary>
	/// xUnit builds a new instance for each test, so this cleanup runs before every test.
	/// </summary>
	public GameTests()
	{
		foreach (string key in keys)
			PlayerPrefs.DeleteKey(key);
		Application.persistentDataPath = dir;
		// Pause sets the time scale to 0, so it is put back here in case a test ends while paused.
		Time.timeScale = 1;
	}

	/// <summary>
	/// Splits each entry at its first '=' only, so "a=b=c" stores "b=c" under "a". An entry with no
	/// '=' yields one part, and pair[1] throws.
	/// </summary>
	static void Prefs(params string[] prefs)
	{
		foreach (string[] pair in prefs.Select(pref => pref.Split('=', 2)))
			PlayerPrefs.SetString(pair[0], pair[1]);
	}

	/// <summary>
	/// The preferences are written before the scene loads, so StartNewGame reads them.
	/// </summary>
	static GameController NewRace(params string[] prefs)
	{
		Prefs(prefs);
		GameController game = Scenes.Race();
		game.StartNewGame();
		return game;
	}

	/// <summary>
	/// Runs round(seconds / 0.05) frames: 3.1 gives 62 frames, 0.4 gives 8 and 0.05 gives 1.
	/// </summary>
	static void Play(float seconds)
	{
		for (int frame = 0; frame < System.Math.Round(seconds / 0.05f); frame++)
			Time.PlayFrame(0.05f);
	}

	static GMADriver Driver(GameController game) => game.playerCar.GetComponent<GMADriver>();

	// The race scene

	[Fact]
	public void RaceFillsEverySpawnPointWithOpponentsTunedByDifficultyAndThePlayerLast()
	{
		// The scene is loaded and then paused on purpose, so the asserts at the end show that
		// StartNewGame resumes time and audio.
		GameController game = Scenes.Race();
		Time.timeScale = 0;
		AudioListener.pause = true;
		Prefs("selectedCarModel=Coupe", "proLeague=1");
		game.StartNewGame();
		Play(0.05f);

		RCCCarControllerV2[] cars = Object.FindObjectsOfType<RCCCarControllerV2>();
		Assert.Equal(game.spawner.spawnPoints.Count, cars.Length);
		// The player is placed at the last spawn point, and opponents fill the rest.
		Assert.Equal(game.spawner.spawnPoints.Last().position, game.playerCar.transform.position);
		foreach (RCCCarControllerV2 car in cars.Where(car => car != game.playerCar))
		{
			GMACar tuned = car.GetComponent<GMACar>();
			// proLeague sets difficulty 6, and every opponent gets that level, model torque plus
			// 300, engine torque at 1.6 times that, and the AI and gear-delay values below.
			Assert.Equal(6, tuned.level);
			Assert.Equal(CarManager.Instance().GetCar(tuned.model).baseEngineTorque + 300, tuned.baseEngineTorque);
			Assert.Equal(tuned.baseEngineTorque * 1.6f, car.engineTorque, 3);
			Assert.Equal(3f / 7, car.GetComponent<RCCAICarController>().stupidity, 5);
			Assert.Equal(1f / 7, car.gearShiftingDelay, 5);
			Assert.Equal(tuned.color, car.GetComponent<Renderer>().material.color);
		}
		Assert.Equal(1000, Object.FindObjectOfType<LineRenderer>().positionCount);
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		AudioSource music = AudioManager.Instance().GetComponent<AudioSource>();
		Assert.True(music.isPlaying && music.loop);
		// No volume preference is set, so this 0.5 is the volume used when the key is absent.
		Assert.Equal(0.5f, music.volume);
	}

	[Fact]
	public void SoloRaceSpawnsOnlyThePlayerCar()
	{
		GameController game = NewRace("selectedCarModel=Coupe", "solo=1", "controlType=1");

		Assert.Single(Object.FindObjectsOfType<RCCCarControllerV2>());
		Assert.True(game.playerCar.useAccelerometerForSteer);
	}

	/// <summary>
	/// A league preference takes precedence over the player level. "none=0" only writes an
	/// unrelated key, so the level decides: level 6 gives difficulty 3, 5 gives 2 and 2 gives 1.
	/// </summary>
	[Theory]
	[InlineData("eliteLeague=1", 1, 9)]
	[InlineData("proLeague=1", 1, 6)]
	[InlineData("none=0", 6, 3)]
	[InlineData("none=0", 5, 2)]
	[InlineData("none=0", 2, 1)]
	public void DifficultyFollowsTheLeagueElseThePlayerLevel(string league, int level, int difficulty)
	{
		Prefs(league);
		Player.Instance().level = level;
		GameController game = Scenes.Race();
		game.ApplyPreferences();

		Assert.Equal(difficulty, game.difficulty);
	}

	[Fact]
	public void PreferencesSetShadowsFoliageAndLaps()
	{
		// The scene loads before the preferences are written, so ApplyPreferences reads them at
		// call time, not at load. Foliage 0.5 gives density 0.325, detail distance 150 and tree
		// distance 550.
		GameController game = Scenes.Race();
		Prefs("shadow=1", "foliage=0.5");
		game.ApplyPreferences();
		Terrain terrain = Object.FindObjectOfType<Terrain>();

		Assert.Equal(LightShadows.Hard, Object.FindObjectOfType<Light>().shadows);
		Assert.Equal(0.325f, terrain.detailObjectDensity, 4);
		Assert.Equal(150f, terrain.detailObjectDistance, 4);
		Assert.Equal(550f, terrain.treeDistance, 4);
		Assert.Equal("Lap 1/3", game.lblLaps.text);

		Prefs("shadow=0", "foliage=0");
		game.ApplyPreferences();
		Assert.Equal(LightShadows.None, Object.FindObjectOfType<Light>().shadows);
		Assert.False(terrain.drawTreesAndFoliage);
	}

	[Theory]
	[InlineData(ControlType.Buttons)]
	[InlineData(ControlType.Accelerometer)]
	[InlineData(ControlType.SteeringWheel)]
	public void ControlTypeEnablesItsControllerWhichPressesTheButtons(ControlType type)
	{
		Prefs("controlType=" + (int)type);
		GameController game = Scenes.Race();
		game.ApplyControlsSettings();
		// Tilt is set to +0.5 and the wheel axis to -0.25. One frame lets the active controller
		// press the buttons: tilt presses right with 0.5, and the wheel presses left with the axis
		// size 0.25.
		Input.acceleration = new Vector3(0.5f, 0, 0);
		Input.axes["Horizontal"] = -0.25f;
		Time.PlayFrame(0.05f);
		RCCMobileButtons buttons = Object.FindObjectOfType<RCCMobileButtons>();
		RCCUIController left = buttons.leftButton.GetComponent<RCCUIController>();
		RCCUIController right = buttons.rightButton.GetComponent<RCCUIController>();

		Assert.Equal(type == ControlType.Buttons, buttons.leftButton.activeSelf && buttons.rightButton.activeSelf);
		Assert.Equal(type != ControlType.Buttons, left.externalControl);
		Assert.Equal(type == ControlType.Accelerometer, game.tiltController.gameObject.activeSelf);
		Assert.Equal(type == ControlType.SteeringWheel, game.steerController.gameObject.activeSelf);
		Assert.Equal(type == ControlType.Accelerometer ? 0.5f : 0, right.input);
		Assert.Equal(type == ControlType.SteeringWheel ? 0.25f : 0, left.input);
	}

	[Fact]
	public void PlacesAreRankedByProgressAndWrongWayDrivingIsShown()
	{
		GameController game = NewRace("selectedCarModel=Coupe", "proLeague=1");
		GMADriver leader = Object.FindObjectsOfType<GMADriver>().First(driver => driver.npc);
		leader.lap = 2;
		Driver(game).lap = 1;
		var waypoints = Object.FindObjectOfType<RCCAIWaypointsContainer>().waypoints;
		// Adds the direction from the last waypoint to the first and from the first to the second,
		// which gives the track direction at the start. The negative velocity along it drives the
		// player backwards for 20 frames.
		Vector3 ahead = (waypoints[1].position - waypoints[0].position).normalized + (waypoints[0].position - waypoints.Last().position).normalized;
		game.playerCar.GetComponent<Rigidbody>().velocity = ahead * -10;
		Play(1);

		Assert.Equal(1, leader.place);
		Assert.Equal("2nd", game.lblProgress.text);
		Assert.True(game.lblWrongDirection.gameObject.activeSelf);
		Assert.Equal("Wrong direction!", game.lblWrongDirection.text);
	}

	[Fact]
	public void CrossingTheStartAfterHalfALapEndsALapAndTheLastLapFinishes()
	{
		GameController game = NewRace("selectedCarModel=Coupe", "proLeague=1");
		GMADriver driver = Driver(game);
		var waypoints = Object.FindObjectOfType<RCCAIWaypointsContainer>().waypoints;
		// A crossing before any lap is done only starts lap 1.
		EventManager.Instance().TriggerEvent("OnFinishCrossed", driver);
		Assert.Equal("Lap 1/3", game.lblLaps.text);

		for (int lap = 2; lap <= 4; lap++)
		{
			Assert.NotNull(game.carCamera.playerCar);
			// These values put the driver at the end of a lap before the car is moved onto the
			// first waypoint. The label stays at "3/3" once driver.lap reaches 3, and that
			// crossing finishes the race.
			driver.checkpoint = 950;
			driver.currentWayPoint = waypoints.Count - 1;
			game.playerCar.transform.position = waypoints[0].position;
			Play(1);
			Assert.Equal("Lap " + System.Math.Min(lap, 3) + "/3", game.lblLaps.text);
			Assert.Equal(lap - 1, driver.lap);
		}
		// After finishing, the camera lets go of the car and an AI controller takes over driving.
		Assert.Null(game.carCamera.playerCar);
		Assert.NotNull(game.playerCar.GetComponent<RCCAICarController>());
	}

	[Theory]
	[InlineData(2, 9000, 3000, 2)]
	[InlineData(8, 0, -600, 0)]
	public void FinishPaysByPlaceAndLeagueStoresTheCarAndGoesToTheGarage(int place, int money, int xp, int reputation)
	{
		// In the elite league, 2nd place pays 9000 money, 3000 XP and 2 reputation. 8th pays no
		// money, costs 600 XP and leaves reputation at 0.
		GameController game = NewRace("selectedCarModel=Coupe", "eliteLeague=1");
		Driver(game).place = place;
		Player.Instance().reputation = 0;
		int oldMoney = PlayerPrefs.GetInt("playerMoney"), oldXP = Player.Instance().GetXP();
		// The stored car file is named after the car's ID.
		string file = Path.Combine(dir, "carWithID" + game.playerCar.GetComponent<GMACar>().carID + ".car");
		File.Delete(file);
		EventManager.Instance().TriggerEvent("OnFinish");

		Assert.Equal(money, PlayerPrefs.GetInt("playerMoney") - oldMoney);
		Assert.Equal(xp, PlayerPrefs.GetInt("playerXP") - oldXP);
		Assert.Equal(reputation, PlayerPrefs.GetInt("playerReputation"));
		Assert.True(File.Exists(file));
		// 62 frames show that the garage loads within 3.1 seconds of the finish.
		Play(3.1f);
		Assert.Equal("Garage", Application.loadedLevelName);
	}

	[Fact]
	public void SoloFinishPaysNothing()
	{
		NewRace("selectedCarModel=Coupe", "solo=1");
		// Money is read with a -1 default, so the compare also holds when the key was never
		// written.
		int money = PlayerPrefs.GetInt("playerMoney", -1), xp = Player.Instance().GetXP();
		EventManager.Instance().TriggerEvent("OnFinish");
		Play(3.1f);

		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.Equal(money, PlayerPrefs.GetInt("playerMoney", -1));
		Assert.Equal(xp, Player.Instance().GetXP());
	}

	[Fact]
	public void PauseResumeRestartWithAnAdOnEveryFifthAndGoHomeLoadsTheGarage()
	{
		GameController game = NewRace("selectedCarModel=Coupe", "restarts=3");
		game.Pause();
		Assert.Equal(0, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.True(MenuManager.Instance().menus.Single(menu => menu.name == "PauseMenu").activeSelf);

		EventManager.Instance().TriggerEvent("Resume");
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);

		// The callback is cleared so the assert below can tell whether Restart set a new one.
		AdsController.Instance().onVideoFinished = null;
		game.Pause();
		EventManager.Instance().TriggerEvent("Restart");
		Assert.Equal(4, PlayerPrefs.GetInt("restarts"));
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.Null(AdsController.Instance().onVideoFinished);
		// Unity's == reports destroyed objects as null, so this shows that the restart reloaded
		// the scene and destroyed the controller.
		Assert.True(game == null);
		Assert.Equal("Race", Application.loadedLevelName);

		// The restart count of 4 from the previous restart is still stored, so this restart makes
		// it 5, and the fifth restart sets up an ad.
		NewRace("selectedCarModel=Coupe");
		EventManager.Instance().TriggerEvent("Restart");
		Assert.Equal(5, PlayerPrefs.GetInt("restarts"));
		Assert.NotNull(AdsController.Instance().onVideoFinished);

		game = NewRace("selectedCarModel=Coupe");
		game.Pause();
		EventManager.Instance().TriggerEvent("GoHome");
		// GoHome leaves the restart count unchanged.
		Assert.Equal(5, PlayerPrefs.GetInt("restarts"));
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.True(game == null);
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
	}

	[Fact]
	public void AntiAliasingTurnsOnAndOff()
	{
		GameController game = Scenes.Race();
		game.AntiAliasingOn();
		Assert.Equal(4, QualitySettings.antiAliasing);
		game.AntiAliasingOff();
		Assert.Equal(0, QualitySettings.antiAliasing);
	}

	// The garage scene

	[Fact]
	public void GarageStartsWithSavedVolumeNoShadowsAndThePlayerMenuAndSwitchesMenus()
	{
		Prefs("volume=0.3");
		Scenes.Garage();
		// The shadows are turned on after loading, so the None check shows that the garage turns
		// them off during the frames and not only at load.
		Object.FindObjectOfType<Light>().shadows = LightShadows.Hard;
		Play(0.4f);
		GarageScene scene = Object.FindObjectOfType<GarageScene>();
		string Shown() => MenuManager.Instance().menus.Single(menu => menu.activeSelf).name;

		Assert.Equal(0.3f, AudioListener.volume);
		Assert.Equal(LightShadows.None, Object.FindObjectOfType<Light>().shadows);
		Assert.Equal("PlayerMenu", Shown());
		// The first menu reaches full scale within the 8 frames played.
		Assert.Equal(Vector3.one, MenuManager.Instance().menus[0].transform.localScale);
		scene.ShowStore();
		Assert.Equal("StoreMenu", Shown());
		scene.ShowGarage();
		Assert.Equal("GarageMenu", Shown());
		scene.ShowPlayer();
		Assert.Equal("PlayerMenu", Shown());
		scene.Home();
		Assert.Equal(0, Application.loadedLevel);
		Assert.True(scene == null);
	}

	[Fact]
	public void GarageSkipsAnUnknownModelButUsesItsIDAndStoresAndRestoresItsCars()
	{
		// The unknown model in slot 0 is skipped, yet the Roadster from slot 1 gets ID 2.
		Prefs("PlayerCar0=Unknown", "PlayerCar1=Roadster");
		Garage garage = Scenes.Garage();
		Time.PlayFrame(0.05f);
		Assert.Equal("Roadster", garage.cars.Single().model);
		Assert.Equal(2, garage.cars.Single().carID);

		// The preference is removed first, so Restore must read the stored garage rather than the
		// preferences.
		PlayerPrefs.DeleteKey("PlayerCar1");
		Garage.Store(garage);
		Garage restored = Garage.Restore();
		Assert.Equal("Roadster", restored.cars.Single().model);
	}

	// The tween helper

	[Fact]
	public void TweensReachTheirEndValuesAndDestroyTheHelperAndToDestroy()
	{
		float number = 0;
		Vector3 scale = Vector3.zero;
		Color color = default;
		GameObject toDestroy = new GameObject("toDestroy");
		// toDestroy is handed only to the number tween, and it must be gone once that tween ends.
		ITweenHelper numberTween = ITweenHelper.Helper(new Hashtable { { "from", 0f }, { "to", 2f }, { "time", 0.2f } }, toDestroy);
		numberTween.floatCallback = p => number = p;
		numberTween.RunFloat();
		ITweenHelper scaleTween = ITweenHelper.Helper(new Hashtable { { "from", Vector3.zero }, { "to", Vector3.one }, { "time", 0.2f } });
		scaleTween.vector3Callback = v => scale = v;
		scaleTween.RunVector3();
		ITweenHelper colorTween = ITweenHelper.Helper(new Hashtable { { "from", default(Color) }, { "to", Color.red }, { "time", 0.2f } });
		colorTween.colorCallback = c => color = c;
		colorTween.RunColor();
		// After 2 frames (0.1 of the 0.2 seconds) the number is strictly between its ends. 0.3
		// seconds in total passes the duration, so every tween ends exactly on its "to" value.
		Play(0.1f);
		Assert.True(number > 0 && number < 2);
		Play(0.2f);

		Assert.Equal(2f, number);
		Assert.Equal(Vector3.one, scale);
		Assert.Equal(Color.red, color);
		Assert.True(numberTween == null && scaleTween == null && colorTween == null && toDestroy == null);
	}

	// The rules the jobs rest on

	[Fact]
	public void RewardsAtTheirEdges()
	{
		GameController game = GameController.Instance();
		// Edge cases: 3rd place at difficulty 3 pays 1500 and 4th pays nothing. 7th earns no XP,
		// and 8th at difficulty 3 loses 200 XP. 1st at difficulty 1 gains 3 reputation, 5th and
		// 7th gain none, and 8th at difficulty 9 loses 1.
		Assert.Equal(1500, game.GetRewardMoney(3, 3));
		Assert.Equal(0, game.GetRewardMoney(4, 9));
		Assert.Equal(0, game.GetRewardXP(7, 9));
		Assert.Equal(-200, game.GetRewardXP(8, 3));
		Assert.Equal(3, game.GetRewardRep(1, 1));
		Assert.Equal(0, game.GetRewardRep(5, 9));
		Assert.Equal(0, game.GetRewardRep(7, 3));
		Assert.Equal(-1, game.GetRewardRep(8, 9));
	}

	[Fact]
	public void PlayerGainsALevelAtEach1000XP()
	{
		Player player = Player.Instance();
		// Adding the negative of the current XP brings it to zero. 999 stays below a level, 1 more
		// reaches 1000, and 2500 more makes 3500, or three levels in all.
		player.AddXP(-player.GetXP());
		int level = player.level;
		player.AddXP(999);
		Assert.Equal(level, player.level);
		player.AddXP(1);
		Assert.Equal(level + 1, player.level);
		player.AddXP(2500);
		Assert.Equal(level + 3, player.level);
	}

	[Fact]
	public void CarRestoreKeepsThePrefabValuesWithoutAFileAndReadsWhatStoreWrote()
	{
		GMACar stored = new GameObject("stored").AddComponent<GMACar>();
		stored.carID = 4;
		stored.level = 2;
		stored.color = Color.red;
		stored.Store("stored.car");
		GMACar car = new GameObject("car").AddComponent<GMACar>();
		car.carID = 9;

		// With no file the car keeps the values it already had, and a stored file overwrites its
		// ID, level and color.
		car.Restore("missing.car");
		Assert.Equal(9, car.carID);
		car.Restore("stored.car");
		Assert.Equal((4, 2, Color.red), (car.carID, car.level, car.color));
	}

	[Fact]
	public void RandomCarComesFromTheFirstDifficultyCars()
	{
		Scenes.Race();
		CarManager manager = CarManager.Instance();
		// 60 draws with 2 should cover both of the first two cars and nothing else. 0 still gives
		// the first car, 9 still gives a listed car, and an empty list gives null.
		var picked = Enumerable.Range(0, 60).Select(i => manager.GetRandomCar(2)).Distinct().ToList();
		Assert.Equal(manager.cars.Take(2).ToHashSet(), picked.ToHashSet());
		Assert.Same(manager.cars[0], manager.GetRandomCar(0));
		Assert.Contains(manager.GetRandomCar(9), manager.cars);

		manager.cars.Clear();
		Assert.Null(manager.GetRandomCar(3));
	}
}
