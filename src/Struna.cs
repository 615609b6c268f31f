/*
 * One on-screen string. play sounds its current source and shakes its image, then returns the
 * image to the layout position for the active mode (index 1 when choose is 2).
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Struna : MonoBehaviour
{
    public AudioSource source;
    public Image image;
    /// <summary>
    /// Set by the player for strings that have a note in the highlighted column.
    /// </summary>
    public bool isBePlay;

    public List<Vector3> pos6and4V3;
    public List<Sprite> struna6and4Sprite;

    public void play()
    {
        if (source == null)
            return;

        // A source that is already sounding fades out over 0.1 s before restarting at full volume.
        if (source.isPlaying)
        {
            source.DOFade(0f, .1f).OnComplete(() =>
            {
                source.volume = 1f;
                source.Play();
            });
        }
        else
        {
            source.volume = 1f;
            source.Play();
        }

        image.transform.localPosition = pos6and4V3[Game.instance.choose == 2 ? 1 : 0];

        // Completing the previous shake runs its OnComplete, which snaps the image back before the
        // new shake starts.
        if (tween != null)
            tween.Complete();

        tween = image.transform.DOShakePosition(1f, Vector3.up * 10f, 10, 90, false).OnComplete(() =>
        {
            image.transform.localPosition = pos6and4V3[Game.instance.choose == 2 ? 1 : 0];
        });
    }

    Tweener tween;
}
