using GoogleMobileAds.Api;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using UniRx;
using UniRx.Triggers;
using System;



public class UI : MonoBehaviour {

	Game game;


	//Экраны
	[Header ("Экраны")]
	public CanvasGroup menuCanvasGroup;
	public CanvasGroup chooseCanvasGroup;
	public CanvasGroup gameCanvasGroup;
	//Меню
	[Header ("Меню")]
	public Text policyText;
	public Text playText;
	public Text moreGamesText;

	//Выбор итема
	[Header ("Выбор итема")]
	public List<Button> 	lockBtnList;
	//Ресурсы и Объекты
	[Header ("Ресурсы и Объекты")]
	public List<Button> 		guitarBtnList;
	public List<Button> 		guitarModeBtnList;
	public List<Sprite> 		guitarBtnSpriteList;

	//Прочее
	[Header ("Прочее")]
	public string urlMoreGames;
	public string urlPolicy;
	public string iOSMoreGamesUrl;

	//Звуки
	[Header ("Звуки")]
	public AudioSource 		clickSnd;

	public void init() {
		game = Game.instance;

		showChoose ();

		rxSubscribe ();

		//Перевод
		if (Application.systemLanguage == SystemLanguage.Russian) {
			policyText.text = "Политика Конфиденциальности";
			playText.text = "ИГРАТЬ";
			moreGamesText.text = "ДРУГИЕ ИГРЫ";
		}

		Observable.Timer (TimeSpan.FromSeconds (1)).DoOnSubscribe(()=>{
			clickSnd.mute = true;
		}).Subscribe (_=>{
			clickSnd.mute = false;
		});


		btnChoose (0);
		btnChooseMode (0);
	}

	void rxSubscribe() {
	}


	//Menu down
	public void btnPlay() {
		clickSnd.Play ();
		changeScreen (chooseCanvasGroup, menuCanvasGroup, 1);
	}
	public void btnMoreGames() {
		Application.OpenURL (urlMoreGames);
	}
	public void btnPolicy() {
		Application.OpenURL (urlPolicy);
	}

	//Choose down
	public void btnChoose(int num) {
		clickSnd.Play ();
		game.choose = num;

		foreach (Button btnChoose in guitarBtnList) {
			btnChoose.gameObject.Child ("Case").Child ("Guitar").GetComponent <RectTransform> ().DORotate (new Vector3(0,0,0)	, 0.3f);
			btnChoose.gameObject.Child ("Case").Child ("Guitar").GetComponent <Image> ().DOFade (100f/255,0.3f);
		}

		guitarBtnList [num].gameObject.Child ("Case").Child ("Guitar").GetComponent <RectTransform> ().DORotate (new Vector3(0,0,9)	, 0.3f);
		guitarBtnList [num].gameObject.Child ("Case").Child ("Guitar").GetComponent <Image> ().DOFade (255f/255,0.3f);
	}

	public void btnChooseMode(int num) {
		clickSnd.Play ();
		game.mode = num;
	
		foreach (Button btnChoose in guitarModeBtnList) {
			btnChoose.gameObject.Child ("Mask").Child ("Guitar").GetComponent <RectTransform> ().DOAnchorPosX (-40f	, 0.3f);
			btnChoose.gameObject.Child ("Mask").Child ("Guitar").GetComponent <Image> ().DOFade (100f/255, 0.3f);

			btnChoose.gameObject.Child ("Icon").GetComponent <Image> ().DOFade (100f/255, 0.3f);
		}

		guitarModeBtnList[num].gameObject.Child ("Mask").Child ("Guitar").GetComponent <RectTransform> ().DOAnchorPosX (10	, 0.3f);
		guitarModeBtnList[num].gameObject.Child ("Mask").Child ("Guitar").GetComponent <Image> ().DOFade (255f/255, 0.3f);
		guitarModeBtnList [num].gameObject.Child ("Icon").GetComponent <Image> ().DOFade (255f/255,0.3f);
	}

	//Back
	public void btnBack() {
		clickSnd.Play ();
		changeScreen (menuCanvasGroup, gameCanvasGroup, 1);
	}

	public void btnBack2() {
		clickSnd.Play ();
		changeScreen (menuCanvasGroup, chooseCanvasGroup, 1);
	}





