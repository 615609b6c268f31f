/*
 * Checks the rules behind the job tests: how the sound table maps a string and fret to a note, how
 * SetTrack turns tab text into per-string rows, how SetChord retunes strings, and how lock keys
 * are kept per guitar, chord and track title.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests : SceneTest
{
	[Fact]
	public void Sound_MapsStringAndFretToChromaticNotes()
	{
		Start();
		var guitar = game.soundList[0].sound;
		// The index is [string, fret] with string 1 the highest: fret 6 on E4 is A#4, and equal
		// pitches share one clip, as in fret 5 on E2 and open A2.
		Assert.Equal(("E2", "A2", "B3", "E4", "A#4"), (guitar[6, 0].name, guitar[5, 0].name, guitar[2, 0].name, guitar[1, 0].name, guitar[1, 6].name));
		Assert.Same(guitar[6, 5], guitar[5, 0]);
		Assert.Same(guitar[3, 4], guitar[2, 0]);
		Assert.Same(guitar[2, 5], guitar[1, 0]);
		var bass = game.soundList[2].sound;
		Assert.Equal(("E1", "A1", "D2", "G2", "C#3"), (bass[4, 0].name, bass[3, 0].name, bass[2, 0].name, bass[1, 0].name, bass[1, 6].name));
	}

	[Fact]
	public void SetTrack_ReadsTabsStringByStringWrapsBlocksAndPadsTheEnd()
	{
		Start();
		var play = game.play;
		// Tempo 10 becomes pace 80; entries split on $ go to strings 0 to 5 in turn and then wrap,
		// "-" is a rest, and rows are padded with -1 to 8 columns.
		play.trackInfo = new Chord.Track { tempo = 10, tabs = "0-$-1$2-$--$3-$-4$ 5-$--$--$--$--$--$#" };
		play.SetTrack();
		Assert.Equal(80, play.pace);
		Assert.Equal(6, play.track.Length);
		Assert.Equal(new[] { 0, -1, 5, -1, -1, -1, -1, -1 }, play.track[0]);
		Assert.Equal(new[] { -1, 4, -1, -1, -1, -1, -1, -1 }, play.track[5]);
		game.choose = 2;
		// With four strings, entries wrap after every fourth, so string 0 gets 1 and then 5.
		play.trackInfo.tabs = "1$2$3$4$5$-$-$-$#";
		play.SetTrack();
		Assert.Equal(4, play.track.Length);
		Assert.Equal(new[] { 1, 5, -1, -1, -1, -1 }, play.track[0]);
	}

	[Fact]
	public void SetChord_SetsEachStringForSixAndFourStringsAndSkipsUnknownNames()
	{
		Start();
		var gitar = game.gitar;
		gitar.SetChord("c");
		Assert.Equal(new[] { "E4", "C4", "G3", "E3", "C3", null }, gitar.strunList.Select(s => s.source?.name));
		// An unknown name prints NOT FIND NAME and leaves the strings as they were.
		gitar.SetChord("x");
		Assert.Contains("NOT FIND NAME", output.ToString());
		Assert.Equal("C3", gitar.strunList[4].source.name);
		game.choose = 2;
		gitar.SetChord("a");
		Assert.Equal(new[] { "A2", "E2", "A1", null }, gitar.strunList.Skip(2).Select(s => s.source?.name));
	}

	[Fact]
	public void LockKeys_AreKeptPerGuitarAndChordAndPerTrackTitle()
	{
		// 1e7 is unlocked only on guitar 1, and Riff opens without a popup.
		PlayerPrefs.SetInt("unlock1e7", 1);
		PlayerPrefs.SetInt("melody_Riff", 1);
		Start();
		Enter(1, 0);
		Run("click ShowChordChoose", "wait 1");
		Assert.False(Lock(game.gitar.Chords61Button, 1).activeSelf);
		Assert.True(Lock(game.gitar.Chords62Button, 1).activeSelf);
		Start();
		Enter(0, 0);
		Run("click ShowChordChoose", "wait 1");
		Assert.True(Lock(game.gitar.Chords61Button, 1).activeSelf);
		Start();
		Enter(0, 1);
		Run("click melody_2");
		Assert.False(game.rxPopup.gameObject.activeSelf);
		Assert.Equal("Riff", game.play.currentMelody);
	}
}
