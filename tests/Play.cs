using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the console host as a player does, and reads what the screen shows.</summary>
static class Play
{
	public static void Start(string scene) => Host.Start(scene);

	public static void Lines(params string[] lines)
	{
		foreach (string line in lines)
		{
			Host.Run(line);
		}
	}

	public static GameObject Find(string name) => Engine.SceneObjects().First(g => g.name == name);

	public static string Text(string name) => Find(name).GetComponent<Text>().text;

	public static T Script<T>() where T : Component => (T)Object.FindObjectsOfType(typeof(T)).First();

	public static bool Shown(string name) => Engine.SceneObjects().Any(g => g.name == name && g.activeInHierarchy);

	/// <summary>Runs frames until the condition holds, at most cap frames.</summary>
	public static bool RunUntil(System.Func<bool> done, int cap)
	{
		for (int i = 0; i < cap && !done(); i++)
		{
			Host.Frames(1);
		}
		return done();
	}

	public static object Field(object target, string name) => target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(target);

	/// <summary>A new game in the Office with one robot bought and selected.</summary>
	public static Fighter OfficeWithRobot()
	{
		Start("MainMenu");
		Lines("click NewGame", "click BuyRobot", "select 0");
		return GameState.myRobot.GetComponent<Fighter>();
	}
}
