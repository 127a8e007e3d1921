/*
 * Each test feeds Example.Run a string of commands and then inspects engine objects, prefs and
 * script statics directly. The engine keeps its objects between Run calls, so a test goes on in
 * the same scene until a later load replaces it. Play loads Game_Play for a chosen level and runs
 * three frames so Start has run, and Run turns each "; " into a line break.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jobs of the game's scripts, run through the example's command reader and scenes. The engine's statics are
// shared, so the tests stay in this one class, which runs them one at a time, each from a clean state.
public class JobTests
{
	const string Mission7 = "Level 7 :\r\nDestroy Eight Enemy Robots, Enemy Cars or  Robotic Sharks Deep Underwater to win the Level.\r\nReward 200 Points.";

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every one; Time.time is not
	/// reset and keeps growing across tests.
	/// </summary>
	public JobTests()
	{
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		EnemyRobotScript.enemyDead = 0;
		MoPubAds.bannerShown = false;
		MoPubAds.interstitialsAsked = 0;
	}

	static string Run(string commands)
	{
		var output = new StringWriter();
		// A command can therefore hold no "; " of its own.
		Example.Run(new StringReader(commands.Replace("; ", "\n")), output);
		return output.ToString();
	}

	/// <summary>
	/// The load happens at the frame end after its line; "wait 0.1" then runs 3 frames.
	/// </summary>
	static string Play(int level, string commands = "") => Run($"pref LevelNo {level}; load Game_Play; wait 0.1; {commands}");
	static GameObject Find(string name) => GameObject.Find(name);
	static string Text(string name) => Find(name).GetComponent<Text>().text;
	/// <summary>
	/// Only unindented lines count, so only root objects, and StartsWith also counts clones such as
	/// "PlayerBullet(Clone)".
	/// </summary>
	static int Count(string name) => Run("show").Split('\n').Count(line => line.StartsWith(name));

	// What a win, a fail and a crash share: the clip, the controls hidden, the ads asked, time frozen.
	static void AssertEnded(string clip)
	{
		Assert.Equal(clip, Find("Main Camera").GetComponent<AudioSource>().played.name);
		Assert.Null(Find("GameControls"));
		Assert.True(MoPubAds.bannerShown);
		Assert.Equal(1, MoPubAds.interstitialsAsked);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void BulletGoesAfterThreeSecondsOrAtItsHitLeavingOneSparkPerContact()
	{
		// Thirty hits in all spawn thirty player bullets; none may remain and each must leave one
		// spark.
		Play(1, "wait 1; hit Enemy1 10; hit Enemy2 10; hit Enemy3 10");
		Assert.Equal(0, Count("PlayerBullet"));
		Assert.Equal(30, Count("Spark(Clone)"));
		Assert.Equal(3, Count("Robobullet"));
		Run("wait 2.8");
		Assert.Equal(3, Count("Robobullet"));
		Run("wait 0.2");
		Assert.Equal(0, Count("Robobullet"));
	}

	[Fact]
	public void ExampleBriefsLevelTwoStartsItAndKillsAnEnemy()
	{
		// Show escapes \r and \n, so the expected text holds backslashes; 15 s lets the typing
		// finish.
		Assert.Contains("Level 2 :\\r\\nDestroy Five", Run("pref LevelNo 2; load Objective_Scene; wait 15; show"));
		var level = Run("press OnButtonOK; wait 1; show LevelObjects; show PlayerCar");
		// The first 22 characters are "LevelObjects\n  Level2\n": the other levels are inactive,
		// so show leaves them out.
		Assert.Equal("LevelObjects\n  Level2\n", level.Substring(0, 22));
		Assert.Contains("PlayerCar [PlayerVan] at (300, 0, 10)", level);
		var kill = Run("hit Enemy1 10; wait 1; show Enemy1; show RemainingEnemies");
		Assert.Contains("Animator off state=\"death3\"", kill);
		Assert.Contains("\n  Explosion", kill);
		// Level 2 needs 5 kills and one enemy is down.
		Assert.Contains("Remaining Enemies : 1/ 5", kill);
		// Two seconds after its death the enemy is inactive, so show's Find fails and the loop
		// prints the error.
		Assert.Equal("error: no active object Enemy1\n", Run("wait 2; show Enemy1"));
	}

	[Fact]
	public void BriefingTypesTheMissionOfTheLevel()
	{
		Run("pref LevelNo 7; load Objective_Scene; wait 1");
		Assert.Null(Find("MissionPanel"));
		Run("wait 1");
		// Assert.StartsWith takes the expected start first: the 8 to 10 typed characters must
		// begin the mission text.
		Assert.InRange(Text("MissionText").Length, 8, 10);
		Assert.StartsWith(Text("MissionText"), Mission7);
		Run("wait 15");
		Assert.Equal(Mission7, Text("MissionText"));
		Assert.Equal("typing", Find("AnimScene").GetComponent<AudioSource>().played.name);
		// There are ten levels; level 11 types nothing.
		Run("pref LevelNo 11; load Objective_Scene; wait 15");
		Assert.Equal("", Text("MissionText"));
	}

	[Fact]
	public void OkStopsTheBriefingFadesAndLoadsTheLevel()
	{
		Run("pref LevelNo 2; load Objective_Scene; wait 1.2; press OnFade; wait 0.5");
		var fade = Find("FadePanel").GetComponent<Image>();
		// Color does not clamp its fields, so the fade's alpha can pass 1.
		Assert.True(fade.color.a > 1);
		Run("wait 0.5");
		Assert.InRange(fade.color.a, 0, 1);
		Run("wait 0.5");
		Assert.False(fade.gameObject.activeSelf);
		var anim = Find("AnimScene").GetComponent<AnimSceneController>();
		Run("press OnButtonOK; wait 1");
		Assert.Equal("button", anim.GetComponent<AudioSource>().played.name);
		Assert.Equal("", anim.missionText.text);
		Assert.False(anim.missionPanel.activeSelf || anim.missionText.gameObject.activeSelf);
		Assert.True(anim.fadePanel.activeSelf && anim.loadingPanel.activeSelf);
		Assert.Equal("Game_Play", Application.loadedLevelName);
	}

	[Fact]
	public void CameraFollowsARandomTargetEveryFiveSeconds()
	{
		Run("load Objective_Scene; wait 4.9");
		var follow = Find("Main Camera").GetComponent<SmoothFollow>();
		Assert.Null(follow.target);
		var seen = new HashSet<string>();
		for (int i = 0; i < 20; i++)
		{
			Run("wait 5");
			seen.Add(follow.target.gameObject.name);
		}
		Assert.Equal(new[] { "Robot1", "Robot2" }, seen.OrderBy(n => n));
	}

	[Fact]
	public void OnlyTheLevelsObjectsShowAndTheCarStandsAtItsPosition()
	{
		Play(3);
		var levels = Find("LevelObjects").transform;
		// Only Level3 of the ten level groups is active.
		Assert.Equal(new[] { "Level3" }, Enumerable.Range(0, 10).Select(levels.GetChild).Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name));
		Assert.Equal(Find("Position3").transform.position, Find("PlayerCar").transform.position);
		Assert.Equal(Find("Position3").transform.rotation, Find("PlayerCar").transform.rotation);
		// Level 0 is replaced by level 1 and written back to the prefs.
		Play(0);
		Assert.Equal(1, PlayerPrefs.GetInt("LevelNo"));
		Assert.NotNull(Find("Level1"));
		Assert.Equal(Find("Position1").transform.position, Find("PlayerCar").transform.position);
	}

	[Fact]
	public void HudShowsKillsTimeCashAndTheLevelImage()
	{
		Play(5, "pref TotalCash 1234; wait 2; hit Enemy1 10; wait 0.1");
		Assert.Equal("Remaining Enemies : 1/ 7", Text("RemainingEnemies"));
		Assert.Equal("1234", Text("Cash"));
		Assert.NotNull(Find("LevelImage5"));
		Run("wait 0.9; press Win");
		// Play time is 0.1 + 2 + 0.1 + 0.9 = 3.1 s, shown as 3.
		Assert.Equal("Time Elapsed: 3 sec", Text("TimeText"));
	}

	[Fact]
	public void StartResetsTheCountersAndShowsTheCarControls()
	{
		// Stale values first, so the asserts show that Start resets them.
		GamePlayUIController.isCarSelected = false;
		HurdleDetection.health = 5;
		EnemyRobotScript.enemyDead = 3;
		Play(1);
		Assert.True(GamePlayUIController.isCarSelected);
		Assert.Equal(100, HurdleDetection.health);
		Assert.Equal(0, EnemyRobotScript.enemyDead);
		// At 0.4 s after the load the game controls show; at 0.7 s the car controls too.
		Run("wait 0.3");
		Assert.NotNull(Find("GameControls"));
		Assert.Null(Find("CarControls"));
		Run("wait 0.3");
		Assert.NotNull(Find("CarControls"));
		Assert.Null(Find("RoboControls"));
		Run("press HideControls");
		Assert.Null(Find("GameControls") ?? Find("CarControls") ?? Find("RoboControls"));
		Assert.False(Find("PlayerCar").GetComponent<AudioSource>().enabled);
	}

	[Fact]
	public void AnEnemyInRangeFacesThePlayerAndShootsEachSecond()
	{
		Play(2, "wait 1");
		var near = Find("Enemy1");
		var far = Find("Enemy4");
		Assert.Equal("paused", near.GetComponent<hoMove>().state);
		Assert.False(near.GetComponent<Animator>().enabled);
		Assert.Equal("shoot", near.GetComponent<Animator>().state);
		// Level 2 puts the car at (300, 0, 10) and Enemy1 at (300, 0, 30), so facing the car is
		// (0, 0, -1).
		Assert.Equal("(0, 0, -1)", near.transform.forward.ToString());
		var bullet = Find("Robobullet(Clone)");
		Assert.Equal(near.transform.position, bullet.transform.position);
		// The bullet flies along the enemy's forward at its speed of 20: (0, 0, -20).
		Assert.Equal((near.transform.forward * 20).ToString(), bullet.GetComponent<Rigidbody>().velocity.ToString());
		Assert.Equal("moving", far.GetComponent<hoMove>().state);
		Assert.Equal("walk", far.GetComponent<Animator>().state);

		var robot = near.GetComponent<EnemyRobotScript>().PlayerRobot;
		// With the car inactive the robot is the player; standing 10 units along +x from Enemy4 it
		// turns that enemy to (1, 0, 0), while Enemy1, about 47 units from it, moves again.
		robot.transform.position = far.transform.position + new Vector3(10, 0, 0);
		robot.SetActive(true);
		Find("PlayerCar").SetActive(false);
		Run("wait 0.1");
		Assert.Equal("paused", far.GetComponent<hoMove>().state);
		Assert.Equal("(1, 0, 0)", far.transform.forward.ToString());
		Assert.Equal("moving", near.GetComponent<hoMove>().state);
	}

	[Fact]
	public void TenHitsKillAnEnemyOnceAndItGoesTwoSecondsLater()
	{
		Play(1, "hit Enemy1 9; wait 0.1");
		var enemy = Find("Enemy1");
		// Nine of ten hits leave a tenth of the bar, checked to 3 decimals.
		Assert.Equal(0.1f, enemy.GetComponent<EnemyRobotScript>().roboHealthbar.fillAmount, 3);
		Assert.Equal(0, EnemyRobotScript.enemyDead);
		// The three hits after the death must not count it again, so enemyDead stays 1.
		Run("hit Enemy1; wait 0.1; hit Enemy1 3; wait 0.1");
		Assert.Equal("death3", enemy.GetComponent<Animator>().state);
		Assert.Equal("stopped", enemy.GetComponent<hoMove>().state);
		Assert.False(enemy.GetComponent<MapMarker>().isActive);
		Assert.NotNull(Find("Explosion"));
		Assert.Equal(1, EnemyRobotScript.enemyDead);
		Assert.Equal(1, PlayerPrefs.GetInt("RoboDead"));
		// 1.9 s after the tenth hit the enemy is still active; at 2.1 s it is not.
		Run("wait 1.7");
		Assert.True(enemy.activeSelf);
		Run("wait 0.2");
		Assert.False(enemy.activeSelf);
	}

	[Fact]
	public void KillsAreCountedByTag()
	{
		// By the tag cycle Enemy2 is an EnemyCar and Enemy3 a Shark.
		Play(1, "hit Enemy2 10; hit Enemy3 10; wait 0.1");
		Assert.Equal(0, PlayerPrefs.GetInt("RoboDead"));
		Assert.Equal(1, PlayerPrefs.GetInt("CarDead"));
		Assert.Equal(1, PlayerPrefs.GetInt("SharkDead"));
	}

	[Fact]
	public void KillingTheTargetWinsTheLevel()
	{
		// These prefs put the totals one win short: 9800 + 200 cash gives 10000, and SharkDead
		// rises to 201.
		Run("pref LevelOpen 1; pref TotalCash 9800; pref SharkDead 200");
		Play(1, "hit Enemy1 10; hit Enemy2 10; hit Enemy3 10; hit Enemy4 10; wait 2.1");
		AssertEnded("win");
		Assert.Equal(10000, PlayerPrefs.GetInt("TotalCash"));
		Assert.Equal(200, PlayerPrefs.GetInt("LevelCash"));
		Assert.Equal(2, PlayerPrefs.GetInt("LevelOpen"));
		Assert.Equal("Points Earned: 200", Text("PointsText"));
		Assert.Equal("Time Elapsed: 2 sec", Text("TimeText"));
		var gp = Find("GameController").GetComponent<GooglePlugin>();
		// After these hits the kill prefs are RoboDead 2, CarDead 1 and SharkDead 201.
		Assert.Equal(2 + 1 + 201, gp.bestScore);
		Assert.Equal(new[] { 2, 5 }, gp.achievements);
		Assert.Equal(0, EnemyRobotScript.enemyDead);
	}

	[Fact]
	public void EachLevelWinsAtItsKillTargetAndNotOneBelow()
	{
		int[] targets = { 4, 5, 6, 7, 7, 8, 8, 9, 9, 10 };
		for (int level = 1; level <= 10; level++)
		{
			Play(level);
			Assert.Equal($"Remaining Enemies : 0/ {targets[level - 1]}", Text("RemainingEnemies"));
			EnemyRobotScript.enemyDead = targets[level - 1] - 1;
			Run("press CheckWin");
			Assert.Null(Find("WinPanel"));
			EnemyRobotScript.enemyDead++;
			Run("press CheckWin");
			Assert.NotNull(Find("WinPanel"));
		}
	}

	[Fact]
	public void AchievementsFormOneChainBesideTheSharkOne()
	{
		// Each text follows "pref ", and its "; pref" splits it into further pref commands.
		var cases = new[] { ("LevelOpen 9; pref TotalCash 9800; pref CarDead 200", 1), ("CarDead 200; pref RoboDead 200", 3), ("RoboDead 200", 4) };
		foreach (var (prefs, achievement) in cases)
		{
			PlayerPrefs.DeleteAll();
			Run("pref " + prefs);
			Play(9, "press Win");
			Assert.Equal(new[] { achievement }, Find("GameController").GetComponent<GooglePlugin>().achievements);
		}
	}

	[Fact]
	public void LevelOpenRisesOnlyWhenTheNewestLevelIsWon()
	{
		// Winning level 3 with level 5 open leaves LevelOpen at 5; with 3 open it rises to 4.
		Run("pref LevelOpen 5");
		Play(3, "press Win");
		Assert.Equal(5, PlayerPrefs.GetInt("LevelOpen"));
		Run("pref LevelOpen 3");
		Play(3, "press Win; wait 0.1; press OnButtonNextLevel");
		Assert.Equal(4, PlayerPrefs.GetInt("LevelOpen"));
	}

	[Fact]
	public void FailShowsTheFailPanelAfterASecond()
	{
		Play(1, "press CallFail; wait 0.9");
		Assert.Null(Find("FailPanel"));
		Run("wait 0.2");
		Assert.Equal("Mission Failed", Text("FailText"));
		AssertEnded("fail");
	}

	[Fact]
	public void CrashShowsTheCrashPanel()
	{
		Play(1, "wait 1; press Crashed");
		Assert.NotNull(Find("CrashPanel"));
		AssertEnded("fail");
	}

	[Fact]
	public void PauseFreezesTheLevelAndResumeUndoesIt()
	{
		Play(1, "wait 1; press OnButtonPause");
		Assert.Equal(0, Time.timeScale);
		Assert.NotNull(Find("PausePanel"));
		// The ?? chain is null only when both objects are hidden.
		Assert.Null(Find("MiniMap") ?? Find("GameControls"));
		Assert.True(MoPubAds.bannerShown);
		Run("press OnButtonResumeLevel; wait 0.7");
		Assert.Equal(1, Time.timeScale);
		Assert.Null(Find("PausePanel"));
		Assert.NotNull(Find("MiniMap"));
		Assert.NotNull(Find("CarControls"));
		Assert.False(MoPubAds.bannerShown);
	}

	[Fact]
	public void FrozenTimeHoldsWaitsStillUntilResumeOrNextLevel()
	{
		foreach (var freeze in new[] { "Win", "Failed Lost", "Crashed", "OnButtonPause" })
		{
			// A one-second text outlives two seconds of waiting: with timeScale 0 each frame adds
			// no time, so its WaitForSeconds never elapses; "Failed Lost" passes "Lost" to Failed.
			Play(1, $"press ShowInsText Go 1; press {freeze}; wait 2");
			Assert.Equal("Go", Text("InsText"));
		}
		// Only the last, paused scene is left; resuming lets its time run again.
		Run("press OnButtonResumeLevel; wait 1.1");
		Assert.Null(Find("InsText"));
		Play(1, "press Win; press OnButtonNextLevel");
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void NextLevelBriefsTheNextOneUntilTheLast()
	{
		Run("pref LevelOpen 4");
		Play(4, "hit Enemy1 10; wait 0.1; press OnButtonPause");
		var pause = Find("PausePanel");
		Run("press OnButtonNextLevel");
		Assert.Equal(5, PlayerPrefs.GetInt("LevelOpen"));
		Assert.Equal(5, PlayerPrefs.GetInt("LevelNo"));
		Assert.False(pause.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, EnemyRobotScript.enemyDead);
		Assert.Equal("Objective_Scene", Application.loadedLevelName);
		// After the last level the next button goes to level selection and leaves LevelNo at 10.
		Play(10, "wait 0.1; press Win; press OnButtonNextLevel");
		Assert.Equal("Level_Selection", Application.loadedLevelName);
		Assert.Equal(10, PlayerPrefs.GetInt("LevelNo"));
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void RestartBriefsTheLevelAgain()
	{
		Play(2, "hit Enemy1 10; wait 0.1; press OnButtonRestartLevel");
		Assert.Equal("Objective_Scene", Application.loadedLevelName);
		Assert.Equal(0, EnemyRobotScript.enemyDead);
		Assert.Equal(1, MoPubAds.interstitialsAsked);
	}

	[Fact]
	public void MainMenuLoadsWithTimeRunning()
	{
		Play(1, "press OnButtonPause; press OnButtonMainMenu");
		Assert.Equal("Main_Menu", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void ResetTurnsTheCarByTheUisRotationComponents()
	{
		Play(1);
		var ui = Find("UI").transform;
		ui.localRotation = Quaternion.Euler(40, 60, 10);
		Run("press OnBtnReset");
		// The expected value passes the quaternion's raw x and y components to Euler as degrees.
		Assert.Equal(Quaternion.Euler(ui.localRotation.x, ui.localRotation.y, 0), Find("PlayerCar").transform.localRotation);
	}

	[Fact]
	public void HeadlightsSwitchOnThenOff()
	{
		Play(1, "press OnBtnLightPress");
		Assert.NotNull(Find("Headlights"));
		Run("press OnBtnLightPress");
		Assert.Null(Find("Headlights"));
	}

	[Fact]
	public void InstructionTextShowsForItsSeconds()
	{
		Play(1, "press ShowInsText Go 1.5; wait 1.4");
		var text = Find("InsText");
		Assert.Equal("Go", Text("InsText"));
		Run("wait 0.2");
		Assert.False(text.activeSelf);
		Assert.Equal("", text.GetComponent<Text>().text);
	}

	[Fact]
	public void HealthBarFacesTheWayTheCameraFaces()
	{
		Play(1);
		var cam = Find("Main Camera").transform;
		// After Euler(20, 70, 0) the camera's forward and up must reappear on the health bar.
		cam.rotation = Quaternion.Euler(20, 70, 0);
		Run("wait 0.1");
		var bar = Find("HealthBar").transform;
		Assert.Equal(cam.forward.ToString(), bar.forward.ToString());
		Assert.Equal((cam.rotation * Vector3.up).ToString(), (bar.rotation * Vector3.up).ToString());
	}
}
