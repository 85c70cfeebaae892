using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, from empty preferences, and reads what it prints.</summary>
public abstract class Play : IDisposable
{
	private readonly TextWriter console = Console.Out;
	private readonly StringWriter output = new StringWriter();

	protected Play()
	{
		File.Delete("PlayerPrefs.txt");
		// A new run starts with the menu's static fields as the program declares them.
		foreach (var (field, value) in new[] { ("windowNum", 2), ("themeSelected", 1), ("gameSelected", 1) })
			typeof(MenuScreen).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
		Console.SetOut(output);
		Program.AddScenes();
		Engine.Start("Splash");
	}

	public void Dispose() { Console.SetOut(console); }

	protected string Out { get { return output.ToString(); } }
	protected void Clear() { output.GetStringBuilder().Clear(); }

	protected void Do(params string[] commands)
	{
		foreach (var command in commands) Program.Execute(command);
		Assert.DoesNotContain("error:", Out);
	}

	/// <summary>From the splash to the game: mode 3 and 4 go through Championship, mode 5 has no level.</summary>
	protected void StartGame(int theme, int mode, int level)
	{
		Do("wait 2", "OnPlay", "OnThemeSelected " + theme);
		if (mode == 3 || mode == 4) Do("OnChampionship");
		Do("OnGameModeSelect " + mode);
		if (mode != 5) Do("OnSelectedLevel " + level);
	}

	protected static GameObject Find(string name) { return Engine.Find(name); }
	protected static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }
	protected static string SpriteOf(string name) { return Find(name).GetComponent<Image>()?.sprite.name ?? Find(name).GetComponent<SpriteRenderer>().sprite.name; }
	protected static bool Shown(string name) { return Find(name).activeSelf; }

	/// <summary>The key of the note that sounded last, heard as a player hears it.</summary>
	protected string NoteKey()
	{
		var name = Regex.Matches(Out, @"sound (?:piano|voice) (\S+)\n").Last().Groups[1].Value;
		int index = Array.IndexOf(Program.US, name);
		return "Key" + (1 + (index >= 0 ? index : Array.IndexOf(Program.EU, name)));
	}

	/// <summary>The game time of each line that ends with what.</summary>
	protected double[] Times(string what)
	{
		return Regex.Matches(Out, @"(\d+\.\d+) " + Regex.Escape(what) + "\n").Select(m => double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
	}
}
