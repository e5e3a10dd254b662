using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game per test: a fresh engine, fresh framework singletons, the server stand-in on a free port and
/// a fresh data folder, with the scene loaded as the player loads it.
/// </summary>
public sealed class Game : IDisposable
{
	public readonly StandInServer Server;
	public readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public Component Started;

	public Game(string component = "your_main", StandInServer server = null, string data = null)
	{
		if (data != null) Data = data;
		Server = server ?? new StandInServer(StandInServer.FreePort());
		if (server == null) Server.Start();
		Fresh();
		Started = Scene.Load(component, Server.Url, Data);
	}

	/// <summary>
	/// Drops every object and forgets every framework singleton, as a new process would.
	/// </summary>
	public static void Fresh()
	{
		Host.Reset();
		Assembly game = typeof(PMManager).Assembly;
		List<Type> types = game.GetTypes().Where(t => !t.IsGenericTypeDefinition).ToList();
		foreach (Type arg in new[] { typeof(FlappyProfile), typeof(FlappyStatus), typeof(FlappyBadge), typeof(FlappyVoucher), typeof(FlappyResult), typeof(FlappyLog), typeof(FlappyDiscovery) })
			types.Add(typeof(Server<>).MakeGenericType(arg));
		types.Add(typeof(PMAssetManager<UIAtlas>));
		types.Add(typeof(PMAssetManager<UIFont>));
		foreach (Type type in types)
		{
			FieldInfo field = type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null && !field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
		}
		Backbone.CommunicatorAsync.cookie = null;
		Backbone.CommunicatorAsync.on_communication_error_callback = null;
	}

	public void Frames(int n) { Host.Frames(n); }

	/// <summary>
	/// Runs frames until the condition holds; fails after max frames.
	/// </summary>
	public void Until(Func<bool> condition, int max = 600)
	{
		for (int i = 0; i < max && !condition(); i++) Host.Frame();
		Assert.True(condition(), "condition not met after " + max + " frames");
	}

	public List<string> Screen() { return Scene.Describe(); }

	public bool Shows(string text) { return Screen().Any(l => l.Contains(text)); }

	/// <summary>
	/// Taps the middle of the first button or popup list whose caption the screen listing shows.
	/// </summary>
	public void Tap(string caption)
	{
		string line = Screen().FirstOrDefault(l => l.StartsWith("button \"" + caption + "\"") || l.StartsWith("popup \"" + caption + "\""));
		Assert.True(line != null, "no button " + caption + " in\n" + string.Join("\n", Screen()));
		Match m = Regex.Match(line, @"rect (-?\d+),(-?\d+) (\d+)x(\d+)");
		Scene.Tap(float.Parse(m.Groups[1].Value) + float.Parse(m.Groups[3].Value) / 2, float.Parse(m.Groups[2].Value) + float.Parse(m.Groups[4].Value) / 2);
	}

	public bool Logged(string text) { lock (Host.Lines) return Host.Lines.Any(l => l.Contains(text)); }

	public void Dispose()
	{
		Host.Reset();
		Server.Stop();
		try { Directory.Delete(Data, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
	}
}
