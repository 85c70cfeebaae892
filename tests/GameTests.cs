/*
 * Tests the scored game modes through the example's commands. After the countdown, each test
 * presses the key NoteKey gives, or a wrong key. It then checks time stamps in the output,
 * sprites, texts and shown flags. The stamps are exact because every frame is 0.02 s of game time.
 * The best score and the chosen level are also checked in the preferences.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Play
{
	[Fact]
	public void NoteGameCountsDownDrawsNotesAndScoresRightKeys()
	{
		StartGame(2, 1, 3);
		Assert.Equal("fantasy background", SpriteOf("Background"));
		Assert.Equal("fantasy character 3", SpriteOf("Character"));
		Do("wait 4.7");
		// One countdown sprite a second from 2.5 to 6.5; the note name follows 0.2 s after the
		// last.
		Assert.Equal(new[] { 2.5, 3.5, 4.5, 5.5, 6.5 }, Enumerable.Range(1, 5).Select(i => Times("Countdown sprite countdown " + i).Single()));
		Assert.Contains("2.50 sound voice Do\n", Out);
		Assert.Contains("4.50 sound voice Mi\n", Out);
		Assert.Contains("6.70 NoteName text", Out);
		string last = null;
		for (int hit = 1; hit <= 14; hit++)
		{
			var key = NoteKey();
			Assert.NotEqual(last, key);
			Assert.False(Shown("SuccessDialog"));
			Assert.InRange(int.Parse(key.Substring(3)), 1, 5);
			Do("pressKey " + key);
			Assert.Equal(hit.ToString(), TextOf("NoteCount"));
			Assert.Equal("step done", SpriteOf("Step" + hit));
			// Step1 stands at x -6, so the first hit puts the jumper there.
			Assert.Equal(Find("Step" + hit).transform.position.x, Find("Jumper").transform.position.x);
			if (hit == 1) Assert.Equal("fantasy character on key 3", SpriteOf(key));
			Do("wait 1.5");
			last = key;
		}
		Assert.Equal("440", TextOf("Score"));
		Assert.True(Shown("SuccessDialog"));
		Assert.Contains("sound level done voice", Out);
	}

	[Fact]
	public void BonusComesOnEveryFourthHitInARowAndAMistakeStartsTheRunAgain()
	{
		StartGame(1, 1, 1);
		Do("wait 4.7");
		for (int hit = 0; hit < 3; hit++) Do("pressKey " + NoteKey(), "wait 1.5");
		// A score of 40 after four right keys and Key12 means the mistake cost no points in this
		// mode.
		Do("pressKey Key12", "pressKey " + NoteKey());
		Assert.Equal("40", TextOf("Score"));
		for (int hit = 0; hit < 3; hit++)
		{
			Do("wait 1.5");
			Do("pressKey " + NoteKey());
		}
		Assert.Equal("120", TextOf("Score"));
		Assert.Single(Times("BonusClef animates GiveBonus"));
	}

	[Fact]
	public void WrongKeysMarkErrorsInTurnAndTheThirdOpensTheFailureDialog()
	{
		StartGame(1, 1, 1);
		Clear();
		Do("pressKey Key1", "wait 4.7");
		Assert.DoesNotContain("2.00 sound", Out);
		var right = NoteKey();
		Do("pressKey Key12");
		Assert.Equal(new[] { "error marked", "error free", "error free" }, new[] { "Error1", "Error2", "Error3" }.Select(SpriteOf));
		// Before the next note, neither the second press of the right key nor Key12 counts: the
		// score stays 10 and Error2 stays free.
		Do("pressKey " + right, "pressKey " + right, "pressKey Key12");
		Assert.Equal("10", TextOf("Score"));
		Assert.Equal("error free", SpriteOf("Error2"));
		Do("wait 1.5", "pressKey Key12");
		Assert.False(Shown("FailureDialog"));
		Do("pressKey Key12", "wait 0.3");
		Assert.Equal("error marked", SpriteOf("Error3"));
		Assert.True(Shown("FailureDialog") && Shown("DialogButtons"));
		// Error voices 2 and 3 share 8.5 s and are told apart only by their order in the output.
		Assert.Equal(new[] { 7.0, 8.5, 8.5 }, new[] { 1, 2, 3 }.Select(i => Times("sound error voice " + i).Single()));
		Assert.True(Out.IndexOf("sound error voice 2") < Out.IndexOf("sound error voice 3"));
	}

	[Fact]
	public void EarGameHidesTheNameAndSoundsThePiano()
	{
		StartGame(1, 2, 1);
		Do("wait 4.7");
		Assert.Equal("***", TextOf("NoteName"));
		Assert.Matches(@"6\.70 sound piano [CDE]\n", Out);
		Do("pressKey " + NoteKey());
		Assert.Equal("10", TextOf("Score"));
	}

	[Fact]
	public void ChampionshipHasNoProgressBarCostsPointsAndKeepsTheBestScore()
	{
		StartGame(1, 3, 1);
		Assert.False(Shown("ProgressBar"));
		Assert.True(Shown("BestScorePanel"));
		Do("wait 4.7");
		for (int hit = 0; hit < 4; hit++) Do("pressKey " + NoteKey(), "wait 1.5");
		Assert.Equal("90", TextOf("Score"));
		// The sequence is lazy: the wrong keys are pressed only when ToArray below walks it.
		var scores = Enumerable.Range(0, 9).Select(_ => { Do("pressKey Key12"); return TextOf("Score"); });
		// The third mistake costs 10 times one, the sixth 10 times two; the score stops at 0.
		Assert.Equal(new[] { "80", "70", "60", "50", "40", "20", "10", "0", "0" }, scores.ToArray());
		Assert.Equal("90", TextOf("BestScore"));
		Assert.False(Shown("FailureDialog"));

		PlayerPrefs.Save(); // as the game does when it closes
		Engine.Start("Splash");
		StartGame(1, 3, 1);
		// The best score comes back from the saved file after the restart.
		Assert.Equal("90", TextOf("BestScore"));
	}

	[Fact]
	public void ReplayPlaysTheCurrentNoteAgain()
	{
		StartGame(1, 1, 2);
		Clear();
		Do("OnReplay");
		Assert.DoesNotContain("sound", Out);
		Do("wait 4.7", "OnReplay");
		// The note's voice and the replay both sound at 6.7; the replay before the countdown gave
		// no sound.
		Assert.Equal(2, Times("sound voice " + Program.EU[int.Parse(NoteKey().Substring(3)) - 1]).Count(t => t == 6.7));
	}

	[Fact]
	public void NextLevelIsSavedRetryKeepsItAndPastTheLastTheMenuOpens()
	{
		StartGame(1, 1, 4);
		Do("IncrementLevel 1");
		Assert.Equal(5, PlayerPrefs.GetInt("level_selected", 0));
		Assert.Equal("farm character 5", SpriteOf("Character"));
		Do("IncrementLevel 0");
		Assert.Equal("farm character 5", SpriteOf("Character"));
		Clear();
		// Past the last level the menu opens, and the saved level stays 5.
		Do("IncrementLevel 1");
		Assert.Contains("scene Menu", Out);
		Assert.Equal(5, PlayerPrefs.GetInt("level_selected", 0));
	}
}
