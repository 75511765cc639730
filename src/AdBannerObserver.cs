/*
 * Keeps one native Android banner-ad controller, created through AndroidJavaObject, alive across
 * scene loads. Awake installs it with the serialized id, position and test device ids. refresh,
 * show and hide then forward calls to it, and pausing the app cancels its refresh timer while
 * resuming refreshes the ad.
 */
using UnityEngine;

public class AdBannerObserver : SingletonMonoBehaviour<AdBannerObserver> {
	public enum Position {
		TOP,
		BOTTOM,
		TOP_LEFT,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT
	};
	
	[SerializeField] string androidAdmobID; // Android AdMob id
	[SerializeField] Position position; // AdViewの表示位置
	[SerializeField] string androidTestDeviceIDs; // AdMob test device ids

	private AndroidJavaObject adViewController;
	
	void Awake () {
		base.Awake();
		DontDestroyOnLoad(gameObject);
		install(androidAdmobID, position);
	}

	public void Start () {
	}
	
	public void OnApplicationPause(bool pause) {
		if (pause) {
			adViewController.Call("cancelRefreshTimer");
		} else {
			refresh();
		}
	}
	
	private void install(string admobID, Position position) {
		Debug.Log("install Adbanner");
		adViewController = new AndroidJavaObject("com.eit.androidadmob.AdBannerController");
		// Position is sent as its int value, so reordering the enum members changes the number
		// passed.
		adViewController.Call ("installAdMobForAndroid", admobID, (int)position, androidTestDeviceIDs);
	}
	
	public void refresh() {
		adViewController.Call("refreshAd");
	}
	
	public void hide() {
		adViewController.Call("hideAd");
	}
	
	public void show() {
		adViewController.Call("showAd");
	}
}
