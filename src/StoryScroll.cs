/*
 * Start wires six ButtonControls to shared callbacks, and ControlInit loads the story, opening or
 * ending text into MessageControl according to GlobalDataControl's state. Update moves START to
 * IDLE to TRIGGER, where buttonAction turns the held press into a page command, the option view or
 * a scene change. Every frame it also refreshes which page buttons are usable. After a scene
 * change the step stays in CHANGE_SCENE, which has no case, until setSceneActive(true) reruns
 * ControlInit.
 */
using UnityEngine;

/// <summary>
/// Pages through story text. A button press is held in is_trigger and handled in TRIGGER. The first
/// page appears after START_INTERVAL (0.5s) in START.
/// </summary>
public class StoryScroll : MonoBehaviour {
	public enum BUTTON{
		NONE = 0,
		PLAY,
		FIRST,
		PREV,
		NEXT,
		LAST,
		OPTION,
	}
	private enum STEP{
		NONE = 0,
		START,
		IDLE,
		TRIGGER,
		CHANGE_SCENE,
	}

	// ステップ処理のステータス
	private STEP	next_step = STEP.NONE;
	private STEP	step = STEP.START;

	// ステップ処理のインターバル計測
	private float	step_timer;
	public static float START_INTERVAL = 0.5f;
	/// <summary>
	/// Set when PLAY leads to a scene change; setSceneActive reloads text only when the screen
	/// returns after that.
	/// </summary>
	private bool	next_scene = false;

	// コントローラのインスタンス取得
	private GlobalDataControl	data_control;
	private DataLoadManager		load_control;
	private MessageControl		mess_control;

	// ボタンが押されたステータス
	private BUTTON	is_trigger = BUTTON.NONE;

	// ボタン系
	public GameObject	playButton;
	public GameObject	firstButton;
	public GameObject	prevButton;
	public GameObject	nextButton;
	public GameObject	lastButton;
	public GameObject	optionButton;

	// ボタンコントローラ
	private ButtonControl	playCtrl;
	private ButtonControl	firstCtrl;
	private ButtonControl	prevCtrl;
	private ButtonControl	nextCtrl;
	private ButtonControl	lastCtrl;

#region Awake,Start,Update メソッド	
	void Awake(){
		GameObject	go = GameObject.FindGameObjectWithTag("GlobalDataControl");
		data_control = go.GetComponent<GlobalDataControl>();
		load_control = data_control.GetComponent<DataLoadManager>();
		mess_control = GameObject.Find ("MessageBox").GetComponent<MessageControl>();
	}

