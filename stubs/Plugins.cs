// Plain stand-ins for the ad services and the Android plug-in: no ad network and no device are here.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	// Unity Ads: no ad can be shown, so every ad fails at once and no reward is granted.
	public static class Advertisement
	{
		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("ad " + placementId + ": no ad network");
			showOptions.resultCallback?.Invoke(ShowResult.Failed);
		}
	}
}

namespace GoogleMobileAds.Api
{
	// Google Mobile Ads types that the shipped interfaces name.
	public class AdRequest { }
	public class AdFailedToLoadEventArgs : EventArgs { }
	public class CustomNativeEventArgs : EventArgs { }
}

// The AdMob controller: would show an interstitial between screens; there is no ad network here.
public class AdmobController
{
	public static readonly AdmobController Instance = new AdmobController();

	public void SceneLoading() { }
}

// The Android plug-in: prints the toast or alert; a caller raises the button events as the device would.
public class UnityAndroidExtras
{
	public static readonly UnityAndroidExtras instance = new UnityAndroidExtras();
	public static event Action onAlertViewButtonClicked, onAlertViewNegativeButtonClicked;

	public void Init() => Debug.Log("android extras ready");
	public void makeToast(string text, int length) => Debug.Log("toast: " + text);
	public void alert(string text, string ok) => Debug.Log("alert: " + text + " [" + ok + "]");
	public void alert(string text, string ok, string cancel) => Debug.Log("alert: " + text + " [" + ok + "] [" + cancel + "]");

	public static void ClickAlertButton(bool positive) =>
		(positive ? onAlertViewButtonClicked : onAlertViewNegativeButtonClicked)?.Invoke();
}
