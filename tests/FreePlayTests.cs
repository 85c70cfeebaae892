/*
 * Tests free play through the example's command language. Each test starts a game, presses keys
 * and buttons, and lets game time pass. It then checks the printed lines, the objects' sprites,
 * texts and shown flags, and the saved preferences. A recorded tune and the naming standard are
 * also checked to outlast a restart.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class FreePlayTests : Play
{
	[Fact]
	public void FreePlayKeysPlayThePianoWithoutScoreOrErrors()
	{
		StartGame(1, 5, 0);
		Assert.False(Shown("Countdown"));
		Clear();
		Do("pressKey Key1", "pressKey Key12", "wait 5");
		// Substring(5) drops the time stamp and its space, as in "5.02 sound piano C"; Key1 and
		// Key12 carry the first and last names of US.
		Assert.Equal(new[] { "sound piano C", "sound piano A#" }, Out.Split('\n').Where(l => l.Contains("sound")).Select(l => l.Substring(5)));
		Assert.DoesNotContain("Score", Out);
		Assert.DoesNotContain("Error", Out);
	}

	[Fact]
	public void RecordedTuneIsPlayedBackWithItsTimingAndKeptForLaterRuns()
	{
		StartGame(1, 5, 0);
		Do("pick Tunes 3", "PlayTune", "wait 1");
		Assert.DoesNotContain("sound", Out);
		Do("RecordTune", "pressKey Key1");
		// Only two frames of game time pass between the two keys, so the longer playback gap
		// checked below can only come from this real-time pause.
		Thread.Sleep(300);
		Do("pressKey Key3", "RecordTune");
		Assert.Equal("record button", SpriteOf("RecordButton"));
		Clear();
		Do("PlayTune", "wait 2");
		var gap = Times("sound piano E").Single() - Times("sound piano C").Single();
		// The first note starts a frame after PlayTune.
		Assert.InRange(gap, 0.27, 1.5);
		Assert.StartsWith("0,2#", PlayerPrefs.GetString("myTune"));

		// Engine.Start reloads the preferences from the file and drops everything else, so the
		// tune heard next is the one the file holds.
		Engine.Start("Splash");
		StartGame(1, 5, 0);
		Clear();
		Do("pick Tunes 3", "PlayTune", "wait 2");
		Assert.Equal(gap, Times("sound piano E").Single() - Times("sound piano C").Single(), 2);
	}

	[Fact]
	public void PlaylistTunesPlayWithTheirTimingAndLightTheKeys()
	{
		StartGame(2, 5, 0);
		Do("OpenPlayList");
		Assert.True(Shown("Tunes"));
		Do("OpenPlayList");
		Assert.False(Shown("Tunes"));
		Clear();
		Do("pick Tunes 2", "PlayTune", "wait 0.02");
		// A wait of 0 plays two notes together: the chord starts with F and G.
		Assert.Equal(Times("sound piano F"), Times("sound piano G"));
		// Key4 and Key5 are F and G in US key order.
		Assert.Equal("fantasy character on key 1", SpriteOf("Key4"));
		Assert.Equal("fantasy character on key 1", SpriteOf("Key5"));
		Do("pick Tunes 0", "PlayTune", "wait 0.5");
		Assert.Single(Times("analytics playTune tuneId=tuneId2"));
		Assert.Empty(Times("analytics playTune tuneId=tuneId0"));
		Do("wait 15");
		Clear();
		Do("PlayTune", "wait 2");
		Assert.Equal(1.2, Times("sound piano D").Single() - Times("sound piano C").Single(), 1);
	}

	[Fact]
	public void NamingStandardSwitchesNamesAndVoicesAndIsSaved()
	{
		StartGame(1, 1, 5);
		Do("TogglePreferences");
		Assert.True(Shown("Preferences"));
		Do("wait 4.7");
		// "Key5" gives 5 - 1 = 4, the index of G in US.
		int note = int.Parse(NoteKey().Substring(3)) - 1;
		Do("pick NamingStandard 0", "OnReplay");
		Assert.Equal(Program.US[note], TextOf("NoteName"));
		Assert.Equal("C#", TextOf("KeyName8"));
		// Picking and OnReplay take no frames, so the replayed voice carries the note's own time
		// stamp.
		Assert.Contains("6.70 sound voice " + Program.US[note] + "\n", Out);
		Assert.Equal(0, PlayerPrefs.GetInt("note_name_std", 1));
		Do("pick NamingStandard 1");
		Assert.Equal("Do#", TextOf("KeyName8"));
		Assert.Equal(1, PlayerPrefs.GetInt("note_name_std", 0));
	}

	[Fact]
	public void HelpShowsAndHidesTheKeyNames()
	{
		StartGame(1, 1, 1);
		Do("SetTutorial");
		Assert.True(Shown("KeyNames"));
		Do("SetTutorial");
		Assert.False(Shown("KeyNames"));
	}

	[Fact]
	public void TickledClefGigglesAndDances()
	{
		StartGame(1, 5, 0);
		Do("TickleClef");
		Assert.Contains("sound giggle\n", Out);
		Assert.Contains("DancingClef animates ToDance\n", Out);
	}
}
