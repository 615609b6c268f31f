/*
 * Plays a guitar or bass tablature. The chosen melody's tab string is parsed into per-string
 * columns of frets, drawn as a scrolling strip of column views, and stepped through over time. In
 * manual mode, Update pauses at each column that holds a note and waits for a tap on a highlighted
 * string, which plays that column and resumes. In auto mode, every note column plays by itself.
 * ChangeTakt must load a column's sources into the strings before PlaySound plays them. Locked
 * melodies unlock through a rewarded-ad popup, kept in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayMode : MonoBehaviour
{
    #region Subscript

    /// <summary>
    /// Shared state used throughout: choose picks the instrument (2 means the four-string mode),
    /// plus sound banks, chord data, the click sound and the ad popup.
    /// </summary>
    public Game game;

    /// <summary>
    /// track holds one list per string (six, or four when choose is 2). Entry i of each list is
    /// column i: -1 for a rest, otherwise a one-digit fret. Every list must have the same length,
    /// because columns are counted from track[0] and used to index all strings.
    /// </summary>
    [Header("Объекты и Листы")]
    public List<int>[] track;

    public List<Struna> strunList;
    public GameObject taktPrefab;
    public GameObject takt4Prefab;
    public Transform pathTakt;
    /// <summary>
    /// Column views exist only for columns that hold a note, so a list position differs from the
    /// column index; Takt.number keeps the column index.
    /// </summary>
    public List<Takt> taktList;
    public Sprite dotPlaySprite;
    public Sprite dotDefaultSprite;
    public GameObject melodyObj;
    public GameObject melodyPrefab;
    public Transform melodyListTrans;
    public List<MelodyItem> melodyItemList;
    public List<Sprite> lockSelectedSpriteList;
    public Sprite IdleIcon;
    public List<Sprite> playPauseSpriteList;
    public Button playPauseBtn;

    /// <summary>
    /// timer counts seconds since the last step and returns to 0 on each step; it also gives the
    /// fractional scroll between columns.
    /// </summary>
    [Header("Параметры")]
    public float timer;

    /// <summary>
    /// Index of the next column Update will process. After a step it points one past the column
    /// just handled, which is why taps and auto-play use num - 1.
    /// </summary>
    public int num;
    /// <summary>
    /// Whether Update advances. Manual mode clears it at each note column, and a tap on a
    /// highlighted string sets it again.
    /// </summary>
    public bool isPlay;
    public BoolReactiveProperty isAutoPlay;

    /// <summary>
    /// Playlist for one instrument, picked by game.choose. nameTrack[i] is a melody title and
    /// isOpen[i] says whether it is free without an unlock.
    /// </summary>
    [Serializable]
    public class TrackGitar
    {
        public List<string> nameTrack;
        public List<bool> isOpen;
    }

    public Chord.Track trackInfo;
    /// <summary>
    /// Title of the selected playlist item. It stays null until the first playlist build, and the
    /// buttons do nothing while it is null.
    /// </summary>
    public string currentMelody;

    #endregion

    #region Settings

    /// <summary>
    /// pace is columns per minute, set to tempo * 8 by SetTrack. One step lasts 60 / pace seconds:
    /// tempo 15 gives 120 and a half-second step.
    /// </summary>
    [Header("Настройки")]
    public float pace = 0;

    public Color struneColor;

    public List<TrackGitar> trackGitar;

    #endregion


    // Use this for initialization
    void Start()
    {
        // OnEnable has already run and built the playlist by now; Start parses and draws the
        // current track once more, then wires the input.
        SetTrack();


        GenTrack();
        ShowSelectedStrun(0);


        RxSubscribe();
    }

    private void Update()
    {
        // Runs only while playing and until the last column has been stepped.
        if (isPlay && num < track[0].Count)
        {
            timer += Time.deltaTime;

            // Each step handles column num: it loads that column's sounds and highlights the next
            // note column from it. Then it either plays the column (auto) or pauses there if the
            // column holds a note, so the user must tap.
            if (timer >= 60 / pace)
            {
                timer = 0;

                ChangeTakt(num);
                ShowSelectedStrun(num);

                if (isAutoPlay.Value)
                {
                    PlaySound(num);
                }
                else
                {
                    if (checkTakt(num))
                        isPlay = false;
                }

                num++;
            }

            // Column i sits at -i * width inside pathTakt, so shifting pathTakt right by num *
            // width plus the elapsed fraction keeps the current column near otstupX. Example: num
            // 3, halfway through a step, gives 330 + 225 + 37.5 = 592.5.
            pathTakt.localPosition = new Vector3(otstupX + num * width + timer / (60 / pace) * width, 0, 0);
        }
    }

    /// <summary>
    /// GenTrack spaces columns by the prefab's own width, so this 75 must equal that width for the
    /// strip to line up with the scroll.
    /// </summary>
    private float otstupX = 330;
    private float width = 75;

    /// <summary>
    /// Holds the playlist items' click subscriptions; it is cleared on every playlist rebuild so
    /// that destroyed items stop reacting.
    /// </summary>
    private CompositeDisposable disposable;

    void OnEnable()
    {
        // Must exist before btnShowPlayList below adds to it, since OnEnable runs before Start.
        disposable = new CompositeDisposable();

        isAutoPlay.Value = false;


        for (int i = 0; i < taktList.Count; i++)
        {
            Destroy(taktList[i].gameObject);
        }

        taktList.Clear();

        // Strings 5 and 6 are hidden in four-string mode, so strunList needs at least six entries.
        strunList[4].gameObject.SetActive(game.choose != 2);
        strunList[5].gameObject.SetActive(game.choose != 2);

        foreach (var st in strunList)
        {
            st.transform.localPosition = st.pos6and4V3[game.choose == 2 ? 1 : 0];
        }

        btnShowPlayList(true);

        // Runs six times at 0.1 s intervals and each time resets every string's colour and sprite.
        // Highlights set in the first 0.6 s, such as those from the playlist build above, turn
        // white.
        Observable.Interval(TimeSpan.FromSeconds(0.1f)).Take(6).Subscribe(_ =>
        {
            foreach (var st in strunList)
            {
                st.image.color = Color.white;
                st.image.sprite = st.struna6and4Sprite[game.choose == 2 ? 1 : 0];
            }
        });
    }


    void OnDisable()
    {
        // Stops every AudioSource found in the scene except the UI click sound, so notes and fades
        // don't keep sounding after this mode is left.
        foreach (var s in FindObjectsOfType<AudioSource>())
        {
            if (s != game.ui.clickSnd)
                s.Stop();
        }
    }

    void RxSubscribe()
    {
        for (int i = 0; i < strunList.Count; i++)
        {
            // Copy of the loop index, so each handler keeps its own string number instead of the
            // shared loop variable.
            int ii = i;

            strunList[i].GetComponent<Image>().OnPointerDownAsObservable().Subscribe(_ => { ClickStruna(ii); })
                .AddTo(this);
        }

        isAutoPlay.Subscribe(b =>
        {
            playPauseBtn.image.sprite = playPauseSpriteList[b ? 1 : 0];
        }).AddTo(this);
    }

    /// <summary>
    /// A tap on a highlighted string jumps to the next note column, plays it and resumes stepping.
    /// A tap on any other string only replays that string's current source.
    /// </summary>
    void ClickStruna(int n)
    {
        if (taktList.Count == 0)
            return;


        int plus = 0;

        // plus is the distance from num - 1 to the first note column within ten columns. At the
        // start, num is 0 and column 0 has a note: checkTakt(-1) fails and checkTakt(0) passes, so
        // plus is 1, column 0 plays and num becomes 1. After Update pauses on note column k, num
        // is k + 1 and plus is 0. With no note in range, plus stays 0.
        for (int i = 0; i < 10; i++)
        {
            if (checkTakt(num + i - 1))
            {
                plus = i;
                break;
            }
        }

        if (strunList[n].isBePlay)
        {
            num += plus;

            ChangeTakt(num - 1);
            ShowSelectedStrun(num);

            PlaySound(num - 1);

            isPlay = true;
        }
        else
        {
            strunList[n].play();
        }
    }

    /// <summary>
    /// Rebuilds track from trackInfo.tabs, read one character at a time in blocks: one segment per
    /// string, separated by '$'. After the last string's '$', input returns to the first string.
    /// Digits add a fret, '-' adds a rest and other characters are skipped. '#' pads four rest
    /// columns onto every string and ends parsing.
    /// </summary>
    public void SetTrack()
    {
        track = game.choose != 2 ? new List<int>[6] : new List<int>[4];

        for (int i = 0; i < track.Length; i++)
        {
            track[i] = new List<int>();
        }

        pace = trackInfo.tempo * 8;


        string tabs = trackInfo.tabs;

        int num_string = 0;

        for (int i = 0; i < tabs.Length; i++)
        {
            char c = tabs[i];
            int txt_to_digit;

            if (int.TryParse(c.ToString(), out txt_to_digit))
            {
                track[num_string].Add(txt_to_digit);
            }
            else
            {
                if (c == '-')
                    track[num_string].Add(-1);

                if (c == '$')
                    num_string++;

                if (c == '#')
                {
                    for (int j = 0; j < 4; j++)
                    {
                        for (int g = 0; g < track.Length; g++)
                        {
                            track[g].Add(-1);
                        }
                    }

                    return;
                }
            }

            // Wraps after the last string. For a bass, "1-$-2$--$--$#" gives track[0] [1,-1],
            // track[1] [-1,2], track[2] and track[3] [-1,-1], then four rests on each string: six
            // columns in all.
            if (num_string == (game.choose != 2 ? 6 : 4))
                num_string = 0;
        }
    }


    /// <summary>
    /// Recreates the strip with one Takt per column that holds a note. Each Takt is named and
    /// numbered by its column index and gets a fret label per string; labels for rests are hidden.
    /// </summary>
    public void GenTrack()
    {
        var width = taktPrefab.GetComponent<RectTransform>().sizeDelta.x;

        for (int i = 0; i < taktList.Count; i++)
        {
            Destroy(taktList[i].gameObject);
        }

        taktList.Clear();

        for (int i = 0; i < track[0].Count; i++)
        {
            if (!checkTakt(i))
                continue;

            // The four-row prefab is used when choose is 2.
            GameObject tk = Instantiate(game.choose != 2 ? taktPrefab : takt4Prefab);
            tk.transform.SetParent(pathTakt);
            tk.transform.localScale = Vector3.one;
            tk.name = "takt_" + i;
            tk.transform.localPosition = Vector3.left * i * width;

            Takt tak = tk.GetComponent<Takt>();
            tak.number = i;

            taktList.Add(tak);

            // перебор струн
            for (int j = 0; j < track.Length; j++)
            {
                if (track[j][i] == -1)
                {
                    tak.textList[j].transform.parent.gameObject.SetActive(false);

                    // In four-string mode, labels 4 and 5 are hidden too, but only in columns
                    // where some string has a rest.
                    if (game.choose == 2)
                    {
                        tak.textList[4].transform.parent.gameObject.SetActive(false);
                        tak.textList[5].transform.parent.gameObject.SetActive(false);
                    }
                }
                else
                {
                    tak.textList[j].text = track[j][i].ToString();
                }
            }
        }
    }

    /// <summary>
    /// True when column n exists and at least one string has a note there. Any n out of range gives
    /// false, including negatives from num - 1 and look-ahead past the end.
    /// </summary>
    private bool checkTakt(int n)
    {
        if (n >= track[0].Count || n < 0)
            return false;

        for (int i = 0; i < track.Length; i++)
        {
            if (track[i][n] != -1)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Points each string at the sound for column n, using sound row i + 1 (rows start at 1) and
    /// the fret as the column. For a rest, the string falls back to its open sound (fret 0), but
    /// only while its current source isn't playing. Only negative n is rejected; n must also be
    /// below the column count.
    /// </summary>
    void ChangeTakt(int n)
    {
        if (n < 0)
            return;

        for (int i = 0; i < track.Length; i++)
        {
            if (track[i][n] != -1)
            {
                strunList[i].source = game.soundList[game.choose].sound[i + 1, track[i][n]];
            }
            else
            {
                if (strunList[i].source != null)
                {
                    if (!strunList[i].source.isPlaying)
                    {
                        strunList[i].source = game.soundList[game.choose].sound[i + 1, 0];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks from column n up to nine columns ahead for the first note column. Strings with a note
    /// there are coloured and flagged isBePlay for ClickStruna, the others are cleared, and that
    /// column's dots switch to the play sprite at 65×65. Each empty column passed on the way clears
    /// every string, so with no note in range all strings end white and unflagged.
    /// </summary>
    void ShowSelectedStrun(int n)
    {
        if (n < 0)
            return;

        for (int k = 0; k < 10; k++)
        {
            if (checkTakt(n + k))
            {
                // перебор струн
                for (int i = 0; i < (game.choose != 2 ? 6 : 4); i++)
                {
                    // если для данной струны есть нота, то закрашиваем её
                    if (track[i][n + k] >= 0)
                    {
                        strunList[i].image.color = struneColor;
                        strunList[i].isBePlay = true;

                        // taktList skips empty columns, so the view is found by its column number,
                        // not its position.
                        if (taktList.Any(x => x.number == n + k))
                        {
                            foreach (var img in taktList.FirstOrDefault(x => x.number == n + k).imageList)
                            {
                                img.sprite = dotPlaySprite;
                                img.GetComponent<RectTransform>().sizeDelta = new Vector2(65, 65);
                            }
                        }
                    }
                    else
                    {
                        strunList[i].image.color = Color.white;
                        strunList[i].isBePlay = false;
                    }
                }

                break;
            }
            else
            {
                foreach (var st in strunList)
                {
                    st.image.color = Color.white;
                    st.isBePlay = false;
                }
            }
        }
    }

    /// <summary>
    /// Plays every string with a note in column n through the sources ChangeTakt last assigned, so
    /// ChangeTakt(n) must run first to get the right pitches.
    /// </summary>
    void PlaySound(int n)
    {
        if (n < 0)
            return;

        for (int j = 0; j < track.Length; j++)
        {
            if (track[j][n] != -1)
            {
                strunList[j].play();
            }
        }
    }


    #region Buttons


    /// <summary>
    /// Turning auto-play on replays the last stepped column and resumes stepping. Turning it off
    /// leaves isPlay unchanged, so Update continues in manual mode and pauses at the next note
    /// column.
    /// </summary>
    public void btnAutoPlay()
    {
        if (currentMelody == null)
            return;

        isAutoPlay.Value = !isAutoPlay.Value;


        if (isAutoPlay.Value)
        {
            if (num > 0)
            {
                PlaySound(num - 1);
            }

            isPlay = true;
        }
    }

    /// <summary>
    /// _snd true suppresses the click sound for internal callers. Resets to column 0 and rebuilds
    /// the track and strip from trackInfo.
    /// </summary>
    public void btnRestart(bool _snd)
    {
        if (currentMelody == null)
            return;

        if (!_snd)
            game.ui.clickSnd.Play();

        isAutoPlay.Value = false;
        num = 0;
        SetTrack();

        GenTrack();
        ChangeTakt(0);
        ShowSelectedStrun(0);
        // Same formula as in Update at num 0, plus one extra width, so the strip sits one column
        // further right than Update would place it.
        pathTakt.localPosition = new Vector3(otstupX + num * width + timer / (60 / pace) * width + width, 0, 0);
    }

    /// <summary>
    /// Rebuilds and opens the playlist for the current instrument. With _snd true and a non-empty
    /// list, it also selects the first melody and restarts with it; this is how OnEnable and a
    /// finished unlock reset the player.
    /// </summary>
    public void btnShowPlayList(bool _snd)
    {
        if (!_snd)
            game.ui.clickSnd.Play();

        // Drops the click handlers of the items destroyed below.
        disposable.Clear();
        melodyObj.SetActive(true);

        isAutoPlay.Value = false;

        for (int i = 0; i < melodyItemList.Count; i++)
        {
            Destroy(melodyItemList[i].gameObject);
        }

        melodyItemList.Clear();

        MelodyItem mm = null;
        for (int i = 0; i < trackGitar[game.choose].nameTrack.Count; i++)
        {
            GameObject o = Instantiate(melodyPrefab);
            o.transform.SetParent(melodyListTrans);
            o.transform.localScale = Vector3.one;
            o.name = "melody_" + i;

            MelodyItem melody = o.GetComponent<MelodyItem>();
            melody.nameText.text = trackGitar[game.choose].nameTrack[i];
            string nameTrack = melody.nameText.text;

            // A melody is locked unless it is flagged open or its PlayerPrefs key "melody_" plus
            // title holds 1. The lock sprite itself is the locked state that clickTrack checks.
            if (!trackGitar[game.choose].isOpen[i] && PlayerPrefs.GetInt("melody_" + nameTrack, 0) != 1)
                melody.iconImage.sprite = lockSelectedSpriteList[0];

            if (i == 0 && currentMelody == null)
                currentMelody = melody.nameText.text;

            if (i == 0)
                mm = melody;

            if (i == trackGitar[game.choose].nameTrack.Count - 1)
                melody.gameObject.Child("Divider").SetActive(false);

            int ii = i;

            // Open items become the selection; locked ones show the ad popup and wait for its
            // result.
            melody.button.OnClickAsObservable().Subscribe((_) =>
            {
                if (trackGitar[game.choose].isOpen[ii] ||
                    PlayerPrefs.GetInt("melody_" + nameTrack, 0) == 1)
                {
                    currentMelody = melody.nameText.text;
                    clickTrack(melody);
                }
                else
                {
                    game.rxPopup.gameObject.SetActive(true);

                    // Only the first ad result counts. If it is Finished, the melody is unlocked
                    // and the list is rebuilt; otherwise the subscription ends without an unlock.
                    // It lives in disposableAds, which closing the popup clears.
                    game.rxPopup.getResult.Take(1)
                        .Where(r => r == ShowResult.Finished)
                        .Subscribe(__ =>
                        {
                            game.rxPopup.gameObject.SetActive(false);

                            PlayerPrefs.SetInt("melody_" + nameTrack, 1);
                            btnShowPlayList(true);
                        }).AddTo(game.disposableAds);
                }


                game.ui.clickSnd.Play();
            }).AddTo(disposable);

            melodyItemList.Add(melody);
        }

        if (_snd && mm)
        {
            currentMelody = mm.nameText.text;
            clickTrack(mm);

            // start
            var temp = game.chords.trackList.FirstOrDefault(x => x.title == currentMelody) ??
                       game.chords.trackBassList.FirstOrDefault(x => x.title == currentMelody);

            if (temp != null)
            {
                trackInfo = temp;
                isAutoPlay.Value = false;

                btnRestart(true);
            }
        }


        if (currentMelody != null)
        {
            // select melody
            clickTrack(melodyItemList.FirstOrDefault(x => x.nameText.text == currentMelody));
        }
    }

    /// <summary>
    /// Locked items keep their lock sprite and every other item gets the idle icon; then the given
    /// item gets the selected sprite.
    /// </summary>
    public void clickTrack(MelodyItem melody)
    {
        foreach (var mItem in melodyItemList)
        {
            if (mItem.iconImage.sprite != lockSelectedSpriteList[0])
                mItem.iconImage.sprite = IdleIcon;
        }

        melody.iconImage.sprite = lockSelectedSpriteList[1];
    }

    /// <summary>
    /// Loads the selected melody, searching the guitar list before the bass list. It restarts with
    /// the melody when found and closes the panel either way.
    /// </summary>
    public void btnOkTrack()
    {
        if (currentMelody == null)
            return;

        game.ui.clickSnd.Play();
        var temp = game.chords.trackList.FirstOrDefault(x => x.title == currentMelody);

        if (temp == null)
            temp = game.chords.trackBassList.FirstOrDefault(x => x.title == currentMelody);

        if (temp != null)
        {
            trackInfo = temp;
            isAutoPlay.Value = false;

            btnRestart(true);
        }

        melodyObj.SetActive(false);
    }

    /// <summary>
    /// Closes the panel without loading anything, so the current track stays.
    /// </summary>
    public void btnCloseTrack()
    {
        melodyObj.SetActive(false);
        game.ui.clickSnd.Play();
    }

    #endregion
}
