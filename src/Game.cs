/*
 * Sets up the scene at startup: it keeps the screen awake, publishes itself as the static instance
 * and initialises the UI, popup and preferences. It then records unlocks in PlayerPrefs when any
 * of ten chord buttons fires.
 */
using System;
using UnityEngine;

using UniRx;
using System.Collections.Generic;
using System.Linq;

public class Game : MonoBehaviour
{
	#region STRUCTS
	#endregion

	#region PUBLIC VARIABLES
	public static Game instance;

	[Header("Контроллеры")]
	public UI ui;
	public RxPopup rxPopup;
	public Chord chords;
	public List<Sound> soundList;
	public int choose;
	public int mode;
	public GitarMode gitar;
	public PlayMode play;
	public VSharedPreferences preferences;
	public GitarMode GuitarMode;
    public UniRx.CompositeDisposable disposableAds;
    #endregion
	#region PRIVATE VARIABLES

	#endregion

	#region PUBLIC METHODS

	/// <summary>
	/// The instance is assigned before the init calls run, and the button subscription is made only
	/// after preferences are initialised.
	/// </summary>
	void Awake()
    {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		instance = this;
		ui.init();
        disposableAds = new UniRx.CompositeDisposable();
                rxPopup.init();
		preferences.init();
		GuitarMode.Chords61Button.ToObservable()
                .Merge(GuitarMode.Chords62Button.ToObservable(),
						GuitarMode.Chords63Button.ToObservable(),
						GuitarMode.Chords64Button.ToObservable(),
						GuitarMode.Chords65Button.ToObservable(),
						GuitarMode.Chords66Button.ToObservable(),
						GuitarMode.Chords41Button.ToObservable(),
						GuitarMode.Chords42Button.ToObservable(),
						GuitarMode.Chords43Button.ToObservable(),
						GuitarMode.Chords44Button.ToObservable())
				.Where(b => !b.gameObject.Child("LockButton"))
				.Select(b => b.gameObject.Child("ChordText").GetComponent<UnityEngine.UI.Text>().text.ToLower())
				.SelectMany(chord => Observable.Range(0, 4).Select(guitar => "unlock" + guitar + chord))
				.Subscribe(prefKey => PlayerPrefs.SetInt(prefKey, 1));	
	}


	
    /// <summary>
    /// This can be run from the component's Inspector context menu. It clears every PlayerPrefs
    /// key, including the unlock keys.
    /// </summary>
    [ContextMenu("Delete Prefs")]
	void deletePrefs() {
		PlayerPrefs.DeleteAll();
	}

	#endregion
}
