/*
 * Once init is called, mirrors the shared sound and vibration switches onto their menu icons,
 * using sprite index 1 for on and 0 for off. The sound switch also sets the global listener volume
 * to 1 or 0, and both subscriptions end when this object is destroyed.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class VSharedPreferences : MonoBehaviour
{
    public Image soundImage;
    public Image vibrationImage;
    // [выкл, вкл]
    public List<Sprite> soundSpriteList;
    public List<Sprite> vibrationSpriteList;

    public void init()
    {
        Preferences.soundEnabled.Subscribe(b =>
        {
            AudioListener.volume = b ? 1 : 0;
            soundImage.sprite = soundSpriteList[b ? 1 : 0];
        }).AddTo(this);

        Preferences.vibrationEnabled.Subscribe(b =>
        {
            vibrationImage.sprite = vibrationSpriteList[b ? 1 : 0];
        }).AddTo(this);
    }
}
