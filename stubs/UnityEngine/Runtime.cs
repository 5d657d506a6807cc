// Stand-in for Unity's engine: time, input, logging, application, sound, materials, cameras and
// the UI types. Plain: Debug.Log writes to standard error; nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		/// <summary>One fixed step times timeScale.</summary>
		public static float deltaTime => fixedDeltaTime * timeScale;
	}

	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>What the host last set for the axis.</summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
	}

	public static class Application
	{
		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(string name) => Engine.pendingLevel = name;

		public static void Quit() => Engine.quitRequested = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void ClearDeveloperConsole()
		{
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
		}
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		Material instance;

		/// <summary>The first read gives a copy of sharedMaterial named "NAME (Instance)".</summary>
		public Material material
		{
			get
			{
				if (instance == null)
				{
					instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
					sharedMaterial = instance;
				}
				return instance;
			}
			set
			{
				sharedMaterial = value;
				instance = null;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		public Shader replacementShader { get; private set; }

		public void SetReplacementShader(Shader shader, string replacementTag) => replacementShader = shader;
	}

	public class RectTransform : Transform
	{
		public Vector2 offsetMin;
		public Vector2 offsetMax;

		/// <summary>With both anchors at one point, the rectangle spans the two offsets.</summary>
		public Rect rect => new Rect(0f, 0f, offsetMax.x - offsetMin.x, offsetMax.y - offsetMin.y);
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Toggle : Behaviour
	{
		public bool isOn;
	}

	public class Slider : Behaviour
	{
		public float minValue;
		public float maxValue = 1f;
		float current;

		/// <summary>Kept within minValue and maxValue.</summary>
		public float value
		{
			get => current;
			set => current = Math.Min(maxValue, Math.Max(minValue, value));
		}
	}
}
