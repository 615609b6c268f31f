/*
 * Plays an intro: strings shake in a timed pattern and the AudioSource starts, both after delay
 * milliseconds.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

public class StartStrings : MonoBehaviour
{
    public RectTransform[] strings;
    public float delay;

	void Start ()
    {
        // Strings 3 down to 0 shake 300 ms apart twice, starting at 0 and at 1300 ms, then all six
        // shake together at 3000 ms. delay is added on top, so with 500 the final strum comes at
        // 3500 ms. No new shakes start once the object is disabled.
        Observable.Merge(PlayString(3,0), PlayString(2, 300), PlayString(1, 600), PlayString(0, 900),
                    PlayString(3, 1300), PlayString(2, 1600), PlayString(1, 1900), PlayString(0, 2200),
                    PlayString(0, 3000), PlayString(1, 3000), PlayString(2, 3000), PlayString(3, 3000),
                    PlayString(4, 3000), PlayString(5, 3000))
        .Delay(TimeSpan.FromMilliseconds(delay))
        .TakeUntilDisable(this)
        .Subscribe(s =>
         {
             s.DOShakePosition(2, new Vector3(0.5f, -0.5f, 0) * 10f, 10, 90, false).SetEase(Ease.OutQuart);
         });

        Observable.Timer(TimeSpan.FromMilliseconds(delay)).Subscribe(_ => { GetComponent<AudioSource>().Play(); });
	}

    /// <summary>
    /// The parameter delay hides the field; strings needs at least six entries.
    /// </summary>
    IObservable<RectTransform> PlayString(int _string, float delay)
    {
        return Observable.Return<RectTransform>(strings[_string]).Delay(TimeSpan.FromMilliseconds(delay));
    }
}
