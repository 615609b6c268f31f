/*
 * Drives the guitar play screen: it picks the 6-string or 4-string layout from game.choose, wires
 * slot buttons and their chooser columns with UniRx streams, and loads each string's AudioSource
 * clip for the chosen chord. Awake builds every subscription once, and several of them rerun on
 * each enable, with StartWith also firing them at subscription. A chooser click copies the picked
 * name into its slot and calls SetChord. A slot click plays that slot's chord, or sends "none"
 * when it matches chordCurrent. Locked chords keep a LockButton until the popup's result stream
 * reports ShowResult.Finished, which stores a PlayerPrefs flag keyed by mode and lowercased chord
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using DG.Tweening;
using UnityEngine.Advertisements;

public class GitarMode : MonoBehaviour {
    public Game game;
    /// <summary>
    /// Strings, indexed 0 to 5. SetChord fills index 5 - i from fret i, and in 4-string mode only
    /// indices 2 to 5 are used while init hides 0 and 1.
    /// </summary>
    public List<Struna> strunList;
    [Header("Объекты")]
    public List<ThreeChord> threeChord;
    public List<ThreeChord> threeChord4;
    public List<Image> dotImageList;
    /// <summary>
    /// Slot panels for each mode. init shows the one matching game.choose, and the chooser toggle
    /// slides it out against Choose6 or Choose4.
    /// </summary>
    public GameObject chord6Obj;
    public GameObject chord4Obj;
    public Image bgImage;


    [Header("Ресурсы")]
    public List<Sprite> chordBtnSprite;
    public List<Sprite> closeBtnSprite;
    public List<Sprite> bgSpriteList;

    [Header("Debug")]
    public string chordCurrent;

    [Header("Настройки")]
    public List<LockGitar> gitarLockList;


    [System.Serializable]
    public class LockGitar
    {
        public List<LockChord> chordList;
    }

    [System.Serializable]
    public class LockChord
    {
        public List<bool> isLock;
    }


    #region +Ubdate

    [Header("Ubdate")]
    public static GitarMode Instance; // Singleton

    private CompositeDisposable disposable;

    /// <summary>
    /// Slot backgrounds: SelectChord marks the slot whose chord was picked, and UnselectChord marks
    /// the rest.
    /// </summary>
    public Sprite SelectChord;
    public Sprite UnselectChord;

    public Button[] Chord6Buttons;
    public Button[] Chord4Buttons;

    /// <summary>
    /// Slot buttons of the active mode, reassigned on every enable. Index i pairs with list[i].
    /// </summary>
    Button[] chordButtons;

    public Sprite selectChordIcon;

    public Button ShowChordChoose;
    public GameObject Choose6, Choose4;

    /// <summary>
    /// Chooser columns for the six slots. Column n is paired by position with Chord6Buttons[n-1]
    /// through Zip, so the order of these arrays must match the slots.
    /// </summary>
    public Button[] Chords61Button;
    public Button[] Chords62Button;
    public Button[] Chords63Button;
    public Button[] Chords64Button;
    public Button[] Chords65Button;
    public Button[] Chords66Button;

    public Button[] Chords41Button;
    public Button[] Chords42Button;
    public Button[] Chords43Button;
    public Button[] Chords44Button;

    /// <summary>
    /// Chooser columns of the active mode, in the same order as chordButtons.
    /// </summary>
    private Button[][] list;

    private void Awake()
    {

        disposable = new CompositeDisposable();

        Ubdate();
    }

    private void Ubdate()
    {
        Instance = this;

        #region +Выбор гитары и программный запуск

        // Runs at subscription through StartWith and again on each enable, so the later enable
        // streams that read chordButtons and list find them set. They rely on being subscribed
        // after this one.
        this.OnEnableAsObservable().StartWith(Unit.Default).Subscribe(x => 
        {
            chordButtons = game.choose == 2 ? Chord4Buttons : Chord6Buttons;
            list = game.choose == 2 ? new Button[][] { Chords41Button, Chords42Button, Chords43Button, Chords44Button }
                                    : new Button[][] { Chords61Button, Chords62Button, Chords63Button, Chords64Button
                                        ,Chords65Button, Chords66Button};
        });

        #endregion

        #region +Отслеж клик по НЕ ПОКУП аккорду

        // Covers every chooser button of both modes, subscribed once whatever the mode. For a
        // button with a LockButton child, two streams merge: a PlayerPrefs check at start and on
        // each enable, and a click that opens rxPopup and waits for its next result. Only
        // ShowResult.Finished as that first result stores the flag and closes the popup; any other
        // first result ends the wait without unlocking. A true from either stream hides the lock.
        new Button[][] { Chords61Button, Chords62Button, Chords63Button, Chords64Button
                        ,Chords65Button, Chords66Button ,Chords41Button, Chords42Button, Chords43Button, Chords44Button}
                        .ToObservable().SelectMany(s => s.ToObservable()).SelectMany(b => Observable.Return(b.gameObject.Child("LockButton")).Where(lb => lb != null).SelectMany(lb => {
                            return Observable.Merge(lb.GetComponent<Button>().OnClickAsObservable().Do(_ => game.ui.clickSnd.Play()).Do(_ => game.rxPopup.gameObject.SetActive(true))
                                .SelectMany(_ => game.rxPopup.getResult.Take(1).Where(r => r == ShowResult.Finished).Select(__ => true)).Do(_ => PlayerPrefs.SetInt("unlock"+game.choose+
                                b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower(), 1)).Do(_ => game.rxPopup.gameObject.SetActive(false)),
                                 this.OnEnableAsObservable().StartWith(Unit.Default)
                                     .Select(_ => PlayerPrefs.GetInt("unlock"+game.choose+b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower()) == 1))
                            .Do(unlock =>  { lb.SetActive(!unlock); });
                        }))
                        .Subscribe();
        
        #endregion

        #region +Отслеж клик НА аккорд

        // On each enable, walks the slot/column pairs and finds chooser buttons whose text matches
        // the slot's. An unlocked match passes straight on. A locked match gets its icon cleared,
        // and the column's first unlocked button replaces it: its text is copied into the slot and
        // it is emitted instead. Example: the slot shows "Dm", Dm is locked and "Am" is the first
        // unlocked chord, so the slot becomes "Am" and Am's icon is selected. If nothing is
        // unlocked, nothing is emitted.
        this.OnEnableAsObservable().StartWith(Unit.Default).SelectMany(_ =>
        list.ToObservable().Zip(chordButtons.ToObservable(), (c1, c2) => new { cs = c1, cb = c2 })
        .SelectMany(p =>
        {
            return p.cs.ToObservable().Where(bs => bs.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower() == p.cb.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower())
                      .GroupBy(bs => PlayerPrefs.GetInt("unlock" + game.choose + bs.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower()) != 1)
                      .SelectMany(gp => !gp.Key ? gp : gp.Do(sb => sb.SelectIcon(false))
                          .SelectMany(__ => p.cs.ToObservable().Where(b => PlayerPrefs.GetInt("unlock" + game.choose + b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower()) == 1).Take(1))
                          .Do(defaultChord => p.cb.gameObject.Child("ChordText").GetComponent<Text>().text = defaultChord.gameObject.Child("ChordText").GetComponent<Text>().text));
        }))
        .Subscribe(bs => bs.SelectIcon(true));

        #endregion

        #region +Отслеж клик на аккорды

        //------------Аккорды 6стр------------
        new Button[][] { Chords61Button,Chords62Button,Chords63Button,Chords64Button,Chords65Button,Chords66Button}.ToObservable()
            .Zip(Chord6Buttons.ToObservable(), (c1, c2) => new { cs = c1, cb = c2 })
            .SelectMany(p => p.cs.ToObservable().SelectMany(b => b.OnClickAsObservable().Select(_ => b))
            .Do(_ => game.ui.clickSnd.Play())
            .Do(btn => {

                // Keeps one selected icon per column, while the slot highlight is cleared on every
                // slot of the active mode. Afterwards the name is lowercased for SetChord and
                // written back to the slot with its first letter upper-cased, e.g. "AM7" gives
                // "am7" and slot text "Am7". The text must be non-empty for ch[0].
                p.cs.ToList().ForEach(b => b.SelectIcon(false));

                chordButtons.ToList().ForEach(b => b.image.sprite = UnselectChord);

                btn.SelectIcon(true);

                p.cb.image.sprite = SelectChord;   //выделение аккорда

            })
            .Select(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower())
            .Do(ch => p.cb.gameObject.Child("ChordText").GetComponent<Text>().text = char.ToUpper(ch[0]) + ch.Substring(1)))
            .Subscribe(SetChord);

        //------------Аккорды ПИЖОНА------------
        new Button[][] { Chords41Button, Chords42Button, Chords43Button, Chords44Button}.ToObservable()
            .Zip(Chord4Buttons.ToObservable(), (c1, c2) => new { cs = c1, cb = c2 })
            .SelectMany(p => p.cs.ToObservable().SelectMany(b => b.OnClickAsObservable().Select(_ => b))
            .Do(_ => game.ui.clickSnd.Play())
            .Do(btn => {

                // Same handling as the 6-string columns, applied to the four 4-string columns and
                // Chord4Buttons.
                p.cs.ToList().ForEach(b => b.SelectIcon(false));

                chordButtons.ToList().ForEach(b => b.image.sprite = UnselectChord);
             
                btn.SelectIcon(true);

                p.cb.image.sprite = SelectChord;    //выделение аккорда

            })
            .Select(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower())
            .Do(ch => p.cb.gameObject.Child("ChordText").GetComponent<Text>().text = char.ToUpper(ch[0]) + ch.Substring(1)))
            .Subscribe(SetChord);


        #endregion

        #region +Сброс выбора аккорда

        // Each enable starts with no slot highlighted. chordCurrent and the string sources keep
        // their last values until init or a click changes them.
        this.OnEnableAsObservable().StartWith(Unit.Default)
            .SelectMany(_ => chordButtons.ToObservable())
            .Subscribe(b => b.image.sprite = UnselectChord);   //выделение аккорда

        #endregion

        #region +Отслеж клик на кнопки аккордов

        //------------Кнопки 6стр------------
        Chord6Buttons.ToObservable().SelectMany(b => b.OnClickAsObservable().Select(_ => b))
            .Do(_ => game.ui.clickSnd.Play())
            .Do(_ => Chord6Buttons.ToList().ForEach(b => b.image.sprite = UnselectChord))
            .GroupBy(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower() == chordCurrent)
            .SelectMany(gp => gp.Key ? gp.Select(_ => "none")
                                     : gp.Do(b => b.image.sprite = SelectChord).Select(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower()))
            .Subscribe(SetChord);

        //------------Кнопки ПИЖОНА------------
        Chord4Buttons.ToObservable().SelectMany(b => b.OnClickAsObservable().Select(_ => b))
            .Do(_ => game.ui.clickSnd.Play())
            .Do(_ => Chord4Buttons.ToList().ForEach(b => b.image.sprite = UnselectChord))
            .GroupBy(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower() == chordCurrent)
            .SelectMany(gp => gp.Key ? gp.Select(_ => "none")
                                     : gp.Do(b => b.image.sprite = SelectChord).Select(b => b.gameObject.Child("ChordText").GetComponent<Text>().text.ToLower()))
            .Subscribe(SetChord);

        #endregion


        #region +Отслеж кнопки выбора аккорда

        // Toggles between the slot panel and the chooser of the active mode. It fires on a button
        // click, or when this object is disabled while the chooser is showing, which runs the
        // closing sequence. Each Sequence is built paused and started in Subscribe. Opening slides
        // the slot panel to x 120 in 0.3 s and deactivates it, jumps the toggle button to local x
        // 204, then slides the chooser in to 0. Closing mirrors this with the chooser going to 366
        // and the button to 440. OnPlay makes the button non-interactive, and completion
        // re-enables it.
        Observable.Merge(ShowChordChoose.OnClickAsObservable().Do(_ => game.ui.clickSnd.Play()),
            this.OnDisableAsObservable().Where(_ => !(game.choose == 2 ? chord4Obj : chord6Obj).activeSelf)).Select(_ => 
        game.choose == 2 ? new { chord = chord4Obj, choose = Choose4 } : new { chord = chord6Obj, choose = Choose6 } )
        .Select(p => p.chord.activeSelf ? DOTween.Sequence().Pause().Append(p.chord.GetComponent<RectTransform>().DOAnchorPosX(120f, 0.3f)
        .OnComplete(() => { p.chord.SetActive(false); }))
        .Join(ShowChordChoose.GetComponent<RectTransform>().DOLocalMoveX(204f, 0f).OnPlay(() => ShowChordChoose.interactable = false))
        .Append(p.choose.GetComponent<RectTransform>().DOAnchorPosX(0f, 0.3f).OnPlay(() => p.choose.SetActive(true)))
        .OnComplete(()=> ShowChordChoose.interactable = true)
        
        : DOTween.Sequence().Pause().Append(p.choose.GetComponent<RectTransform>().DOAnchorPosX(366f, 0.3f).OnComplete(() => p.choose.SetActive(false)))
        .Join(ShowChordChoose.GetComponent<RectTransform>().DOLocalMoveX(440f, 0f).OnPlay(() => ShowChordChoose.interactable = false))
        .Append(p.chord.GetComponent<RectTransform>().DOAnchorPosX(0f, 0.3f).OnPlay(() => p.chord.SetActive(true)))
        .OnComplete(() => ShowChordChoose.interactable = true)).Subscribe(seq => seq.Play());      

        #endregion
    }

    private void OnDisable()
    {
        // Silences every AudioSource in the scene except the shared click sound whenever this
        // object is disabled. This runs alongside the OnDisable stream set up in Ubdate.
        foreach(var aus in FindObjectsOfType<AudioSource>())
        {
            if (aus != game.ui.clickSnd)
                aus.Stop();
        }
    }

    #endregion

    public void init()
    {
        // Resets chordCurrent to "none" before the layout changes. SetChord still looks "none" up
        // in the chord list like any other name.
        SetChord("none");

        // The 4-string layout hides strings 0 and 1, matching SetChord, which fills only indices 2
        // to 5 in that mode.
        strunList[0].gameObject.SetActive(game.choose == 2?false :true);
        strunList[1].gameObject.SetActive(game.choose == 2 ? false : true);

        chord4Obj.SetActive(game.choose == 2 ? true : false);
        chord6Obj.SetActive(game.choose == 2 ? false : true);

        foreach (var struna in strunList)
        {
            // pos6and4V3 holds one position per layout: index 0 for six strings, 1 for four.
            struna.transform.localPosition = struna.pos6and4V3[game.choose == 2 ? 1 : 0];
        }
    }

    public void SetChord(string name)
    {
        // Set before the lookup, so it changes even when no composition has this name. The strings
        // then keep their previous sources.
        chordCurrent = name;

        if (game.choose != 2)
        {
            // frets has one entry per string, with -1 for a string left silent. Clips come from
            // game.soundList[game.choose], indexed [row, fret].
            Chord.Composition comp = game.chords.dict6.FirstOrDefault(x => x.name == name);
            if (comp == null)
            {
                print("NOT FIND NAME"); return;
            }

            for (int i = 0; i < comp.frets.Count; i++)
            {
                // Fret i goes to strunList[5 - i] with clip row 6 - i. Example: with frets {-1, 3,
                // 2, 0, 1, 0}, i = 0 clears strunList[5]'s source, i = 1 gives strunList[4]
                // sound[5, 3], and i = 5 gives strunList[0] sound[1, 0].
                strunList[5 - i].source = comp.frets[i] == -1 ? null : game.soundList[game.choose].sound[6 - i, comp.frets[i]];
            }
        }
        else//4струнка
        {
            Chord.Composition comp = game.chords.dict4.FirstOrDefault(x => x.name == name);
            if (comp == null)
            {
                print("NOT FIND NAME"); return;
            }

            for (int i = 0; i < comp.frets.Count; i++)
            {
                // Fret i goes to strunList[5 - i] with clip row 4 - i: i = 0 sets strunList[5]
                // from row 4, and i = 3 sets strunList[2] from row 1. With four frets only strings
                // 2 to 5 are touched.
                strunList[3 - i + 2].source = comp.frets[i] == -1 ? null : game.soundList[game.choose].sound[4 - i, comp.frets[i]];
            }
        }
    }
}