	public void changeScreen(CanvasGroup show, CanvasGroup hide, int mode = 0 /*0-мгновенно, 1 - через фейд*/) {

		AdmobController.Instance.SceneLoading();

		if (mode == 0) {
			hide.alpha = 0;
			show.alpha = 1;

			hide.gameObject.SetActive(false);
			show.gameObject.SetActive(true);
		} else if (mode == 1) {
			show.alpha = 0;
			show.gameObject.SetActive(true);
			show.DOFade (1, 0.3f);
			hide.DOFade (0f, 0.15f).OnComplete (()=>{
				hide.gameObject.SetActive(false);
			});
		}
	}


	//Choose
	public void showChoose() {
	}
		
	public void applyChoose() {
		clickSnd.Play ();
		changeScreen (gameCanvasGroup, chooseCanvasGroup, 1);

		game.gitar.bgImage.sprite = game.gitar.bgSpriteList[game.choose];

		if (game.mode == 0) {
			//Гитара
			game.gitar.gameObject.SetActive(true);
			game.play.gameObject.SetActive(false);
			game.gitar.init();
		} else {
			//Play
			game.play.gameObject.SetActive(true);
			game.gitar.gameObject.SetActive(false);
		}
	}





	//Переключатели
	public void btnSound() {
		clickSnd.Play ();
		Preferences.soundEnabled.Value = !Preferences.soundEnabled.Value;
	}

	public void btnVibro() {
		clickSnd.Play ();
		Preferences.vibrationEnabled.Value = !Preferences.vibrationEnabled.Value;
	}

	public void btnChangeMode() {
		clickSnd.Play ();
	}


	//Share
	public void btnShare() {
		string url = "#jalsazo  ссылка на апу в маркете";

		string imgName = "img_" + (Time.time*1000).ToString().Replace(".", string.Empty);

		string shareText = LanguageController.GetString ("share")+" "+LanguageController.GetString ("app_name")+" "+url;
	}






	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (menuCanvasGroup.gameObject.activeSelf) {
				Application.Quit();
			}

			if (chooseCanvasGroup.gameObject.activeSelf && chooseCanvasGroup.alpha == 1) {
				changeScreen(menuCanvasGroup, chooseCanvasGroup, 1);
			}

			if (gameCanvasGroup.gameObject.activeSelf && gameCanvasGroup.alpha == 1 && !game.rxPopup.gameObject.activeSelf) {
				changeScreen(menuCanvasGroup, gameCanvasGroup, 1);
			} else if (gameCanvasGroup.gameObject.activeSelf && game.rxPopup.gameObject.activeSelf) {
				game.rxPopup.OnClosePopupButton();
			}
		}
	}
}

public static class Extensions {
	public static GameObject Child (this GameObject go, string child) {
		foreach (Transform childOfHostObject in go.transform) {
			if (childOfHostObject.name == child) {
				return childOfHostObject.gameObject;
			}
		}

		return null;
	}

	public static void SelectIcon (this Button btn, bool select) {
		btn.image.overrideSprite = select ? GitarMode.Instance.selectChordIcon : null;
	}
}

#region UniRx util

public static class UniRxExtensions
{
	public static IObservable<T> MonoBehaviourSubscribe<T>(this IObservable<T> source, MonoBehaviour mb)
	{
		return mb.OnEnableAsObservable ().StartWith(Unit.Default).SelectMany(_ => source.TakeUntil (mb.OnDisableAsObservable ()));
	}
}

#endregion

#if UNITY_ANDROID

public class AndroidExtras : MonoBehaviour {

	void OnEnable () {
		// Listen to all events for illustration purposes
		UnityAndroidExtras.onAlertViewButtonClicked += onAlertButtonClicked;
		UnityAndroidExtras.onAlertViewNegativeButtonClicked += onAlertNegativeButtonClicked;
	}

	void OnDisable () {
		// Remove all event handlers
		UnityAndroidExtras.onAlertViewButtonClicked -= onAlertButtonClicked;
		UnityAndroidExtras.onAlertViewNegativeButtonClicked -= onAlertNegativeButtonClicked;
	}

	void Start () {
		UnityAndroidExtras.instance.Init ();
	}

	void Update () {
	}

	public void showToast( string text ) {
		UnityAndroidExtras.instance.makeToast( text, 1 );
	}

	public void showAlertDialog( string alertText, string okText ) {
		UnityAndroidExtras.instance.alert( alertText, okText );
	}

	public void showAlertDialog( string alertText, string okText, string cancelText ) {
		UnityAndroidExtras.instance.alert( alertText, okText, cancelText );
	}

	public void onAlertButtonClicked()
	{
		Debug.Log( "positive clicked" );
	}

	public void onAlertNegativeButtonClicked()
	{
		Debug.Log( "negative clicked" );
	}
}


#endif
