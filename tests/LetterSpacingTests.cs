/*
 * Checks, through the letter x positions from Program.LetterX, that LetterSpacing spreads a Text's
 * letters: on the note name during play, and line by line on a new two-line label under three
 * alignments.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LetterSpacingTests : Play
{
	[Fact]
	public void NoteNameLettersAreSpreadInPlay()
	{
		StartGame(1, 1, 1);
		Do("wait 4.7");
		var text = Find("NoteName").GetComponent<Text>();
		// Spacing 10 at font size 40 adds 4 between letters, centred around the unspread letters.
		int n = text.text.Length;
		// For n = 3 this gives -19, -5, 9: letter i sits at 10i - 15, plus 4i - 4 for the centred
		// gaps.
		var expected = Enumerable.Range(0, n).Select(i => 10f * i - 5f * n + 4f * i - 2f * (n - 1));
		Assert.Equal(expected, Program.LetterX(text));
	}

	[Theory]
	[InlineData(TextAnchor.UpperLeft, new float[] { 0, 14, 0, 14, 28 })]
	[InlineData(TextAnchor.MiddleCenter, new float[] { -12, 2, -19, -5, 9 })]
	[InlineData(TextAnchor.LowerRight, new float[] { -24, -10, -38, -24, -10 })]
	public void EachLineIsSpreadAndHeldToItsAlignment(TextAnchor alignment, float[] letters)
	{
		var text = new GameObject("Label").AddComponent<Text>();
		text.fontSize = 40;
		text.alignment = alignment;
		text.gameObject.AddComponent<LetterSpacing>().spacing = 10;
		text.text = "ab\ncde";
		Assert.Equal(letters, Program.LetterX(text));
	}
}
