// Host example: starts the scene and runs frames at 60 a second, reading commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	const string Help = "commands: frames N | tap X Y | swipe X1 Y1 X2 Y2 [STEPS] | type TEXT | button CAPTION | screen | quit";

	public static int Main(string[] args)
	{
		string endpoint = "http://127.0.0.1:8080/";
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-player-data");
		string component = "your_main";
		int width = 720, height = 1280;
		// Options come in pairs, so i steps by two; the bound keeps args[i + 1] in range, and a
		// last option with no value after it is not read.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
			// A value without a closing slash gets one added.
			case "--endpoint": endpoint = args[i + 1].EndsWith("/") ? args[i + 1] : args[i + 1] + "/"; break;
			case "--data": data = args[i + 1]; break;
			case "--component": component = args[i + 1]; break;
			case "--screen":
				// The size is given as WIDTHxHEIGHT, so "1080x1920" sets width 1080 and height
				// 1920.
				string[] size = args[i + 1].Split('x');
				width = int.Parse(size[0]); height = int.Parse(size[1]);
				break;
			// An unknown option stops start-up with exit code 2.
			default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}

		// The reader thread adds each input line here and the main loop takes them out, so frames
		// keep running while no input is waiting.
		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
			// Marking the queue complete at the end of input lets the main loop see IsCompleted
			// and stop once every line has run.
			commands.CompleteAdding();
		});
		// As a background thread it does not keep the process alive while it is blocked in
		// ReadLine.
		reader.IsBackground = true;
		reader.Start();

		Console.WriteLine(Help);
		Scene.Load(component, endpoint, data, width, height);
		// Each pass runs one waiting command or, if none is waiting, one frame.
		while (!Host.QuitRequested)
		{
			string command;
			if (commands.TryTake(out command))
			{
				if (!Run(command.Trim())) break;
			}
			else if (commands.IsCompleted)
			{
				break;
			}
			else
			{
				Host.Frame();
			}
		}
		return 0;
	}

	/// <summary>
	/// Runs one command and prints the panels it opened or closed; false ends the player.
	/// </summary>
	static bool Run(string command)
	{
		string[] words = command.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		// Panels are listed before and after the command so that the difference can be printed.
		List<string> before = Scene.ActivePanels();
		// rest keeps the text after the first word with its inner spacing, so "type a  b" gives "a
		// b".
		string rest = command.Substring(words[0].Length).Trim();
		switch (words[0])
		{
		case "frames": Host.Frames(int.Parse(words[1])); break;
		case "tap": Scene.Tap(float.Parse(words[1]), float.Parse(words[2])); break;
		case "swipe":
			Scene.Swipe(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]), float.Parse(words[4]), words.Length > 5 ? int.Parse(words[5]) : 5);
			break;
		case "type":
			if (!UICamera.Type(rest)) Console.WriteLine("no input selected");
			Host.Frame();
			break;
		case "button":
			Host.PressButton = rest;
			Host.Frame();
			break;
		case "screen": Scene.Describe().ForEach(Console.WriteLine); break;
		case "quit": return false;
		default: Console.WriteLine(Help); break;
		}
		List<string> after = Scene.ActivePanels();
		foreach (string name in after.Except(before)) Console.WriteLine("[panel] shown " + name);
		foreach (string name in before.Except(after)) Console.WriteLine("[panel] hidden " + name);
		// A command can also end the player by setting Host.QuitRequested during its frames.
		return !Host.QuitRequested;
	}
}