	void Start () {
		// 画面切替時のコールバック呼出しを指定
		data_control.setSceneCallBack(this.setSceneActive);
		
		playCtrl  = playButton.GetComponent<ButtonControl>();
		playCtrl.setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.PLAY);
		firstCtrl = firstButton.GetComponent<ButtonControl>();
		firstCtrl.setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.FIRST);
		prevCtrl  = prevButton.GetComponent<ButtonControl>();
		prevCtrl.setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.PREV);
		nextCtrl  = nextButton.GetComponent<ButtonControl>();
		nextCtrl.setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.NEXT);
		lastCtrl  = lastButton.GetComponent<ButtonControl>();
		lastCtrl.setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.LAST);
		optionButton.GetComponent<ButtonControl>().setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.OPTION);
		
		// 制御の初期化
		ControlInit (true);
	}

	private void ControlInit(bool messInit = false){
		// 制御に関わる変数を初期化
		if(data_control.isStart()){
			load_control.loadStoryData();
		}else if(data_control.isOpening()){
			load_control.loadOpeningData();
		}else if(data_control.isEnding()){
			load_control.loadEndingData();
		}

		mess_control.setMessage(data_control.checkPreView(), messInit);
		
		step = STEP.START;
		next_step = STEP.NONE;
		step_timer = 0;
		next_scene = false;
		// Clearing is_trigger drops any press that was still waiting when the screen left.
		is_trigger = BUTTON.NONE;
	}

	void Update () {
		// ステップ毎の処理
		switch(step){
		case STEP.START:
			if(step_timer < START_INTERVAL){
				step_timer += Time.deltaTime;
			}else{
				mess_control.viewMessage(MessageControl.SCROLL.PLAY);
				next_step = STEP.IDLE;
				step_timer = 0;
			}
			break;
		case STEP.IDLE:
			if (is_trigger != BUTTON.NONE){
				next_step = STEP.TRIGGER;
			}
			break;
		case STEP.TRIGGER:
			// A false result means the scene was changed, so input stops in CHANGE_SCENE.
			if(buttonAction()){
				next_step = STEP.IDLE;
			}else{
				next_step = STEP.CHANGE_SCENE;
			}
			break;
		}
		// 次ステップへの移行
		if(next_step != STEP.NONE){
			step = next_step;
			next_step = STEP.NONE;
		}

		// 遷移ボタンの状態を設定
		if (! mess_control.is_finish){
			playCtrl.changeSE(false, SOUND_SE.NONE);
		}else if(mess_control.is_next){
			playCtrl.changeSE(true, SOUND_SE.NONE);
		}else{
			playCtrl.changeSE(true, SOUND_SE.WALK);
		}

		if (mess_control.page_now == 1){
			firstCtrl.disable(true);
			prevCtrl.disable(true);
		}else{
			firstCtrl.enable();
			prevCtrl.enable();
		}
		
		bool	is_enable = false;
		// In preview the limit is page_max; otherwise next and last stay disabled unless is_log is
		// set and the page is below page_limit, e.g. page 3 of max 5 in preview enables them.
		if (data_control.checkPreView()){
			if (mess_control.page_now < mess_control.page_max){
				is_enable = true;
			}
		}else{
			if (mess_control.is_log){
				if (mess_control.page_now < mess_control.page_limit){
					is_enable = true;
				}
			}
		}
		if (is_enable){
			nextCtrl.enable();
			lastCtrl.enable();
		}else{
			nextCtrl.disable(true);
			lastCtrl.disable(true);
		}
	}
#endregion

	private bool buttonAction(){
		bool	enable;
		
		enable = true;
		
		switch(is_trigger){
		case BUTTON.FIRST:
			mess_control.viewMessage(MessageControl.SCROLL.FIRST);
			break;
		case BUTTON.PREV:
			mess_control.viewMessage(MessageControl.SCROLL.PREV);
			break;
		case BUTTON.PLAY:
			// PLAY first speeds up scrolling text, then advances a page, and only on the finished
			// last page asks for the next scene.
			if(!mess_control.is_finish){
				mess_control.viewMessage(MessageControl.SCROLL.SPEED);
			}else if (mess_control.is_next){
				mess_control.viewMessage(MessageControl.SCROLL.PLAY);
			}else{
				// next_scene is set even if changeNextScene returns false, in which case the step
				// goes back to IDLE.
				next_scene = true;
				// 次の画面に遷移
				if (data_control.changeNextScene()){
					enable = false;
				}
			}
			break;
		case BUTTON.NEXT:
			mess_control.viewMessage(MessageControl.SCROLL.NEXT);
			break;
		case BUTTON.LAST:
			mess_control.viewMessage(MessageControl.SCROLL.LAST);
			break;
		case BUTTON.OPTION:
			data_control.viewOption();
			break;
		}
		// Clearing the press reopens getTriggerStatus for the next button.
		is_trigger = BUTTON.NONE;
		return enable;
	}

#region ボタン コールバックメソッド
	private bool setButtonTriggerWrapper(int id){
		return setButtonTrigger((BUTTON)id);
	}
	/// <summary>
	/// The default -1 is not a BUTTON member, and getTriggerStatus does not read the id anyway.
	/// </summary>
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
		// A press is accepted only while GlobalDataControl permits input and no earlier press is
		// waiting.
		return (data_control.IsTriggerPermission && is_trigger == BUTTON.NONE) ? true : false;
	}
	
	public void setSceneActive(bool value){
		// Text is reloaded only when the screen is shown again after this screen started a scene
		// change; the parent object is toggled in every case.
		if (next_scene && value){
			ControlInit(true);
		}
		gameObject.transform.parent.gameObject.SetActive(value);
	}

	public bool getOptionActive(){
		return gameObject.transform.parent.gameObject.activeSelf;
	}
#endregion
}
