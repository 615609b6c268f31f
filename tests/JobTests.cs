/*
 * Drives the example game through its scene, one feature per test. Each test calls Start to build
 * a fresh scene and often Enter to pick a guitar and a mode. It then sends click, down, key and
 * wait commands through Run and checks the printed lines, the game objects and PlayerPrefs. A
 * printed line of the form ♪ name marks a sound being played, so note order is read straight from
 * Run's result. A watched ad is reported by pushing a ShowResult into the popup's getResult
 * subject.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using Xunit;

// One test a job, each through the example's scene and a player's commands.
public class JobTests : SceneTest
{
	[Fact]
	public void Start_KeepsScreenAwakeLocalizesPreselectsAndUnlocksFreeChords()
	{
		// The timeout starts at 0, so the NeverSleep check below can only pass if starting the
		// scene changed it.
		Screen.sleepTimeout = 0;
		// The culture is set before Start so the labels come out in Russian; the base class resets
		// it to en-US for every test.
		CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
		Start();
		Run("wait 1");
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.Equal("ИГРАТЬ", game.ui.playText.text);
		Assert.Equal("ДА", game.rxPopup.yesText.text);
		// (0, 0) means the first guitar and the first mode are preselected.
		Assert.Equal((0, 0), (game.choose, game.mode));
		// The selected guitar is fully opaque and tilted 9 degrees; an unselected one is dimmed to
		// alpha 100/255, compared to three decimals.
		Assert.Equal((1f, 9f), (GuitarImage(0).color.a, GuitarImage(0).transform.eulerAngles.z));
		Assert.Equal(100f / 255, GuitarImage(1).color.a, 3);
		Assert.Equal("sound_on", game.preferences.soundImage.sprite.name);
		// Unlock keys are "unlock" plus the guitar index plus the chord name: 2am and 3e are set
		// free at start, while 0e7 stays locked.
		Assert.Equal((1, 1, 0), (PlayerPrefs.GetInt("unlock2am"), PlayerPrefs.GetInt("unlock3e"), PlayerPrefs.GetInt("unlock0e7")));
	}

	[Fact]
	public void Intro_ShakesTheStringsAndSoundsAfterTheDelay()
	{
		Start();
		var strings = scene.root.transform.GetComponentsInChildren<StartStrings>()[0].strings;
		// The intro note is printed between 0.4 s and 0.7 s after start.
		Assert.DoesNotContain("♪ Intro", Run("wait 0.4"));
		Assert.Contains("♪ Intro", Run("wait 0.3"));
		// String 3 is already moving while string 5 is still at rest; string 5 shakes 3 s later
		// and is back at (0, 0) after 3 s more.
		Assert.NotEqual(0f, strings[3].localPosition.x);
		Assert.Equal(0f, strings[5].localPosition.x);
		Run("wait 3");
		Assert.NotEqual(0f, strings[5].localPosition.x);
		Run("wait 3");
		Assert.Equal((0f, 0f), (strings[5].localPosition.x, strings[5].localPosition.y));
	}

	[Fact]
	public void Menu_PlayFadesToChooseAndLinksOpen()
	{
		Start();
		// The links print "open " and their URL; Play fades the menu out within 0.5 s and leaves
		// it inactive.
		var printed = Run("click MoreGames", "click Policy", "click Play", "wait 0.5");
		Assert.Contains("open " + game.ui.urlMoreGames, printed);
		Assert.Contains("open " + game.ui.urlPolicy, printed);
		Assert.False(game.ui.menuCanvasGroup.gameObject.activeSelf);
		Assert.Equal(1f, game.ui.chooseCanvasGroup.alpha);
	}

	[Fact]
	public void Choose_HighlightsTheChoiceAppliesItAndGoesBack()
	{
		Start();
		// Back on the choose screen returns to the menu after the same 0.5 s fade.
		Run("click Play", "wait 0.5", "click Choose/Back", "wait 0.5");
		Assert.True(game.ui.menuCanvasGroup.gameObject.activeSelf);
		Assert.False(game.ui.chooseCanvasGroup.gameObject.activeSelf);
		Run("click Play", "wait 0.5", "click Guitar2", "click Mode1", "wait 0.5");
		Assert.Equal((2, 1), (game.choose, game.mode));
		// The new choice takes full alpha and the 9 degree tilt, and the old one drops to 100/255
		// and 0 degrees.
		Assert.Equal((1f, 9f), (GuitarImage(2).color.a, GuitarImage(2).transform.eulerAngles.z));
		Assert.Equal((100f / 255, 0f), (GuitarImage(0).color.a, GuitarImage(0).transform.eulerAngles.z));
		var mode = game.ui.guitarModeBtnList[1].gameObject.Child("Mask").Child("Guitar").GetComponent<RectTransform>();
		// The selected mode's guitar picture is shifted to x = 10.
		Assert.Equal(10f, mode.anchoredPosition.x);
		// Apply with mode 1 shows the game screen with play active and gitar hidden; the
		// background sprite is named after guitar index 2.
		Run("click Apply", "wait 0.5");
		Assert.True(game.ui.gameCanvasGroup.gameObject.activeSelf);
		Assert.False(game.ui.chooseCanvasGroup.gameObject.activeSelf);
		Assert.Equal("bg2", game.gitar.bgImage.sprite.name);
		Assert.True(game.play.gameObject.activeSelf);
		Assert.False(game.gitar.gameObject.activeSelf);
	}

	[Fact]
	public void GuitarMode_TappedStringSoundsItsOpenNote()
	{
		Start();
		Enter(0, 0);
		Assert.All(game.gitar.strunList, s => Assert.True(s.gameObject.activeSelf));
		// Each down prints the open note of that string: index 5 is the lowest, E2, and index 0
		// the highest, E4.
		Assert.Equal("♪ E2\n♪ E4\n", Run("down Struna5", "down Struna0"));
		Start();
		// Guitar 2 has four strings: string objects 0 and 1 are hidden, the four-string chord
		// panel shows, and string 5 sounds E1.
		Enter(2, 0);
		Assert.False(game.gitar.strunList[0].gameObject.activeSelf || game.gitar.strunList[1].gameObject.activeSelf);
		Assert.True(game.gitar.chord4Obj.activeSelf);
		Assert.Equal("♪ E1\n♪ G2\n", Run("down Struna5", "down Struna2"));
	}

	[Fact]
	public void ChordSlot_SetsItsChordAndTogglesBackToNone()
	{
		Start();
		Enter(0, 0);
		var slot = game.gitar.Chord6Buttons[0];
		// Slot61 is Chord6Buttons[0]: clicking it plays the click and selects am, so string 4 then
		// sounds A2.
		Assert.Equal("♪ click\n♪ A2\n", Run("click Slot61", "down Struna4"));
		Assert.Equal(("am", "slot_selected"), (game.gitar.chordCurrent, slot.image.sprite.name));
		// In am, string 5 has no source at all, so it cannot sound.
		Assert.Null(game.gitar.strunList[5].source);
		// A second click on the selected slot clears it back to none and restores E2 on string 5.
		Run("click Slot61");
		Assert.Equal(("none", "slot"), (game.gitar.chordCurrent, slot.image.sprite.name));
		Assert.Equal("E2", game.gitar.strunList[5].source.name);
	}

	[Fact]
	public void ChordChooser_SlidesInPicksIntoTheSlotAndSlidesBack()
	{
		Start();
		Enter(0, 0);
		var gitar = game.gitar;
		Assert.Equal("A7", gitar.Chord6Buttons[5].gameObject.Child("ChordText").GetComponent<UnityEngine.UI.Text>().text);
		// The chooser slides in within a second, hiding the slots and leaving the button usable
		// for sliding back.
		Run("click ShowChordChoose", "wait 1");
		Assert.False(gitar.chord6Obj.activeSelf);
		Assert.True(gitar.Choose6.activeSelf && gitar.ShowChordChoose.interactable);
		// Picking Em from column Chords64 writes its name into the fourth slot, selects it and
		// retunes string 3 to E3.
		Run("click Chords64/Em");
		Assert.Equal("Em", gitar.Chord6Buttons[3].gameObject.Child("ChordText").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal("em", gitar.chordCurrent);
		Assert.Equal("E3", gitar.strunList[3].source.name);
		// Only the picked button gets selectChordIcon as its override; the others show their own
		// sprite.
		Assert.Same(gitar.selectChordIcon, gitar.Chords64Button[1].image.overrideSprite);
		Assert.Same(gitar.Chords64Button[0].image.sprite, gitar.Chords64Button[0].image.overrideSprite);
		Run("click ShowChordChoose", "wait 1");
		Assert.True(gitar.chord6Obj.activeSelf);
		Assert.False(gitar.Choose6.activeSelf);
	}

	[Fact]
	public void LockedChord_OnlyAFinishedAdUnlocksIt()
	{
		Start();
		Enter(0, 0);
		// E7 in column Chords61 is locked on guitar 0, so its lock button opens the popup.
		Run("click ShowChordChoose", "wait 1", "click Chords61/E7/LockButton");
		Assert.True(game.rxPopup.gameObject.activeSelf);
		// Yes with no ad available prints "no ad network" and the lock stays.
		Assert.Contains("no ad network", Run("click Popup/Yes"));
		Assert.True(Lock(game.gitar.Chords61Button, 1).activeSelf);
		Run("click Popup/Close");
		Assert.False(game.rxPopup.gameObject.activeSelf);
		Run("click Chords61/E7/LockButton");
		// A Finished result removes the lock, closes the popup and stores unlock0e7 as 1.
		game.rxPopup.getResult.OnNext(ShowResult.Finished);
		Assert.False(Lock(game.gitar.Chords61Button, 1).activeSelf);
		Assert.False(game.rxPopup.gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("unlock0e7"));
	}

	[Fact]
	public void PlayMode_ListsSelectsAndWaitsForTheLitStrings()
	{
		Start();
		Enter(0, 1);
		var items = game.play.melodyItemList;
		// Mode 1 lists three tracks, and Riff starts locked.
		Assert.Equal(new[] { "Scale", "Arpeggio", "Riff" }, items.Select(m => m.nameText.text));
		Assert.Equal("track_locked", items[2].iconImage.sprite.name);
		Run("click melody_1");
		Assert.Equal("track_selected", items[1].iconImage.sprite.name);
		// Ok closes the list and loads Arpeggio as 5 takts; the string to play next is flagged
		// isBePlay, first string 4.
		Run("click Ok");
		Assert.False(game.play.melodyObj.activeSelf);
		Assert.Equal(5, game.play.taktList.Count);
		Assert.True(game.play.strunList[4].isBePlay);
		// Playing the lit string sounds A2 and moves the flag to string 3.
		Assert.Equal("♪ A2\n", Run("down Struna4"));
		Assert.True(game.play.strunList[3].isBePlay);
		// An unlit string still sounds; after the wait, string 3 gives E3.
		Assert.Equal("♪ A2\n", Run("down Struna4", "wait 0.6"));
		Assert.Equal("♪ E3\n", Run("down Struna3"));
	}

	[Fact]
	public void PlayMode_AutoplaysRestartsAndClosesTheList()
	{
		Start();
		Enter(0, 1);
		Run("click Ok", "wait 1");
		// Ok without a pick loads the first track, Scale; autoplay runs for 5 s and the button
		// shows pause.
		var printed = Run("click AutoPlay", "wait 5");
		Assert.Equal("pause", game.play.playPauseBtn.image.sprite.name);
		// Only note lines are kept and the click is dropped, so "♪ C3", "♪ click", "♪ D3" becomes
		// "C3 D3"; Matches finds the scale anywhere in the joined text.
		Assert.Matches("C3 D3 E3 F3 G3 A3 B3 C4", string.Join(" ", printed.Split('\n').Where(l => l.StartsWith("♪ ") && l != "♪ click").Select(l => l.Substring(2))));
		// Restart returns the button to play and lights string 4 again.
		Run("click Restart");
		Assert.Equal("play", game.play.playPauseBtn.image.sprite.name);
		Assert.True(game.play.strunList[4].isBePlay);
		Run("click Tracks");
		Assert.True(game.play.melodyObj.activeSelf);
		Run("click CloseList");
		Assert.False(game.play.melodyObj.activeSelf);
	}

	[Fact]
	public void LockedTrack_OnlyAFinishedAdUnlocksIt()
	{
		Start();
		Enter(0, 1);
		Run("click melody_2", "click Popup/Yes");
		// Without a finished ad, Yes leaves melody_Riff at 0 and the icon locked.
		Assert.Equal(0, PlayerPrefs.GetInt("melody_Riff"));
		Assert.Equal("track_locked", game.play.melodyItemList[2].iconImage.sprite.name);
		Run("click Popup/Close", "click melody_2");
		game.rxPopup.getResult.OnNext(ShowResult.Finished);
		Assert.Equal(1, PlayerPrefs.GetInt("melody_Riff"));
		Assert.False(game.rxPopup.gameObject.activeSelf);
		Assert.NotEqual("track_locked", game.play.melodyItemList[2].iconImage.sprite.name);
	}

	[Fact]
	public void SoundAndVibrationToggles_AreShownAndKeptAcrossStarts()
	{
		Start();
		// Both toggles go off: the volume drops to 0 and Play prints no ♪ line.
		Run("wait 1", "click Sound", "click Vibro");
		Assert.Equal(0f, AudioListener.volume);
		Assert.DoesNotContain("♪", Run("click Play"));
		// Assigning the path to itself runs the setter again before the stored values are read
		// back.
		PlayerPrefs.path = PlayerPrefs.path;
		Assert.Equal((0, 0), (PlayerPrefs.GetInt("SoundEnabled"), PlayerPrefs.GetInt("VibrationEnabled")));
		// A second Start reads the stored zeros and shows both off icons; turning sound back on
		// restores volume 1 and the click.
		Start();
		Assert.Equal(("sound_off", "vibro_off"), (game.preferences.soundImage.sprite.name, game.preferences.vibrationImage.sprite.name));
		Run("wait 1", "click Sound");
		Assert.Equal(1f, AudioListener.volume);
		Assert.Contains("♪ click", Run("click Play"));
	}

	[Fact]
	public void BackAndEscape_LeaveEachScreenAndClosePopup()
	{
		Start();
		Enter(0, 0);
		// Back on the game screen returns to the menu after the fade.
		Run("click GameScreen/Back", "wait 0.5");
		Assert.True(game.ui.menuCanvasGroup.gameObject.activeSelf);
		Assert.False(game.ui.gameCanvasGroup.gameObject.activeSelf);
		// Escape on the choose screen also goes back to the menu.
		Run("click Play", "wait 0.5", "key escape", "wait 0.5");
		Assert.True(game.ui.menuCanvasGroup.gameObject.activeSelf);
		Assert.False(game.ui.chooseCanvasGroup.gameObject.activeSelf);
		// With the popup open, escape closes only the popup and the game screen stays.
		Run("click Play", "wait 0.5", "click Apply", "wait 1", "click ShowChordChoose", "wait 1", "click Chords61/E7/LockButton", "key escape");
		Assert.False(game.rxPopup.gameObject.activeSelf);
		Assert.True(game.ui.gameCanvasGroup.gameObject.activeSelf);
		Run("key escape", "wait 0.5");
		Assert.True(game.ui.menuCanvasGroup.gameObject.activeSelf);
		Assert.False(scene.quit);
		// Escape on the menu is the only step here that sets scene.quit.
		Run("key escape");
		Assert.True(scene.quit);
	}

	[Fact]
	public void LeavingAMode_StopsItsSoundsButTheClick()
	{
		Start();
		Enter(0, 0);
		Run("down Struna5");
		var note = game.gitar.strunList[5].source;
		Assert.True(note.isPlaying);
		// Leaving the game stops the string's note, while the Back button's click keeps playing.
		Run("click GameScreen/Back", "wait 0.5");
		Assert.False(note.isPlaying);
		Assert.True(game.ui.clickSnd.isPlaying);
	}

	[Fact]
	public void Share_BuildsItsTextFromLanguageController()
	{
		Start();
		// GetString follows the current UI culture at each call, so changing the culture changes
		// the text without a restart.
		Run("click Share");
		Assert.Equal("Guitar", LanguageController.GetString("app_name"));
		CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
		Assert.Equal("Гитара", LanguageController.GetString("app_name"));
		Assert.StartsWith("Играй", LanguageController.GetString("share"));
	}

	[Fact]
	public void PlayerPrefsSerializer_LoadsWhatWasSavedAndDefaultsWhenMissing()
	{
		PlayerPrefsSerializer.Save("list", new List<int> { 1, 2 });
		PlayerPrefs.path = PlayerPrefs.path;
		// The untyped Load gives an object that needs a cast; a missing key gives null, or 0 from
		// the int overload.
		Assert.Equal(new List<int> { 1, 2 }, (List<int>)PlayerPrefsSerializer.Load("list"));
		Assert.Equal(new List<int> { 1, 2 }, (List<int>)PlayerPrefsSerializer.Load<List<int>>("list"));
		Assert.Null(PlayerPrefsSerializer.Load("missing"));
		Assert.Equal(0, PlayerPrefsSerializer.Load<int>("missing"));
	}

	[Fact]
	public void DragCorrector_ScalesTheDragThresholdWithTheDpi()
	{
		// The dpi is changed after Start, so the threshold of 12 comes from the 420 dpi read when
		// the scene was built.
		Screen.dpi = 420;
		Start();
		Screen.dpi = 160;
		Assert.Equal(12, scene.root.transform.GetComponentsInChildren<EventSystem>()[0].pixelDragThreshold);
	}

	[Fact]
	public void AndroidExtras_ReachesThePlugInAndItsButtonEventsReachTheHandlers()
	{
		Start();
		// AndroidExtras prints its ready line during Start; each call below prints one line, and
		// buttons are shown in brackets.
		Assert.Contains("android extras ready", output.ToString());
		var extras = scene.root.transform.GetComponentsInChildren<AndroidExtras>()[0];
		output.GetStringBuilder().Clear();
		extras.showToast("hi");
		extras.showAlertDialog("a", "ok");
		extras.showAlertDialog("b", "ok", "no");
		// ClickAlertButton reaches the positive handler with true and the negative one with false.
		UnityAndroidExtras.ClickAlertButton(true);
		UnityAndroidExtras.ClickAlertButton(false);
		Assert.Equal("toast: hi\nalert: a [ok]\nalert: b [ok] [no]\npositive clicked\nnegative clicked\n", output.ToString());
	}

	[Fact]
	public void MonoBehaviourSubscribe_PassesValuesOnlyWhileEnabled()
	{
		Start();
		var intro = scene.root.transform.GetComponentsInChildren<StartStrings>()[0];
		var source = new Subject<int>();
		var values = new List<int>();
		// Values pass only while the component's game object is active, so 2 is dropped and 1 and
		// 3 arrive.
		source.MonoBehaviourSubscribe(intro).Subscribe(values.Add);
		source.OnNext(1);
		intro.gameObject.SetActive(false);
		source.OnNext(2);
		intro.gameObject.SetActive(true);
		source.OnNext(3);
		Assert.Equal(new[] { 1, 3 }, values);
	}
}
