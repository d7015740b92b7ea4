/*
 * Starts the game from the command line and drives it from standard input: the arguments set the
 * mobile mode, the display count and the save folder, the locale sets the system language, and
 * after about half a second of frames the scene is described once. Each typed command then becomes
 * pointer, key or axis input, followed by 0.1 s of frames (3 at 30 frames a second) and a fresh
 * description; lines that are unknown or lack values print a message and skip both.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: the game reads the user's pointer and keys as typed lines and prints what it shows
/// after each of them.
/// </summary>
public static class Program
{
	/// <summary>
	/// Invariant culture, so "0.5" reads the same on any locale; a bad number throws the
	/// FormatException that the command loop catches.
	/// </summary>
	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	public static int Main(string[] args)
	{
		bool mobile = Array.IndexOf(args, "--mobile") >= 0;
		string folder = null;
		for (int i = 0; i < args.Length; i++)
		{
			// The displays of the machine the player stands for, each as the stand-in's one.
			if ("--displays" == args[i] && i + 1 < args.Length)
			{
				// The count is the next argument; the index steps past it so that it is not read
				// as the folder.
				Display.displays = new Display[int.Parse(args[++i])];
				for (int d = 0; d < Display.displays.Length; d++)
					Display.displays[d] = new Display(1920, 1080);
			}
			else if (!args[i].StartsWith("--"))
				folder = args[i];
		}
		if (null == folder)
			folder = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config"), "unity3d"), "adventure");

		// The system language, as the Unity player reads it from the user's locale.
		string system = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		Application.systemLanguage = "ru" == system ? SystemLanguage.Russian : "en" == system || "iv" == system ? SystemLanguage.English : SystemLanguage.Unknown;
		Host.Start(folder, mobile);
		Host.Frames(0.5f);
		System.Console.WriteLine(Host.Describe());

		string line;
		while (!Player.QuitRequested && null != (line = System.Console.ReadLine()))
		{
			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			try
			{
				switch (words[0])
				{
				case "tap":
					// Everything after "tap" is the path, so paths with spaces work.
					if (!Host.Tap(line.Substring(line.IndexOf("tap") + 3).Trim()))
						System.Console.WriteLine("nothing shown at that path");
					break;
				case "tapat":
					Host.TapAt(new Vector2(Number(words[1]), Number(words[2])));
					break;
				case "right":
					Host.TapAt(new Vector2(Number(words[1]), Number(words[2])), "Mouse1");
					break;
				case "move":
					Host.Move(new Vector2(Number(words[1]), Number(words[2])));
					break;
				case "key":
					Host.Key(words[1]);
					break;
				case "axis":
					Input.SetAxis(words[1], Number(words[2]));
					break;
				case "wait":
					Host.Frames(Number(words[1]));
					break;
				case "quit":
					return 0;
				default:
					System.Console.WriteLine("lines: tap PATH | tapat X Y | right X Y | move X Y | key NAME | axis NAME VALUE | wait SECONDS | quit");
					// Skips the frames and the description below.
					continue;
				}
			}
			catch (IndexOutOfRangeException)
			{
				System.Console.WriteLine("missing a value");
				continue;
			}
			catch (FormatException)
			{
				System.Console.WriteLine("not a number");
				continue;
			}
			Host.Frames(0.1f);
			System.Console.WriteLine(Host.Describe());
		}
		return 0;
	}
}
