using System;

/// <summary>Starts in MainMenu, or in the scene named as the argument, and reads one command a line.</summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Host.Start(args.Length > 0 ? args[0] : "MainMenu");
		Console.WriteLine(Host.Screen());
		string line;
		while (!UnityEngine.Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			try
			{
				Host.Run(line);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException)
			{
				Console.WriteLine("lines: click METHOD, select N, focus N, key AXIS VALUE, run N, scene NAME, quit");
				continue;
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				// As in Unity, a button's exception is logged and the game goes on.
				Console.Error.WriteLine(e.InnerException);
			}
			if (!UnityEngine.Engine.quitRequested)
			{
				Console.WriteLine(Host.Screen());
			}
		}
	}
}
