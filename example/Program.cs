// The start: it does Unity's part for the game's scripts and no more. It fills the engine stand-in's scene table,
// builds each scene's objects with the scripts' fields set as the inspector would, runs frames of 1/30 s and takes
// a player's actions as commands, one a line on standard input.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Apart from playerBullet, the state a session acts on lives in the engine's static lists, so
/// objects, prefs and time carry over from one Run call to the next until a load replaces the
/// scene.
/// </summary>
public static class Example
{
	/// <summary>
	/// Set each time Game_Play is built and cloned by Hit; it is null until that scene has been
	/// built once, so a hit before then ends in an error line.
	/// </summary>
	static GameObject playerBullet;

	static void Main() => Run(Console.In, Console.Out);

	public static void Run(TextReader input, TextWriter output)
	{
		// Invariant culture makes float.Parse read "0.1" with a dot and makes every printed number
		// use dots, whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// The table is static, so it is rebuilt on each Run; the order of adds fixes each scene's
		// index, Main_Menu 0 to Game_Play 3, which LoadLevel by number and loadedLevelName rely
		// on.
		Engine.scenes.Clear();
		Engine.scenes.Add(("Main_Menu", () => { }));
		Engine.scenes.Add(("Level_Selection", () => { }));
		Engine.scenes.Add(("Objective_Scene", BuildObjectiveScene));
		Engine.scenes.Add(("Game_Play", BuildGamePlay));
		for (string line; (line = input.ReadLine()) != null;)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				if (words.Length > 0)
					output.Write(Command(words[0], words.Skip(1).ToArray()));
			}
			catch (Exception e)
			{
				// Reflection wraps a script's exception in TargetInvocationException, so the inner
				// message is printed when there is one; the loop then goes on with the next line.
				output.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
			// Ending a frame after every line, failed or not, makes a load asked for by load or by
			// a pressed button happen before the next command, and runs due destroys; "load
			// Game_Play" builds the scene here.
			Engine.EndFrame();
		}
	}

	static string Command(string verb, string[] args)
	{
		switch (verb)
		{
			case "pref":
				PlayerPrefs.SetInt(args[0], int.Parse(args[1]));
				return "";
			case "load":
				Application.LoadLevel(args[0]);
				return "";
			case "wait":
				// Seconds become whole 1/30 s frames: "wait 0.1" runs 3 frames, "wait 2.8" runs
				// 84, and zero or a negative time runs none; Engine.Frame scales each by
				// Time.timeScale.
				for (int i = (int)Math.Round(float.Parse(args[0]) * 30); i > 0; i--)
					Engine.Frame(1 / 30f);
				return "";
			case "press":
				return Press(args[0], args.Skip(1).ToArray());
			case "hit":
				var target = Find(args[0]);
				// The count is optional: "hit Enemy1 10" hits ten times, "hit Enemy1" once.
				for (int i = args.Length > 1 ? int.Parse(args[1]) : 1; i > 0; i--)
					Hit(target);
				return "";
			case "show":
				if (args.Length > 0)
					return Show(Find(string.Join(" ", args)), "");
				return "scene " + Application.loadedLevelName + ", timeScale " + Time.timeScale
					+ "\nprefs " + string.Join(" ", PlayerPrefs.ints.Select(p => p.Key + "=" + p.Value))
					+ "\nads banner " + MoPubAds.bannerShown + ", interstitials asked " + MoPubAds.interstitialsAsked + "\n"
					+ string.Concat(Engine.objects.Where(g => g.transform.parent == null).Select(g => Show(g, "")));
		}
		return "not a command: " + verb + "\n";
	}

	/// <summary>
	/// GameObject.Find matches only active objects, so an inactive one also gives this error.
	/// </summary>
	static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);

	// Calls the public method of the first script that has it, as a button or another script would.
	static string Press(string method, string[] args)
	{
		// The snapshot lets the called method create or remove objects; scripts are tried in
		// object creation order, then component order, and the first whose type has the method
		// wins.
		foreach (var m in Engine.objects.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>()))
		{
			var mi = m.GetType().GetMethod(method);
			if (mi == null)
				continue;
			var types = mi.GetParameters().Select(p => p.ParameterType).ToArray();
			// Each word is converted to its parameter's type: "press ShowInsText Go 1.5" passes
			// "Go" and 1.5f; too few words make Invoke throw, too many overrun types, and both end
			// as error lines.
			mi.Invoke(m, args.Select((a, i) => Convert.ChangeType(a, types[i])).ToArray());
			return "";
		}
		return "no script has " + method + "\n";
	}

	// A player bullet that reaches the target: both get OnCollisionEnter with one contact point.
	static void Hit(GameObject target)
	{
		var at = target.transform.position;
		var bullet = (GameObject)UnityEngine.Object.Instantiate(playerBullet, at, Quaternion.identity);
		var contacts = new[] { new ContactPoint { point = at } };
		// The target is told first, then the bullet, each given the other as the collided object
		// and sharing the one contact at the target's position.
		target.SendMessage("OnCollisionEnter", new Collision { gameObject = bullet, contacts = contacts });
		bullet.SendMessage("OnCollisionEnter", new Collision { gameObject = target, contacts = contacts });
	}

	static string Show(GameObject g, string indent)
	{
		if (!g.activeInHierarchy)
			return "";
		var t = g.transform;
		var s = indent + g.name + (g.tag == "Untagged" ? "" : " [" + g.tag + "]");
		// Position and rotation are printed only when they differ from the origin and the
		// identity, as in "PlayerCar [PlayerVan] at (300, 0, 10) ...".
		if (!t.position.Equals(default(Vector3)) || !t.rotation.Equals(Quaternion.identity))
			s += " at " + t.position + " " + t.rotation;
		foreach (var c in g.components)
		{
			s += " | " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " off" : "");
			// Only components whose type is in the assembly that defines GameObject list their
			// values; DeclaredOnly leaves out inherited members such as enabled, which shows as "
			// off" instead.
			if (c.GetType().Assembly == typeof(GameObject).Assembly)
				foreach (var m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					if (m is FieldInfo || m is PropertyInfo)
						s += " " + m.Name + "=" + Value(m is FieldInfo f ? f.GetValue(c) : ((PropertyInfo)m).GetValue(c));
		}
		s += "\n";
		// Each level of children is indented two more spaces, so Level2 under LevelObjects prints
		// as "  Level2".
		for (int i = 0; i < t.childCount; i++)
			s += Show(t.GetChild(i).gameObject, indent + "  ");
		return s;
	}

	/// <summary>
	/// Case order matters: string precedes IEnumerable because a string is a sequence of chars, and
	/// Component precedes Object so a component prints its owner's name; escaping keeps multi-line
	/// text on one output line.
	/// </summary>
	static string Value(object v) => v switch
	{
		null => "null",
		string s => "\"" + s.Replace("\r", "\\r").Replace("\n", "\\n") + "\"",
		Component c => c.gameObject.name,
		UnityEngine.Object o => o.name,
		float f => f.ToString("0.##"),
		IEnumerable e => string.Join(",", e.Cast<object>()),
		_ => v.ToString()
	};

	static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		var g = new GameObject(name);
		if (parent != null)
		{
			g.transform.parent = parent.transform;
			// The parent setter keeps the world position, the origin for a new object, so this
			// moves the child onto its parent with a zero local offset; its world rotation stays
			// the identity.
			g.transform.position = parent.transform.position;
		}
		// During a scene build Wake returns early, so Awake waits until EndFrame has built the
		// whole scene.
		g.SetActive(active);
		return g;
	}

	static Text Label(string name, GameObject parent, bool active = true) => Make(name, parent, active).AddComponent<Text>();

	/// <summary>
	/// A template for Instantiate: it gets its tag and components like a scene object, then leaves
	/// the object list so it is never updated, found or shown.
	/// </summary>
	static GameObject Prefab(string name, string tag, GameObject spark)
	{
		var g = Make(name);
		g.tag = tag;
		g.AddComponent<Rigidbody>();
		g.AddComponent<DestroyBullet>().spark = spark;
		Engine.objects.Remove(g);
		return g;
	}

	static void BuildObjectiveScene()
	{
		var cam = Make("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<SmoothFollow>();
		var anim = Make("AnimScene").AddComponent<AnimSceneController>();
		anim.gameObject.AddComponent<AudioSource>();
		anim.clip = new AudioClip("typing");
		anim.btnPress = new AudioClip("button");
		var canvas = Make("Canvas");
		anim.missionPanel = Make("MissionPanel", canvas, false);
		anim.missionText = Label("MissionText", anim.missionPanel, false);
		anim.fadePanel = Make("FadePanel", canvas, false);
		anim.fadePanel.AddComponent<Image>().color = new Color(0, 0, 0, 0);
		anim.loadingPanel = Make("LoadingPanel", canvas, false);
		Make("CameraTarget").AddComponent<CameraTarget>().targets = new[] { Make("Robot1"), Make("Robot2") };
	}

	static void BuildGamePlay()
	{
		var cam = Make("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		var controller = Make("GameController");
		controller.tag = "GameController";
		var gpc = controller.AddComponent<GamePlayController>();
		gpc.gp = controller.AddComponent<GooglePlugin>();
		gpc.mainCamAudio = cam.AddComponent<AudioSource>();
		gpc.winSound = new AudioClip("win");
		gpc.failSound = new AudioClip("fail");
		var car = gpc.PlayerCar = Make("PlayerCar");
		car.tag = "PlayerVan";
		car.AddComponent<AudioSource>();
		Make("Headlights", car, false);
		var robot = Make("PlayerRobot", null, false);

		var spark = Make("Spark");
		Engine.objects.Remove(spark);
		var robobullet = Prefab("Robobullet", "EnemyBullet", spark);
		playerBullet = Prefab("PlayerBullet", "PlayerBullet", spark);
		var positions = Make("Positions");
		gpc.positions = new GameObject[10];
		gpc.levelObjects = Make("LevelObjects");
		string[] tags = { "Robot", "EnemyCar", "Shark" };
		// Position i stands at (100 + 200i, 0, 10i) turned 18 + 36i degrees about y: Position2 is
		// at (300, 0, 10) turned 54 degrees.
		for (int i = 0; i < 10; i++)
		{
			var p = gpc.positions[i] = Make("Position" + (i + 1), positions);
			p.transform.position = new Vector3(100 + i * 200, 0, i * 10);
			p.transform.rotation = Quaternion.Euler(0, 18 + i * 36, 0);
			// Each level starts inactive, so its enemies get no Start or Update until it is
			// activated.
			var level = Make("Level" + (i + 1), gpc.levelObjects, false);
			for (int j = 0; j < 10; j++)
			{
				// The first three stand within 30 units of the level's position, the others farther.
				var e = Make("Enemy" + (j + 1), level);
				// Tags cycle Robot, EnemyCar, Shark: Enemy1 and Enemy4 are robots, Enemy2 a car,
				// Enemy3 a shark.
				e.tag = tags[j % 3];
				// The offset is in world axes, not the position's turn: Enemy4 (j = 3) stands at
				// +(15, 0, 70), about 71.6 units away.
				e.transform.position = p.transform.position + new Vector3(j * 5, 0, j < 3 ? 20 : 40 + j * 10);
				e.AddComponent<MapMarker>();
				e.AddComponent<hoMove>();
				e.AddComponent<Animator>();
				var enemy = e.AddComponent<EnemyRobotScript>();
				enemy.speed = 20;
				enemy.Robobullet = robobullet;
				enemy.PlayerCar = car;
				enemy.PlayerRobot = robot;
				enemy.target = car.transform;
				Make("Explosion", e, false);
				var bar = Make("HealthBar", e);
				enemy.roboHealthbar = bar.AddComponent<Image>();
				bar.AddComponent<CameraFacingBillBoard>();
				enemy.RobobulletSpawn = Make("BulletSpawn", e).transform;
			}
		}

		var canvas = Make("Canvas");
		var ui = gpc.gpuiScript = Make("UI", canvas).AddComponent<GamePlayUIController>();
		ui.gameObject.AddComponent<AudioSource>();
		ui.tc = ui.gameObject.AddComponent<TimeController>();
		ui.btnPress = new AudioClip("button");
		ui.gpc = gpc;
		ui.Car = car;
		// Order matters: child 1 is FailPanel and child 2 WinPanel, which the labels below hang
		// on.
		var panels = ui.allPanels = gpc.allPanels = Make("AllPanels", canvas);
		foreach (var name in new[] { "PausePanel", "FailPanel", "WinPanel", "Panel3", "Panel4", "CrashPanel" })
			Make(name, panels, false);
		gpc.failText = Label("FailText", panels.transform.GetChild(1).gameObject);
		gpc.pointsText = Label("PointsText", panels.transform.GetChild(2).gameObject);
		gpc.timeText = Label("TimeText", panels.transform.GetChild(2).gameObject);
		ui.gameControls = Make("GameControls", canvas, false);
		ui.carControls = Make("CarControls", canvas, false);
		ui.roboControls = Make("RoboControls", canvas, false);
		ui.miniMapObjs = Make("MiniMap", canvas);
		ui.lvlsImages = Make("LevelImages", canvas);
		for (int i = 1; i <= 10; i++)
			Make("LevelImage" + i, ui.lvlsImages, false);
		gpc.remainiingEnemies = Label("RemainingEnemies", canvas);
		ui.insText = Label("InsText", canvas, false);
		ui.cashText = Label("Cash", canvas);
	}
}
