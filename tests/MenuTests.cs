/*
 * Drives the menu through Play's text commands and checks the printed log, saved preferences and
 * shown button groups: the splash fade and hand-off, saving choices, Escape stepping back one
 * screen at a time, free play's shortcut and the drifting clouds.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	[Fact]
	public void SplashSetsTheScreenFadesTheLogoAndOpensTheMenu()
	{
		var logo = Find("Logo").GetComponent<SpriteRenderer>();
		Assert.Contains("0.00 screen 1280x720 full screen", Out);
		Do("wait 0.48");
		Assert.Equal(1f, logo.color.a);
		Do("wait 0.5");
		Assert.Equal(0.5f, logo.color.a, 3);
		Assert.DoesNotContain("scene Menu", Out);
		// The waits add up to 0.48 + 0.5 + 0.52 = 1.5 seconds, the time stamped on the menu scene
		// line.
		Do("wait 0.52");
		Assert.Contains("1.50 scene Menu", Out);
		Assert.True(Shown("MenuButtons"));
	}

	[Fact]
	public void MenuChoicesAreSavedAndOpenTheGame()
	{
		StartGame(2, 4, 3);
		Assert.Contains("scene ScoreGame", Out);
		Assert.Equal(2, PlayerPrefs.GetInt("themeselected", 0));
		Assert.Equal(4, PlayerPrefs.GetInt("gamemode", 0));
		Assert.Equal(3, PlayerPrefs.GetInt("level_selected", 0));
	}

	[Fact]
	public void EscapeLeavesTheGameThenStepsBackOneScreenAndQuitsOnTheMainMenu()
	{
		StartGame(2, 3, 1);
		// Clear empties the log so far, so the scene Menu check below only matches the load that
		// Escape causes.
		Clear();
		Do("key Escape");
		Assert.Contains("scene Menu", Out);
		Assert.True(Shown("LevelButtons") && Shown("FantasyLevelButtons"));
		Do("key Escape");
		Assert.True(Shown("ChampionshipButtons"));
		Assert.False(Shown("LevelButtons"));
		Do("key Escape");
		Assert.True(Shown("GameModeButtons"));
		Assert.False(Shown("ChampionshipButtons"));
		Do("key Escape");
		Assert.True(Shown("ThemeButtons"));
		Do("key Escape");
		Assert.True(Shown("MenuButtons"));
		Assert.False(Engine.quit);
		Do("key Escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void FreePlaySkipsTheLevelScreenAndBackReturnsToTheModes()
	{
		// Mode 5 sends no level choice, so the level buttons are never shown.
		StartGame(1, 5, 0);
		Assert.DoesNotContain("LevelButtons shown", Out);
		Assert.Contains("scene ScoreGame", Out);
		Do("key Escape");
		Assert.True(Shown("GameModeButtons"));
		Assert.False(Shown("LevelButtons"));
	}

	[Fact]
	public void CloudsDriftRightAndWrapRound()
	{
		Do("wait 2");
		Assert.Equal(0.5f, Find("Clouds").transform.position.x, 3);
		Do("wait 9.6");
		Assert.InRange(Find("Clouds").transform.position.x, -5f, -4.8f);
	}
}
