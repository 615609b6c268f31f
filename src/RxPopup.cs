/*
 * Asks the player to watch a rewarded ad to unlock an item, and forwards the ad result through
 * getResult, which the playlist listens to.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RxPopup : MonoBehaviour
{
    public Text messageText;
    public Text yesText;

    public ISubject<UnityEngine.Advertisements.ShowResult> getResult = new Subject<UnityEngine.Advertisements.ShowResult>();

    /// <summary>
    /// Switches both texts to Russian when the system language is Russian; otherwise the inspector
    /// texts stay.
    /// </summary>
    public void init()
    {
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            messageText.text = "Открыть новый элемент за просмотр рекламы?";
            yesText.text = "ДА";
        }
    }

    public void OnClosePopupButton()
    {
        Game.instance.ui.clickSnd.Play();
        
        gameObject.SetActive(false);


        // Drops any pending unlock still waiting on getResult.
        Game.instance.disposableAds.Clear();
    }

    public void OnYesButton()
    {
        Game.instance.ui.clickSnd.Play();

        // The popup stays visible here; the listener on getResult hides it.
        UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", new UnityEngine.Advertisements.ShowOptions
        {
            resultCallback = result => getResult.OnNext(result)
        });
    }
}
