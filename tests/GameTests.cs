/*
 * Runs each game feature through the same path as the console start: the constructor loads the
 * Menu scene, then tests send Program.Command lines, or set Input and call EngineLoop.Frame
 * themselves, and read results from GameObject.all, PlayerPrefs, GUI.labels and the captured
 * console. The scene, PlayerPrefs and the console are statics shared by every test, so the
 * constructor resets them and parallel runs are turned off. Debug.Log and MasterCenter_IOS both
 * print to the console, which is how calls such as Leaderboard_Publish are counted.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs one of the game's features through the start's scenes, commands and the
/// stand-in's frames.
/// </summary>
public class GameTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test's log starts empty.
	/// </summary>
	readonly StringWriter log = new StringWriter();

	public GameTests()
	{
		// PlayerPrefs lives in a static dictionary that survives LoadLevel, so without this a high
		// score or sound setting from an earlier test would carry over.
		PlayerPrefs.DeleteAll();
		Application.platform = RuntimePlatform.LinuxPlayer;
		AudioListener.volume = 1;
		Console.SetOut(log);
		Program.Register();
		Application.LoadLevel("Menu");
		EngineLoop.Frame(0.02f);
	}

	static bool[] Spinning() => Enumerable.Range(1, 4).Select(i => GameObject.Find("Vehicle-" + i).GetComponent<Rotate>().enabled).ToArray();
	/// <summary>
	/// Unlike GameObject.Find, this also sees inactive objects, which the panel checks need;
	/// destroyed objects are removed from all, so they give null.
	/// </summary>
	static GameObject Find(string name) => GameObject.all.FirstOrDefault(g => g.name == name);
	static UIController Controller => UnityEngine.Object.FindObjectOfType<UIController>();
	static Vector3 CarPosition => Controller.carCtrl.transform.position;

	static void Commands(params string[] lines) => Array.ForEach(lines, Program.Command);

	static void StartRound(int objectIndex)
	{
		MenuController.objectIndex = objectIndex;
		Application.LoadLevel("Gameplay");
		// The picked car appears between 0.4 and 0.6 seconds into the round, as
		// RoundStartSpawnsThePickedCarAndBindsIt checks, so 0.6 seconds is enough.
		Commands("wait 0.6");
	}

	[Fact]
	public void MenuOpensWithVehicle1SpinningAndPanelScaled()
	{
		Assert.Equal(1, MenuController.objectIndex);
		Assert.Equal(new Vector3(2, 2, 1), Find("PanelControl").transform.localScale);
		Assert.Equal(new[] { true, false, false, false }, Spinning());
		Assert.Contains("HideBanner", log.ToString());
	}

	[Fact]
	public void PickingSpinsOnlyTheTappedVehicle()
	{
		// 576,320 falls on vehicle 3, while the later tap at 20,20 lands on no vehicle, so the
		// pick stays at 3.
		Commands("wait 0.2", "tap 576 320");
		Assert.Equal(3, MenuController.objectIndex);
		Assert.Equal(new[] { false, false, true, false }, Spinning());
		Assert.Equal(0, Find("Vehicle-1").transform.eulerAngles.y);
		Commands("tap 20 20");
		Assert.Equal(3, MenuController.objectIndex);

		Application.platform = RuntimePlatform.Android;
		Commands("tap 384 320");
		Assert.Equal(2, MenuController.objectIndex);
		// On Android, taps arrive as touches; two touches in one frame leave the pick at 2.
		Input.touches = new[] { new Touch(TouchPhase.Began, new Vector3(768, 320, 0)), new Touch(TouchPhase.Began, new Vector3(768, 320, 0)) };
		EngineLoop.Frame(0.02f);
		Assert.Equal(2, MenuController.objectIndex);
	}

	[Fact]
	public void StartGameShowsLoadingAndLoadsGameplay()
	{
		UILabel label = Find("Label").GetComponent<UILabel>();
		GameObject button = Find("Button");
		Commands("StartGame");
		Assert.Equal("Loading ....", label.text);
		Assert.False(button.activeSelf);
		Assert.Equal("Gameplay", Application.loadedLevelName);
		Assert.True(Find("panelStartMenu").activeSelf);
	}

	[Fact]
	public void RoundStartSpawnsThePickedCarAndBindsIt()
	{
		MenuController.objectIndex = 2;
		Commands("StartGame", "wait 0.4");
		Assert.Null(Find("Vehicle-2(Clone)"));
		Commands("wait 0.2");
		GameObject car = Find("Vehicle-2(Clone)");
		VehicleCamera camera = Controller.cameraCtrl;
		Assert.Same(car, Controller.carCtrl.gameObject);
		Assert.Same(Controller, Controller.carCtrl.gameController);
		Assert.Same(car.transform, camera.target);
		Assert.Same(car.transform.FindChild("View-3"), camera.cameraSwitchView[2]);

		StartRound(7);
		Assert.Equal("Vehicle-4(Clone)", Controller.carCtrl.name);
	}

	[Fact]
	public void DrivingMovesForwardScoresAndBacksUpWithoutScoring()
	{
		StartRound(1);
		Commands("OnPlayClick");
		Assert.True(Find("panelMoveForward").activeSelf);
		Assert.False(Find("panelStartMenu").activeSelf);
		// wait 1 runs 49 frames in its loop plus the closing frame, 50 frames of 0.02 s, which is
		// 10 units at a top speed of 10, so z > 9 leaves about a frame of slack.
		Commands("OnUpPress", "OnDownPress", "wait 1");
		Assert.True(CarPosition.z > 9);
		int score = Controller.carCtrl.playerScore;
		Assert.True(score >= 9);
		// 36 km/h is 0.2 units per 0.02 s frame, 10 units a second times 3.6; the score comes
		// first because Frame runs OnGUI in GameObject.all order and UIController's object was
		// made before the clone.
		Assert.Equal(new[] { score.ToString(), "36 km/h" }, GUI.labels);

		Commands("OnUpRelease");
		float stopped = CarPosition.z;
		Commands("wait 0.5");
		Assert.Equal(stopped, CarPosition.z);
		Commands("OnDownPress", "wait 0.5");
		// wait 0.5 is 25 frames, 5 units backwards at full speed, hence the margin of 4.
		Assert.True(CarPosition.z < stopped - 4);
		Assert.Equal(score, Controller.carCtrl.playerScore);
	}

	[Fact]
	public void CrashEndsTheRoundOnceAndKeepsTheBest()
	{
		StartRound(3);
		// With the wall's radius of 3 at z 40, the ray reaches the sphere at 37 - z, which is
		// within 0.2 + 2 once z reaches 34.8, so the car stops there with a score of about 34,
		// well inside 5 seconds.
		Commands("OnPlayClick", "OnUpPress", "wait 5");
		int score = Controller.carCtrl.playerScore;
		Assert.True(Controller.gameOver);
		Assert.True(Find("panelGameOver").activeSelf);
		Assert.False(Find("panelMoveForward").activeSelf);
		Assert.Equal("Your Score: " + score, Find("ScoreLabel").GetComponent<UILabel>().text);
		Assert.Equal("Your High Score: " + score, Find("HighScoreLabel").GetComponent<UILabel>().text);
		Assert.Equal(score, PlayerPrefs.GetInt("SuperCarRallyHighScore"));
		Assert.Single(log.ToString().Split('\n'), line => line.StartsWith("Leaderboard_Publish"));
		Assert.False(Controller.carCtrl.GetComponent<VehicleGUI>().enabled);

		// The second round drives only a few units, so its GameOver scores lower; the best score
		// stays, and the whole log still holds one publish.
		Commands("Replay", "wait 0.6", "OnPlayClick", "OnUpPress", "wait 0.5");
		Controller.GameOver();
		Assert.Equal("Your High Score: " + score, Find("HighScoreLabel").GetComponent<UILabel>().text);
		Assert.Equal(score, PlayerPrefs.GetInt("SuperCarRallyHighScore"));
		Assert.Single(log.ToString().Split('\n'), line => line.StartsWith("Leaderboard_Publish"));
	}

	[Fact]
	public void ChangeViewMovesToTheNextViewPoint()
	{
		StartRound(1);
		Transform camera = Controller.cameraCtrl.transform;
		Transform car = Controller.carCtrl.transform;
		Assert.Equal(car.FindChild("View-1").position, camera.position);
		// VehicleCamera moves on only when isChangeView turns true, so holding through wait 0.2
		// stays on View-2 and release frames leave the view alone.
		Commands("OnChangeViewPress", "wait 0.2");
		Assert.Equal(car.FindChild("View-2").position, camera.position);
		Commands("OnChangeViewRelease", "OnChangeViewPress", "OnChangeViewRelease");
		Assert.Equal(car.FindChild("View-3").position, camera.position);
		Commands("OnChangeViewPress");
		Assert.Equal(car.FindChild("View-1").position, camera.position);
	}

	[Fact]
	public void PauseStopsTheCarUntilResumed()
	{
		StartRound(1);
		Commands("OnPlayClick", "OnUpPress", "OnPauseClick");
		float paused = CarPosition.z;
		Commands("wait 0.5");
		// Run skips objects that are inactive in the hierarchy, so the hidden car gets no
		// FixedUpdate and z holds.
		Assert.False(Controller.carCtrl.gameObject.activeSelf);
		Assert.True(Find("pauseLabel").activeSelf);
		Assert.Equal(paused, CarPosition.z);
		Commands("OnPauseClick", "wait 0.5");
		Assert.True(CarPosition.z > paused);
	}

	[Fact]
	public void SoundOffIsKeptAndReadBack()
	{
		StartRound(1);
		Commands("OnSoundButtonClick");
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal("0", PlayerPrefs.GetString("SuperCarRally"));
		Assert.Equal("SoundOff", Find("SoundButton").GetComponent<UITexture>().mainTexture.name);
		// Volume is reset by hand so that the check after the reload shows it was read back from
		// PlayerPrefs.
		AudioListener.volume = 1;
		StartRound(1);
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal("SoundOff", Find("SoundButton").GetComponent<UITexture>().mainTexture.name);
	}

	[Fact]
	public void ReplaySpawnsANewCarAndMainMenuLoadsMenu()
	{
		StartRound(1);
		VehicleControl first = Controller.carCtrl;
		Commands("Replay", "wait 0.6");
		// Object's bool conversion is false once an object is destroyed, so this shows the old car
		// was destroyed and not only replaced.
		Assert.False(first);
		Assert.True(Controller.carCtrl);
		Commands("Mainmenuclick");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.NotNull(Find("PanelControl"));
	}

	[Fact]
	public void RateMoreGamesAndLeaderboardReachTheService()
	{
		StartRound(1);
		Commands("OnRateClick", "ShowMoreGames", "GemeCenterClick");
		Assert.Contains("RateApp\nShowMoreGames\nLeaderboard_ShowLeaderboard\n", log.ToString());
	}
}
