using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads scenes, runs frames and turns typed lines into the clicks,
/// toggles and keys that Unity's UI and input would deliver.
/// </summary>
public static class Host
{
	public static void Start(string scene)
	{
		Engine.Reset();
		Engine.SceneBuilder = Scenes.Build;
		Load(scene);
	}

	static void Load(string scene)
	{
		Engine.Load(scene);
		Frames(1);
	}

	/// <summary>Runs frames; a frame that loads a scene is followed by one more, so its Start runs.</summary>
	public static void Frames(int count)
	{
		for (int i = 0; i < count && !Engine.quitRequested; i++)
		{
			while (Engine.Frame() && !Engine.quitRequested)
			{
			}
		}
	}

	public static void Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string argument = words.Length > 1 ? words[1] : null;
		switch (words.FirstOrDefault())
		{
		case "click":
			Click(argument);
			break;
		case "select":
			Select(int.Parse(argument));
			break;
		case "focus":
			Focus(int.Parse(argument));
			break;
		case "key":
			Engine.SetAxis(argument, float.Parse(words.ElementAtOrDefault(2), CultureInfo.InvariantCulture));
			break;
		case "run":
			Frames(int.Parse(argument));
			return;
		case "scene":
			Load(argument);
			return;
		case "quit":
			Application.Quit();
			return;
		default:
			throw new FormatException(line);
		}
		Frames(1);
	}

	/// <summary>A button: calls the public method on the scene's script that has it.</summary>
	static void Click(string method)
	{
		foreach (MonoBehaviour script in Engine.SceneObjects().SelectMany(g => g.GetComponents(typeof(MonoBehaviour))))
		{
			MethodInfo found = script.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
			if (found != null)
			{
				found.Invoke(script, null);
				return;
			}
		}
		throw new ArgumentException("no button " + method);
	}

	static OfficeMenu Office() => (OfficeMenu)UnityEngine.Object.FindObjectsOfType(typeof(OfficeMenu)).FirstOrDefault()
		?? throw new ArgumentException("not in the Office");

	/// <summary>Turns team toggle n on and the others off, and hands that button to SelectTeamMember.</summary>
	static void Select(int n)
	{
		OfficeMenu office = Office();
		Transform panel = office.teamPanel.transform;
		if (n < 0 || n >= panel.childCount)
		{
			throw new ArgumentException("no team button " + n);
		}
		TurnOn(panel, n);
		office.SelectTeamMember(panel.GetChild(n).gameObject);
	}

	/// <summary>Turns training-focus toggle n on and the others off; -1 turns all off.</summary>
	static void Focus(int n)
	{
		TurnOn(Office().trainingFocusPanel.transform, n);
	}

	static void TurnOn(Transform panel, int n)
	{
		for (int i = 0; i < panel.childCount; i++)
		{
			panel.GetChild(i).GetComponent<Toggle>().isOn = i == n;
		}
	}

	/// <summary>
	/// Each active Text by object name, each Slider, rigidbody, rect and fighter's health, and the
	/// panels shown.
	/// </summary>
	public static string Screen()
	{
		StringBuilder screen = new StringBuilder($"== {Engine.loadedLevel} ==\n");
		GameObject[] shown = Engine.SceneObjects().Where(g => g.activeInHierarchy).ToArray();
		foreach (GameObject gameObject in shown)
		{
			foreach (Component component in gameObject.GetComponents(typeof(Component)))
			{
				string value = component switch
				{
					Text text => text.text.Replace("\n", " | "),
					Slider slider => slider.value.ToString("F2", CultureInfo.InvariantCulture),
					Rigidbody body => body.transform.position.ToString(),
					RectTransform rect => $"{rect.offsetMin} to {rect.offsetMax}",
					MonoBehaviour fighter when fighter.GetType().Name == "Fighter" => "health " + Convert.ToDouble(UnityScript.Lang.UnityRuntimeServices.GetProperty(fighter, "health")).ToString("F2", CultureInfo.InvariantCulture),
					_ => null
				};
				if (value != null)
				{
					screen.AppendLine($"{Path(gameObject.transform)}: {value}");
				}
			}
		}
		screen.Append("Panels shown: " + string.Join(", ", shown.Where(g => g.name.EndsWith("Panel")).Select(g => g.name)));
		return screen.ToString();
	}

	static string Path(Transform transform) => transform.parent != null && !(transform.GetComponent(typeof(Text)) || transform.GetComponent(typeof(Slider)))
		? Path(transform.parent) + "/" + transform.name : transform.name;
}
