/*
 * Start registers the scene-switch callback, wires the start and option buttons and shows the ad
 * banner. Update then polls buttonAction each frame while in WAIT. START hides the banner and asks
 * GlobalDataControl for the next scene. A successful change moves the step to CHANGE_SCENE, which
 * has no case, so the title stops handling presses.
 */
using UnityEngine;

public class TitleSceneControl : MonoBehaviour {
	public enum BUTTON{
		NONE = -1,
		START = 0,
		OPTION,
	}
	private enum GAME_STEP{
		NONE = -1,
		WAIT = 0,
		CHANGE_SCENE,
	}

#region コントローラのインスタンス取得	
	private GlobalDataControl	data_control;
#endregion

	// ゲームステップ
	private GAME_STEP	step = GAME_STEP.WAIT;
	
	// ボタン系
	public GameObject	startButton;
	public GameObject	optionButton;

	// ボタンステータス系
	private BUTTON		is_trigger = BUTTON.NONE;
	
	// ゲームステップ遷移
	private GAME_STEP	next_step = GAME_STEP.NONE;

#region Awake,Start,Update メソッド	
	void Awake () {
		GameObject	go = GameObject.FindGameObjectWithTag("GlobalDataControl");
		data_control = go.GetComponent<GlobalDataControl>();
	}

	void Start () {
		// 画面切替時のコールバック呼出しを指定
		data_control.setSceneCallBack(this.setSceneActive);

		startButton.GetComponent<ButtonControl>().setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.START);
		optionButton.GetComponent<ButtonControl>().setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.OPTION);

		// 広告を表示する
		data_control.viewAdBanner(true);
	}

	void Update () {
		switch(step){
		case GAME_STEP.WAIT:
			// アイコン操作有無の判定
			if(!buttonAction()){
				next_step = GAME_STEP.CHANGE_SCENE;
			}
			break;
		}
		if(next_step != GAME_STEP.NONE){
			step = next_step;
			next_step = GAME_STEP.NONE;
		}
	}				
#endregion

	private bool buttonAction(){
		bool	enable;
		
		enable = true;
		
		// Runs every frame; with no press nothing happens and the true result keeps the step in
		// WAIT.
		switch(is_trigger){
		case BUTTON.START:
			// 画面が遷移する前に広告を非表示
			data_control.viewAdBanner(false);
			// 次の画面に遷移
			if (data_control.changeNextScene()){
				enable = false;
			}
			break;
		case BUTTON.OPTION:
			data_control.viewOption();
			break;
		}
		is_trigger = BUTTON.NONE;
		return enable;
	}

#region ボタン コールバックメソッド
	private bool setButtonTriggerWrapper(int id){
		return setButtonTrigger((BUTTON)id);
	}
	private bool getTriggerStatusWrapper(int id = -1){
		return getTriggerStatus((BUTTON)id);
	}
#endregion

#region プロパティ
	// ボタン状態の設定・チェックメソッド
	public bool setButtonTrigger(BUTTON id){
		bool	triggerOK;
		if((triggerOK = getTriggerStatus(id)) == true){
			is_trigger = id;
		}
		return triggerOK;
	}
	
	public bool getTriggerStatus(BUTTON id){
		// Accepted only while GlobalDataControl permits input and no press is already waiting.
		return (data_control.IsTriggerPermission && is_trigger == BUTTON.NONE)? true : false;
	}

	public void setSceneActive(bool value){
		// Shows or hides the parent object, not just this component's own object.
		gameObject.transform.parent.gameObject.SetActive(value);
	}
#endregion
}
