/*
 * Round-trips Game.Tune: notes and weights become comma lists joined by '#' and parse back; empty
 * text yields no notes.
 */
using System.Collections.Generic;
using Xunit;

public class TuneTests
{
	[Fact]
	public void RecordingTurnsIntoTextAndBack()
	{
		var text = new Game.Tune(new List<int> { 0, 4, 11 }, new List<int> { 350, 0 }).ToString();
		Assert.Equal("0,4,11#350,0", text);
		var tune = new Game.Tune(text);
		Assert.Equal(new[] { 0, 4, 11 }, tune.noteArray);
		Assert.Equal(new[] { 350, 0 }, tune.weightArray);
		Assert.Empty(new Game.Tune(string.Empty).noteArray);
	}
}
