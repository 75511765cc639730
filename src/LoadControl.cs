/*
 * Runs the loading scene: it animates dots under the loading text, finds the GlobalDataControl
 * object or creates it from its prefab, creates the Game Center controller and logs in, then asks
 * GlobalDataControl to change scene.
 */
using UnityEngine;
using System.Collections;

public class LoadControl : MonoBehaviour {
	public static float DISPLAY_SPEED = 1.0f;

	public GameObject text1;
	public GameObject text2;
	private int status;
	private bool is_finish = false;

	//シーンデータ制御
	private GlobalDataControl data_control;
	public GameObject gblDtCtrl_prefab;

	//GameCenterコントローラー
	public GameObject GameCentCtrl_prefab;


	// Use this for initialization
	void Start () {
		StartCoroutine("nowLoading");

		GameObject obj = GameObject.FindGameObjectWithTag("GlobalDataControl");
		if (obj == null)
		{
			obj = Instantiate(gblDtCtrl_prefab) as GameObject;
		}

		data_control = obj.GetComponent<GlobalDataControl>();
		data_control.setSceneCallBack(setSceneActive);

		//GameCenterの倉庫にログインをする
		Instantiate(GameCentCtrl_prefab);
		SingletonMonoBehaviour<GameCenterControl>.Instance.Login(true, data_control.getAchievementIds());

		is_finish = true;//PlayerPrefsくんのみ対応
		data_control.changeNextScene();//PlayerPrefsくんのみ対応
	}
	
	// Update is called once per frame
	void Update () {
	}


	private IEnumerator nowLoading() {
		while (!is_finish) {
			string dot = string.Empty;
			// status cycles 0, 1, 2, 3, 0, giving zero to three dots, one step per wait; the loop
			// checks is_finish only after each wait.
			for (int cnt = 0; cnt < status; cnt++) {
				dot += ".";
			}
			text2.GetComponent<TextMesh>().text = dot;
			status++;
			if (status > 3) {
				status = 0;
			}

			yield return new WaitForSeconds(MessageControl.DISPLAY_SPEED);
		}
	}

	//コールバック指定
	public void setSceneActive(bool value)
	{
		transform.gameObject.SetActive(value);
	}
}
