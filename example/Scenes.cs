/*
 * Build maps a scene name to one builder, which creates that scene's GameObjects through Make,
 * Label and Hidden and stores them in the fields of the scene's scripts. Robot assembles every
 * fighter: it lays out three sphere parts and, for the global part script, joins the hands to the
 * body with springs. It then adds the root scripts and seeds Fighter and FighterBrain. The
 * materials last for the whole process, while the robot and team-button prefabs are built on the
 * first Office build and reused by later ones. The Prototype alias lets PrototypeArena name script
 * types that share their names with global ones.
 */
extern alias Prototype;
using System;
using System.Linq;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's objects in code, with the values that their scripts expect, in place of
/// Unity's scene files.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Static, so every build shares these three Material objects: all robot parts render with
	/// robotBody, and the two colour materials are only handed to OfficeMenu.
	/// </summary>
	static readonly Material robotBody = new Material { name = "RobotBody" };
	static readonly Material myRobotColor = new Material { name = "MyRobotColor" };
	static readonly Material opponentRobotColor = new Material { name = "OpponentRobotColor" };
	/// <summary>
	/// Null until the first Office build fills them through ??=; later Office builds reuse the same
	/// objects instead of making new ones.
	/// </summary>
	static GameObject robotPrefab;
	static GameObject teamButtonPrefab;

	public static void Build(string scene)
	{
		switch (scene)
		{
		case "MainMenu": MainMenu(); break;
		case "Office": Office(); break;
		case "Arena": Arena(); break;
		case "Training": Training(); break;
		case "Prototype": PrototypeArena(); break;
		// The switch compares case-sensitively, so a misspelt or unknown name throws instead of
		// leaving an empty scene.
		default: throw new ArgumentException("no scene " + scene);
		}
	}

	/// <summary>
	/// SetParent keeps the world pose, so a new child starts at the world origin rather than at its
	/// parent; callers that need an offset set localPosition afterwards, as Robot does.
	/// </summary>
	static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject gameObject = new GameObject(name, components);
		gameObject.transform.SetParent(parent);
		return gameObject;
	}

	static GameObject Label(string name, Transform parent, string text = "")
	{
		GameObject label = Make(name, parent, typeof(Text));
		label.GetComponent<Text>().text = text;
		return label;
	}

	/// <summary>
	/// Returns its argument so it can wrap Make inline; children of a hidden object are inactive in
	/// the hierarchy too, so GameObject.Find and FindObjectsOfType skip them.
	/// </summary>
	static GameObject Hidden(GameObject gameObject)
	{
		gameObject.SetActive(false);
		return gameObject;
	}

	static void MainMenu()
	{
		Label("Title", null, "Robot fighting manager: click NewGame, click HowToPlay, click Quit");
		GameObject panel = Hidden(Make("HowToPlayPanel", null));
		Label("HowToPlayText", panel.transform, "Buy robots, train them and arrange matches. Matches earn fame, fame earns money. The game ends after 100 days.");
		Make("MainMenu", null, typeof(MainMenu)).GetComponent<MainMenu>().howToPlayPanel = panel;
	}

	static void Office()
	{
		OfficeMenu office = Make("OfficeMenu", null, typeof(OfficeMenu)).GetComponent<OfficeMenu>();
		office.robotSelectorButtonPrefab = teamButtonPrefab ??= TeamButton();
		office.robotPrefab = robotPrefab ??= Engine.Prefab(Robot("Robot", new Vector3(0f, 0.5f, 0f), typeof(global::FighterPart), typeof(UpRight),
			typeof(Fighter), typeof(SimpleFighterAI), typeof(FighterBrain), typeof(AudioSource)));
		office.myRobotColor = myRobotColor;
		office.opponentRobotColor = opponentRobotColor;
		office.teamPanel = Make("TeamPanel", null);
		office.robotStats = Label("RobotStats", null);
		office.mainStats = Label("MainStats", null);
		office.trainingFocusPanel = Make("TrainingFocusPanel", null);
		// The toggles are made in this order, so children 0, 1 and 2 of the panel are Speed,
		// Strength and Toughness.
		foreach (string focus in new[] { "Speed", "Strength", "Toughness" })
		{
			Make(focus + "Focus", office.trainingFocusPanel.transform, typeof(Toggle));
		}
		office.matchButtonText = Label("MatchButtonText", null);
		office.buyButtonText = Label("BuyButtonText", null);
		office.sellButtonText = Label("SellButtonText", null);
		office.trainButtonText = Label("TrainButtonText", null);
		office.waitButtonText = Label("WaitButtonText", null);
		office.gameOverPanel = Hidden(Make("GameOverPanel", null));
		Label("Score", office.gameOverPanel.transform);
	}

	/// <summary>A team toggle; child 1 holds the name Text.</summary>
	static GameObject TeamButton()
	{
		GameObject button = Engine.Prefab(Hidden(Make("TeamButton", null, typeof(Toggle), typeof(RobotSelector))));
		Make("Background", button.transform);
		Label("Label", button.transform);
		return button;
	}

	/// <summary>
	/// A robot: a root tagged fighter, with the body (child 1) and two hands held to it by springs.
	/// Each part has a Rigidbody, a SphereCollider, a FighterPart with initialMass set to its mass,
	/// a MeshRenderer on the RobotBody material and an UpRight.
	/// </summary>
	static GameObject Robot(string name, Vector3 position, Type partScript, Type upRight, params Type[] scripts)
	{
		GameObject robot = Make(name, null);
		robot.tag = "fighter";
		robot.transform.position = position;
		// This order makes RightHand child 0, Body child 1 and LeftHand child 2, which the spring
		// loop's indexes and GetChild(1) depend on; with an unrotated root at (0, 0.5, 0),
		// RightHand sits at (0.75, 0.5, 0.55).
		foreach ((string part, string tag, float x, float z, float mass, float radius) in new[]
		{
			("RightHand", "fighterRightHand", 0.75f, 0.55f, 0.3f, 0.25f),
			("Body", "fighterCenter", 0f, 0f, 1f, 0.5f),
			("LeftHand", "fighterLeftHand", -0.75f, 0.55f, 0.3f, 0.25f),
		})
		{
			GameObject piece = Make(part, robot.transform, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), partScript, upRight);
			piece.tag = tag;
			piece.transform.localPosition = new Vector3(x, 0f, z);
			piece.rigidbody.mass = mass;
			piece.rigidbody.drag = partScript == typeof(global::FighterPart) ? 2f : 0.5f;
			piece.GetComponent<SphereCollider>().radius = radius;
			piece.GetComponent<MeshRenderer>().sharedMaterial = robotBody;
			// Set by name through reflection because the global and Prototype part scripts share
			// no type; SetProperty walks up the base types for a writable property or field called
			// initialMass, coerces the float to its type, and throws MissingMemberException if
			// neither exists.
			RuntimeServices.SetProperty(piece.GetComponent(partScript), "initialMass", mass);
		}
		// The 002 prototype's hands move free of the body.
		foreach (int hand in partScript == typeof(global::FighterPart) ? new[] { 0, 2 } : new int[0])
		{
			// Physics.Step takes the rest length from the distance at the first step: a hand at
			// (±0.75, 0, 0.55) from the body gives √0.865, about 0.93.
			SpringJoint joint = robot.transform.GetChild(hand).gameObject.AddComponent<SpringJoint>();
			joint.connectedBody = robot.transform.GetChild(1).rigidbody;
			joint.spring = 40f;
			joint.damper = 2f;
		}
		foreach (Type script in scripts)
		{
			robot.AddComponent(script);
		}
		// Prototype::Fighter is a different type, so robots built for PrototypeArena skip this
		// block and keep the values their constructor gave them.
		if (robot.GetComponent<Fighter>() is Fighter fighter)
		{
			fighter.rating = GameState.DEFAULTELO;
			fighter.health = 100f;
			fighter.fatigue = 1f;
			fighter.speed = fighter.strength = fighter.toughness = 1f;
			fighter.hitSound = new AudioClip();
		}
		if (robot.GetComponent<FighterBrain>() is FighterBrain brain)
		{
			// Set off in the office and arena robots, where SimpleFighterAI fights.
			brain.enabled = robot.GetComponent<SimpleFighterAI>() == null;
		}
		return robot;
	}

	static GameObject Camera(params Type[] scripts)
	{
		GameObject camera = Make("Main Camera", null, typeof(UnityEngine.Camera), typeof(AudioSource), typeof(MoveCamera), typeof(TransparentCamera));
		camera.GetComponent<TransparentCamera>().replacementShader = new Shader { name = "Transparent" };
		foreach (Type script in scripts)
		{
			camera.AddComponent(script);
		}
		return camera;
	}

	static GameObject Spawn(string name, float x, Quaternion rotation)
	{
		GameObject spawn = Make(name, null);
		spawn.transform.position = new Vector3(x, 0f, 0f);
		spawn.transform.rotation = rotation;
		return spawn;
	}

	static Slider Health(string name)
	{
		Slider slider = Make(name, null, typeof(Slider)).GetComponent<Slider>();
		slider.maxValue = 100f;
		slider.value = 100f;
		return slider;
	}

	static void Arena()
	{
		ArenaHandler handler = Make("ArenaHandler", null, typeof(ArenaHandler)).GetComponent<ArenaHandler>();
		// Each spawn's local +x points away from the centre, so a bigger robot stands further out.
		handler.spawnLeft = Spawn("SpawnLeft", -3f, new Quaternion(0f, 1f, 0f, 0f));
		handler.spawnRight = Spawn("SpawnRight", 3f, Quaternion.identity);
		handler.battleSummaryPanel = Hidden(Make("BattleSummaryPanel", null));
		Label("WinLose", handler.battleSummaryPanel.transform);
		Label("Summary", handler.battleSummaryPanel.transform);
		Label("EndMatchButton", handler.battleSummaryPanel.transform, "click EndMatch");
		ArenaUI ui = Make("ArenaUI", null, typeof(ArenaUI)).GetComponent<ArenaUI>();
		ui.myStats = Label("MyStats", null, "You");
		ui.opponentStats = Label("OpponentStats", null, "Opponent");
		ui.myHealth = Health("MyHealth").gameObject;
		ui.opponentHealth = Health("OpponentHealth").gameObject;
		Camera(typeof(ConsoleTidy));
	}

	static void Training()
	{
		TestArenaHandler handler = Make("TestArenaHandler", null, typeof(TestArenaHandler)).GetComponent<TestArenaHandler>();
		// With no SimpleFighterAI, LeftRobot's FighterBrain stays enabled in Robot; RightRobot
		// gets neither a brain nor MoveRobot.
		handler.leftRobot = TrainingRobot("LeftRobot", -3f, typeof(FighterBrain), typeof(MoveRobot));
		handler.rightRobot = TrainingRobot("RightRobot", 3f);
		Make("Stage", null, typeof(ResetStage));
		Camera();
	}

	/// <summary>The root's kinematic Rigidbody makes ResetStage record it and reset its brain.</summary>
	static GameObject TrainingRobot(string name, float x, params Type[] scripts)
	{
		GameObject robot = Robot(name, new Vector3(x, 0.5f, 0f), typeof(global::FighterPart), typeof(UpRight),
			new[] { typeof(Fighter), typeof(AudioSource), typeof(Rigidbody) }.Concat(scripts).ToArray());
		// Kinematic, so Physics.Step never integrates the root body; the part bodies under it
		// still move on their own.
		robot.rigidbody.isKinematic = true;
		return robot;
	}

	static void PrototypeArena()
	{
		// The bodies are 2.1 apart; FighterA's right hand at x −0.3 and FighterB's left hand at
		// 0.3 are 0.6 apart, more than their radii 0.25 + 0.25, so nothing touches at the start.
		foreach ((string name, float x) in new[] { ("FighterA", -1.05f), ("FighterB", 1.05f) })
		{
			Robot(name, new Vector3(x, 0.5f, 0f), typeof(Prototype::FighterPart), typeof(Prototype::UpRight), typeof(Prototype::Fighter), typeof(Prototype::FighterBrain));
		}
		GameObject ball = Make("Ball", null, typeof(Rigidbody), typeof(SphereCollider), typeof(Prototype::Test));
		ball.transform.position = new Vector3(0f, 0.5f, 8f);
		ball.rigidbody.drag = 1f;
		ball.GetComponent<Prototype::Test>().speed = 10f;
		// Naming RectTransform makes the GameObject constructor use it in place of the plain
		// Transform; the offsets below are 100 by 20 apart for an item and 300 by 40 for the list.
		GameObject item = Engine.Prefab(Make("Item", null, typeof(RectTransform)));
		item.GetComponent<RectTransform>().offsetMin = new Vector2(-50f, -10f);
		item.GetComponent<RectTransform>().offsetMax = new Vector2(50f, 10f);
		GameObject list = Make("List", null, typeof(RectTransform), typeof(Prototype::ScrollableList));
		list.GetComponent<RectTransform>().offsetMin = new Vector2(-150f, -20f);
		list.GetComponent<RectTransform>().offsetMax = new Vector2(150f, 20f);
		Prototype::ScrollableList scrollable = list.GetComponent<Prototype::ScrollableList>();
		scrollable.itemPrefab = item;
		scrollable.itemCount = 10;
		scrollable.columnCount = 3;
	}
}
