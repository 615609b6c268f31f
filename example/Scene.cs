// The host's part, as the Unity scene and its player would do it: builds the objects that the scene holds, starts
// them and runs the frame loop, taking a player's actions from standard input, one per line (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Scene
{
	/// <summary>
	/// Length in seconds of every frame the host runs; a "wait" action is cut into frames of this
	/// size.
	/// </summary>
	public const float Step = 0.05f;
	public GameObject root;
	/// <summary>
	/// Ends the input loop in Main; it is set by the "quit" action or, through the handler Build
	/// adds, when Application.quitting is raised.
	/// </summary>
	public bool quit;

	/// <summary>
	/// Runs one action per input line until quit is set or input ends. An exception from one action
	/// is printed and the next line is read, so "wait abc" failing in float.Parse does not end the
	/// run.
	/// </summary>
	static void Main()
	{
		var scene = Build();
		for (string line; !scene.quit && (line = Console.ReadLine()) != null;)
		{
			try { scene.Do(line); }
			catch (Exception e) { Console.WriteLine(e); }
		}
	}

	/// <summary>
	/// Builds the whole object tree under an inactive root and wires every field, then activates it
	/// and runs one frame, so the returned scene has already had Awake, OnEnable and Start.
	/// </summary>
	public static Scene Build()
	{
		// Destroys whatever a previous Build left and resets the clock, so Build can run more than
		// once in a process.
		Engine.Reset();
		var scene = new Scene();
		Application.quitting += () => scene.quit = true;
		var root = scene.root = new GameObject("Scene");
		// While the root is inactive, components added below it get no Awake or OnEnable; those
		// wait for SetActive(true) at the end, when all the fields set here are in place.
		root.SetActive(false);

		var game = root.AddComponent<Game>();
		var ui = game.ui = root.AddComponent<UI>();
		var prefs = game.preferences = root.AddComponent<VSharedPreferences>();
		game.chords = root.AddComponent<Chord>();
		Add<EventSystem>(root, "EventSystem").gameObject.AddComponent<DragCorrector>();
		Add<AndroidExtras>(root, "AndroidExtras");
		ui.clickSnd = Add<AudioSource>(root, "click");
		ui.urlMoreGames = "https://example.invalid/more-games";
		ui.urlPolicy = "https://example.invalid/policy";
		// Three note banks, Notes0 to Notes2; only the last is built as a bass.
		game.soundList = new List<Sound> { Notes(root, "Notes0", false), Notes(root, "Notes1", false), Notes(root, "Notes2", true) };

		// Меню
		var menu = Go("Menu", root);
		ui.menuCanvasGroup = menu.AddComponent<CanvasGroup>();
		// Label puts a child object named Text under the button and returns that Text component.
		ui.playText = Label(Btn(menu, "Play", ui.btnPlay), "PLAY");
		ui.moreGamesText = Label(Btn(menu, "MoreGames", ui.btnMoreGames), "MORE GAMES");
		ui.policyText = Label(Btn(menu, "Policy", ui.btnPolicy), "Privacy Policy");
		Btn(menu, "Share", ui.btnShare);
		prefs.soundImage = Btn(menu, "Sound", ui.btnSound).image;
		// Sprite order is off, then on, because VSharedPreferences picks index 0 for false and 1
		// for true.
		prefs.soundSpriteList = Sprites("sound_off", "sound_on");
		prefs.vibrationImage = Btn(menu, "Vibro", ui.btnVibro).image;
		prefs.vibrationSpriteList = Sprites("vibro_off", "vibro_on");
		var intro = Add<StartStrings>(menu, "Intro");
		intro.gameObject.AddComponent<AudioSource>();
		intro.delay = 500;
		// Six empty children, String0 to String5, under Intro; their RectTransforms are what
		// StartStrings gets.
		intro.strings = Enumerable.Range(0, 6).Select(i => Go("String" + i, intro.gameObject).GetComponent<RectTransform>()).ToArray();

		// Выбор гитары и режима
		var choose = Go("Choose", root, false);
		ui.chooseCanvasGroup = choose.AddComponent<CanvasGroup>();
		for (int i = 0; i < 3; i++)
		{
			// A per-iteration copy: the lambda captures n, so Guitar1's click calls btnChoose(1);
			// capturing i would give every button 3, the value that ends the loop.
			int n = i;
			var b = Btn(choose, "Guitar" + i, () => ui.btnChoose(n));
			Img(Go("Case", b.gameObject), "Guitar");
			ui.guitarBtnList.Add(b);
		}
		for (int i = 0; i < 2; i++)
		{
			int n = i;
			var b = Btn(choose, "Mode" + i, () => ui.btnChooseMode(n));
			Img(Go("Mask", b.gameObject), "Guitar");
			Img(b.gameObject, "Icon");
			ui.guitarModeBtnList.Add(b);
		}
		Btn(choose, "Apply", ui.applyChoose);
		Btn(choose, "Back", ui.btnBack2);

		// Игровой экран
		var screen = Go("GameScreen", root, false);
		ui.gameCanvasGroup = screen.AddComponent<CanvasGroup>();
		Btn(screen, "Back", ui.btnBack);
		Btn(screen, "ChangeMode", ui.btnChangeMode);
		// One inactive GitarMode object is stored in both game.gitar and game.GuitarMode.
		var gitar = game.gitar = game.GuitarMode = Add<GitarMode>(screen, "GitarMode", false);
		gitar.game = game;
		gitar.bgImage = Img(screen, "Background");
		gitar.bgSpriteList = Sprites("bg0", "bg1", "bg2");
		gitar.strunList = Strings(gitar.gameObject);
		// Each string's Image sits on the string's own object, so the pointer-down trigger added
		// there is the IPointerDownHandler that a "down" action on that string finds. Because st
		// is a fresh variable on each iteration, each handler plays its own string.
		foreach (var st in gitar.strunList)
			st.image.OnPointerDownAsObservable().Subscribe(_ => st.play()); // the scene's event trigger
		gitar.SelectChord = Spr("slot_selected");
		gitar.UnselectChord = Spr("slot");
		gitar.selectChordIcon = Spr("chord_selected");
		gitar.chord6Obj = Go("Slots6", gitar.gameObject);
		// The Select index numbers the slots from 1: "Am" becomes button Slot61 with ChordText Am,
		// and "F" becomes Slot66.
		gitar.Chord6Buttons = "Am C D E G F".Split().Select((c, i) => Chord(gitar.chord6Obj, "Slot6" + (i + 1), c)).ToArray();
		gitar.chord4Obj = Go("Slots4", gitar.gameObject);
		gitar.Chord4Buttons = "E A D G".Split().Select((c, i) => Chord(gitar.chord4Obj, "Slot4" + (i + 1), c)).ToArray();
		gitar.ShowChordChoose = Btn(gitar.gameObject, "ShowChordChoose");
		var c6 = gitar.Choose6 = Go("Choose6", gitar.gameObject, false);
		// Each column lists its chords: "Am E7*" gives buttons Am and E7, and only E7 gets a
		// LockButton child.
		gitar.Chords61Button = Column(c6, "Chords61", "Am E7*");
		gitar.Chords62Button = Column(c6, "Chords62", "C Dm*");
		gitar.Chords63Button = Column(c6, "Chords63", "D Bm*");
		gitar.Chords64Button = Column(c6, "Chords64", "E Em");
		gitar.Chords65Button = Column(c6, "Chords65", "G B7*");
		gitar.Chords66Button = Column(c6, "Chords66", "A7 F*");
		var c4 = gitar.Choose4 = Go("Choose4", gitar.gameObject, false);
		gitar.Chords41Button = Column(c4, "Chords41", "E F*");
		gitar.Chords42Button = Column(c4, "Chords42", "A B*");
		gitar.Chords43Button = Column(c4, "Chords43", "D");
		gitar.Chords44Button = Column(c4, "Chords44", "G");

		// Play mode starts inactive beside GitarMode on the game screen and gets its own six
		// strings.
		var play = game.play = Add<PlayMode>(screen, "PlayMode", false);
		play.game = game;
		play.strunList = Strings(play.gameObject);
		play.struneColor = new Color(1, 0.8f, 0);
		play.pathTakt = Go("Path", play.gameObject).transform;
		play.playPauseBtn = Btn(play.gameObject, "AutoPlay", play.btnAutoPlay);
		play.playPauseSpriteList = Sprites("play", "pause");
		Btn(play.gameObject, "Restart", () => play.btnRestart(false));
		Btn(play.gameObject, "Tracks", () => play.btnShowPlayList(false));
		play.melodyObj = Go("Melodies", play.gameObject, false);
		play.melodyListTrans = Go("List", play.melodyObj).transform;
		Btn(play.melodyObj, "Ok", play.btnOkTrack);
		Btn(play.melodyObj, "CloseList", play.btnCloseTrack);
		play.dotPlaySprite = Spr("dot_play");
		play.dotDefaultSprite = Spr("dot");
		play.IdleIcon = Spr("track");
		play.lockSelectedSpriteList = Sprites("track_locked", "track_selected");
		// A star marks a closed track: "Scale Arpeggio Riff*" gives the names Scale, Arpeggio and
		// Riff, with isOpen true, true, false.
		play.trackGitar = new List<PlayMode.TrackGitar> { Tracks("Scale Arpeggio Riff*"), Tracks("Arpeggio Riff*"), Tracks("Walk Groove*") };

		// Templates sit under an inactive object, so the templates themselves get no lifecycle
		// calls.
		var prefabs = Go("Prefabs", root, false);
		// Both bar templates are built the same way: a 75 by 300 rect with six notes showing the
		// default dot.
		play.taktPrefab = Takt(prefabs, "Takt6", play.dotDefaultSprite);
		play.takt4Prefab = Takt(prefabs, "Takt4", play.dotDefaultSprite);
		var melody = Add<MelodyItem>(prefabs, "Melody");
		melody.button = melody.gameObject.AddComponent<Button>();
		melody.nameText = Txt(melody.gameObject, "Name", "");
		melody.iconImage = Img(melody.gameObject, "Icon");
		Go("Divider", melody.gameObject);
		play.melodyPrefab = melody.gameObject;

		// The popup starts hidden, and its message and YES caption are fixed text.
		var popup = game.rxPopup = Add<RxPopup>(root, "Popup", false);
		popup.messageText = Txt(popup.gameObject, "Message", "Open a new item for watching an ad?");
		popup.yesText = Label(Btn(popup.gameObject, "Yes", popup.OnYesButton), "YES");
		Btn(popup.gameObject, "Close", popup.OnClosePopupButton);

		// Аккорды (лад 0–6, -1 — струна не звучит) и табы (строки от тонкой струны к толстой, '$' — следующая струна, '#' — конец)
		var chords = game.chords;
		// Each spec is a name, then one fret per string: "am -1 0 2 2 1 0" gives name am and frets
		// -1, 0, 2, 2, 1, 0.
		chords.dict6 = Compositions("none 0 0 0 0 0 0", "am -1 0 2 2 1 0", "a -1 0 2 2 2 0", "c -1 3 2 0 1 0", "dm -1 -1 0 2 3 1",
			"d -1 -1 0 2 3 2", "bm -1 2 4 4 3 2", "e 0 2 2 1 0 0", "e7 0 2 0 1 0 0", "em 0 2 2 0 0 0", "g 3 2 0 0 0 3",
			"b7 -1 2 1 2 0 2", "a7 -1 0 2 0 2 0", "f 1 3 3 2 1 1");
		// The four-string table has four frets per chord; for example "d -1 -1 0 2" is d.
		chords.dict4 = Compositions("none 0 0 0 0", "e 0 2 2 -1", "f 1 3 3 -1", "a -1 0 2 2", "b -1 2 4 4", "d -1 -1 0 2", "g 3 5 5 -1");
		// All lines of one track share a width: Scale has six lines of 16 characters, Arpeggio six
		// of 10 and Riff six of 12.
		chords.trackList = new List<Chord.Track>
		{
			Track("Scale", "----------------$------------0-1-$--------0-2-----$--0-2-3---------$3---------------$----------------$#"),
			Track("Arpeggio", "--------0-$------1---$----2-----$--2-------$0---------$----------$#"),
			Track("Riff", "------------$------------$------------$------------$------2-3---$0-0-3-------$#"),
		};
		// Bass tracks have four lines, one per string, eight characters wide.
		chords.trackBassList = new List<Chord.Track>
		{
			Track("Walk", "--------$----0-2-$0-2-----$--------$#"),
			Track("Groove", "--------$--------$----0-2-$0-3-----$#"),
		};

		// Activation runs Awake and OnEnable on every component now active in the hierarchy; the
		// tick after it gives each one its Start and a first Update.
		root.SetActive(true);
		Engine.Tick(Step);
		return scene;
	}

	// One action of the player, then a frame.
	public void Do(string line)
	{
		// Only the first word is split off: "click Menu/Play" gives action click and argument
		// Menu/Play, and with no argument arg is null.
		var words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1].Trim() : null;
		// No key is pressed unless the action sets one, and a key counts as pressed only during
		// the single frame ticked at the end.
		var keys = new KeyCode[0];
		switch (words[0])
		{
			// A blank line runs no frame.
			case "": return;
			case "quit": quit = true; return;
			case "click":
				// Only an active, interactable button is chosen. If none fits, Find prints the
				// miss, nothing is clicked, and the frame still runs.
				var button = Find(arg, g => g.GetComponent<Button>() is Button b && b.interactable)?.GetComponent<Button>();
				button?.onClick.Invoke();
				break;
			case "down":
				// The pointer event carries no data, so handlers get only the call.
				Find(arg, g => g.GetComponent<IPointerDownHandler>() != null)?.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData(null));
				break;
			case "key":
				// Escape is the only key known; any other name is reported, and the frame runs
				// with no key.
				if (arg == "escape") keys = new[] { KeyCode.Escape };
				else Console.WriteLine("no key " + arg);
				break;
			case "wait":
				// Ticks while more than half a step is left, which rounds to the nearest count of
				// frames: "wait 1" runs 20 frames, "wait 0.02" runs none. With no argument
				// float.Parse throws, and Main prints the error. This action returns before the
				// frame below.
				for (float t = float.Parse(arg, CultureInfo.InvariantCulture); t > Step / 2; t -= Step) Engine.Tick(Step);
				return;
			case "show":
				// With no argument the whole tree is printed from the root; otherwise the first
				// active object matching the path is printed.
				var top = arg == null ? root : Find(arg, g => true);
				if (top) Show(top, "");
				break;
			default:
				// An unknown action runs no frame.
				Console.WriteLine("unknown: " + line);
				return;
		}
		Engine.Tick(Step, keys);
	}

	// The first active object whose path ends with the name.
	GameObject Find(string name, Func<GameObject, bool> fits)
	{
		// Matching "/" + name as a path suffix keeps whole names: "Play" matches Scene/Menu/Play
		// but not Scene/GameScreen/PlayMode/AutoPlay. All walks depth first from the root, so the
		// first match in that order wins.
		var found = All(root).FirstOrDefault(g => g.activeInHierarchy && ("/" + Path(g)).EndsWith("/" + name) && fits(g));
		if (found == null) Console.WriteLine("no " + name);
		return found;
	}

	/// <summary>
	/// Pre-order walk: the object, then each child's subtree in order, inactive objects included.
	/// </summary>
	static IEnumerable<GameObject> All(GameObject g) =>
		new[] { g }.Concat(g.transform.Cast<Transform>().SelectMany(t => All(t.gameObject)));

	/// <summary>
	/// Names joined from the root down, such as Scene/Menu/Play.
	/// </summary>
	static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;

	/// <summary>
	/// Prints the subtree indented two spaces per level, skipping inactive objects with everything
	/// below them, and Sound objects with their many note sources.
	/// </summary>
	static void Show(GameObject g, string indent)
	{
		if (!g.activeSelf || g.GetComponent<Sound>()) return;
		var line = indent + g.name;
		if (g.GetComponent<Text>() is Text text) line += " \"" + text.text + "\"";
		// Shows the override sprite if one is set, else the sprite, then the color with at most
		// two decimals in invariant culture; a white button image named Play prints [Play
		// 1,1,1,1].
		if (g.GetComponent<Image>() is Image i)
			line += FormattableString.Invariant($" [{i.overrideSprite?.name} {i.color.r:0.##},{i.color.g:0.##},{i.color.b:0.##},{i.color.a:0.##}]");
		if (g.GetComponent<CanvasGroup>() is CanvasGroup c) line += FormattableString.Invariant($" alpha {c.alpha:0.##}");
		if (g.GetComponent<Button>() is Button b && !b.interactable) line += " (off)";
		Console.WriteLine(line);
		foreach (Transform t in g.transform) Show(t.gameObject, indent + "  ");
	}

	/// <summary>
	/// Parents the object before setting its active flag; an object made active under an inactive
	/// parent is still inactive in the hierarchy.
	/// </summary>
	static GameObject Go(string name, GameObject parent, bool active = true)
	{
		var g = new GameObject(name);
		g.transform.SetParent(parent.transform);
		g.SetActive(active);
		return g;
	}

	static T Add<T>(GameObject parent, string name, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

	/// <summary>
	/// A sprite here is only a named object, and that name is what Show prints.
	/// </summary>
	static Sprite Spr(string name) => new Sprite { name = name };

	static List<Sprite> Sprites(params string[] names) => names.Select(Spr).ToList();

	/// <summary>
	/// The sprite takes the object's name, so each image prints as its own name.
	/// </summary>
	static Image Img(GameObject parent, string name)
	{
		var image = Add<Image>(parent, name);
		image.sprite = Spr(name);
		return image;
	}

	static Text Txt(GameObject parent, string name, string text)
	{
		var t = Add<Text>(parent, name);
		t.text = text;
		return t;
	}

	static Text Label(Button button, string text) => Txt(button.gameObject, "Text", text);

	/// <summary>
	/// Every button is an Image object with a Button added; the listener is optional, and slots and
	/// lock buttons get none here.
	/// </summary>
	static Button Btn(GameObject parent, string name, UnityAction onClick = null)
	{
		var button = Img(parent, name).gameObject.AddComponent<Button>();
		if (onClick != null) button.onClick.AddListener(onClick);
		return button;
	}

	static Button Chord(GameObject parent, string name, string chord)
	{
		var button = Btn(parent, name);
		Txt(button.gameObject, "ChordText", chord);
		return button;
	}

	// A column of the chooser: each chord a button, "*" gives it a lock.
	static Button[] Column(GameObject parent, string name, string chords)
	{
		var column = Go(name, parent);
		return chords.Split().Select(c =>
		{
			// The star is cut from both the object name and the label, so a lock shows only as the
			// child button.
			var button = Chord(column, c.TrimEnd('*'), c.TrimEnd('*'));
			if (c.EndsWith("*")) Btn(button.gameObject, "LockButton");
			return button;
		}).ToArray();
	}

	// Each AudioSource is named after its note: a guitar has 31 semitones up from E2, a bass the G, D, A and E strings, frets 0–6.
	static Sound Notes(GameObject parent, string name, bool bass)
	{
		// Each name is the note letter plus octave n / 12. Guitar n runs from 28 to 58, that is
		// from E2 (28 % 12 = 4) to A#4. The bass strings start at 31, 26, 21 and 16, giving G2,
		// D2, A1 and E1, with seven frets each: 28 sources in that order.
		string[] names = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
		var sound = Add<Sound>(parent, name);
		sound.isBass = bass;
		foreach (int first in bass ? new[] { 31, 26, 21, 16 } : new[] { 28 })
			for (int n = first; n < first + (bass ? 7 : 31); n++)
				Add<AudioSource>(sound.gameObject, names[n % 12] + n / 12);
		return sound;
	}

	/// <summary>
	/// Six strings, each with two positions in step: y = 100 - 40i in entry 0 and 180 - 40i in
	/// entry 1, so string 2 gets (0, 20) and (0, 100).
	/// </summary>
	static List<Struna> Strings(GameObject parent) => Enumerable.Range(0, 6).Select(i =>
	{
		var st = Add<Struna>(parent, "Struna" + i);
		st.image = st.gameObject.AddComponent<Image>();
		st.image.sprite = Spr("string");
		st.pos6and4V3 = new List<Vector3> { new Vector3(0, 100 - 40 * i), new Vector3(0, 180 - 40 * i) };
		st.struna6and4Sprite = Sprites("string6", "string4");
		return st;
	}).ToList();

	/// <summary>
	/// A bar of six notes, each an Image with the given dot and an empty Fret text; imageList and
	/// textList share indexes.
	/// </summary>
	static GameObject Takt(GameObject parent, string name, Sprite dot)
	{
		var takt = Add<Takt>(parent, name);
		takt.GetComponent<RectTransform>().sizeDelta = new Vector2(75, 300);
		for (int j = 0; j < 6; j++)
		{
			var note = Add<Image>(takt.gameObject, "Note" + j);
			note.sprite = dot;
			takt.imageList.Add(note);
			takt.textList.Add(Txt(note.gameObject, "Fret", ""));
		}
		return takt.gameObject;
	}

	static PlayMode.TrackGitar Tracks(string names) => new PlayMode.TrackGitar
	{
		nameTrack = names.Split().Select(n => n.TrimEnd('*')).ToList(),
		isOpen = names.Split().Select(n => !n.EndsWith("*")).ToList(),
	};

	/// <summary>
	/// Words after the name are parsed as ints, so a word that is not a number throws
	/// FormatException.
	/// </summary>
	static List<Chord.Composition> Compositions(params string[] specs) => specs.Select(s => s.Split()).Select(w => new Chord.Composition
	{
		name = w[0],
		frets = w.Skip(1).Select(int.Parse).ToList(),
	}).ToList();

	/// <summary>
	/// Every track gets tempo 30 and an empty artist.
	/// </summary>
	static Chord.Track Track(string title, string tabs) => new Chord.Track { title = title, artist = "", tempo = 30, tabs = tabs };
}
