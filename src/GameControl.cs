/*
 * Runs one play stage. Awake finds the counters and the play controller among sibling objects.
 * Start binds the hint and option buttons, sets the background, purpose text, combo interval and
 * timer, and loads the first round. Update moves from PLAY, where time-over or a low score ends
 * play, to SUBTOTAL, which starts another round or builds the result view, then to TOTAL, which
 * waits for a tap and changes scene. calcScore keeps the score, combo and miss counters the result
 * view reads, and every button and end condition passes through is_trigger.
 */
using UnityEngine;

public class GameControl : MonoBehaviour {
	private GlobalDataControl data_control;
	private ImageControl image_control;
	private SoundManager sound_control;
	
	//インスタンス
	private PlayControl play_control;
	private TimeControl time_control;
	private ScoreControl score_control;
	private ComboControl combo_control;

	public GameObject totalPrefab;

	//応援!!
	public float totalTime;
	public int totalCombo;
	public int totalComboMax;
	public int totalComboMaxCount;
	public int totalScore;
	/// <summary>
	/// not_target counts consecutive misses since the last hit or penalty; calcScore resets it when
	/// it reaches select_period.
	/// </summary>
	public int not_target;

	public GameObject[] backGround;	//背景バッファ
	public GameObject menuTxt;	//目的テキスト
	public GameObject hintButton;	//ヒントボタン
	public GameObject optionButton;	//設定ボタン
	
	public int getPoint = 100;
	public int getComboPoint = 5;
	public int delNgPoint = 50;
	public int overPoint = -100;
	public int hintPoint = 30;

	private int select_period = 5;
	private float combo_interval = 3f;
	/// <summary>
	/// Cap on the combo bonus; with getComboPoint 5 the cap is reached at a streak of 10.
	/// </summary>
	private int combo_calc_max_point = 50;

	public static int MESS_LINE_MAX = 9;
	
	private STEP step = STEP.PLAY;
	private STEP next_step = STEP.NONE;
	private enum STEP {
		NONE = -1,
		PLAY,
		SUBTOTAL,
		TOTAL,
		TRIGER,
		CHANGE_SCENE,
	}

	public enum BUTTON {
		NONE = -1,
		PLAY = 1,
		TIMEOVER,
		GAMEOVER,
		CLEAR,
		TOTAL,
		HINT,
		OPTION,
	}
	private BUTTON is_trigger = BUTTON.NONE;


	//タイムオーバー
	private bool isTimeOver
	{
		get
		{
			return time_control.isTimeOver;
		}
	}

	//ゲームオーバー
	private bool isGameOver
	{
		get
		{
			// The unclamped score is compared, so with overPoint -100 play ends at -100 even
			// though the counter shows 0.
			return (totalScore <= overPoint) ? true : false;
		}
	}
	
	private void Awake()
	{
		data_control = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>();
		image_control = data_control.GetComponent<ImageControl>();
		sound_control = data_control.GetComponent<SoundManager>();
		score_control = transform.parent.FindChild("Window").FindChild("Counter").GetComponent<ScoreControl>();
		combo_control = transform.parent.FindChild("Window").FindChild("Counter").GetComponent<ComboControl>();
		time_control = transform.parent.FindChild("Window").FindChild("Counter").GetComponent<TimeControl>();
		play_control = transform.parent.FindChild("PlayController").GetComponent<PlayControl>();
	}
	
	private void Start()
	{
		//セーブ用のコールバックを設定
		data_control.setSceneCallBack(setSceneActive);


		//ボタンに処理を結びつける
		hintButton.GetComponent<ButtonControl>().setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.HINT);
		optionButton.GetComponent<ButtonControl>().setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.OPTION);
		//背景の設定
		setBackgroundImage();

		//ゲーム目的を記述
		setGamePurpose();
		
		//2パターンコントロール
		play_control.setParam(combo_interval);

		//制限時間の設定
		setTimeOver();

		play_control.setRoundData(false);
	}
	
	private void Update()
	{
		switch (step)
		{
			case STEP.PLAY:
			{
				//タイムオーバー
				if (isTimeOver == true)
				{
					// End conditions go through setButtonTrigger like a tap, so if another press
					// is already pending they take effect on a later frame.
					setButtonTrigger(BUTTON.TIMEOVER);
				}
				else if (isGameOver == true)
				{
					setButtonTrigger(BUTTON.GAMEOVER);
				}

				if (buttonAction() == false)
				{
					// The timer value is kept in totalTime for the rank and time text built in
					// viewTotal.
					totalTime = time_control.getNowTimer(true);

					//サブトータルへ
					next_step = STEP.SUBTOTAL;
				}

				score_control.draw();
				combo_control.draw();
				break;
			}
			
			case STEP.SUBTOTAL:
			{
				//クリア判定を検索
				//クリア画面へ行くか、続きからスタートとなるか
				if ((isTimeOver == false)
				    && (isGameOver == false)
				    && (data_control.checkNextRound(true) == true)) {
					play_control.setRoundData(true);
					not_target = 0;
					
					//もう一週
					next_step = STEP.PLAY;
					
				}else {
					//結果画面に飛ばす
					viewTotal();

					//リザルトに飛ぶ準備
					data_control.changeNextScene();
					//トータル
					next_step = STEP.TOTAL;
				}
				break;
			}
			case STEP.TOTAL:
			{
				if (buttonAction() == false)
				{
					//リザルト画面に移ろうねーーーー
					data_control.viewAdBanner(false);
					// step is set directly, and CHANGE_SCENE has no case, so Update does nothing
					// further; a false result leaves TOTAL waiting for another tap.
					if (data_control.changeNextScene() == true)
					{
						step = STEP.CHANGE_SCENE;
					}
				}
				break;
			}
		}
		
		//処理を次の処理に移行
		if(next_step != STEP.NONE){
			step = next_step;
			next_step = STEP.NONE;
		}
	}

	//ボタン制御
	private bool buttonAction(){
		bool play = true;
		switch (is_trigger)
		{
			// PLAY keeps play going; TIMEOVER, GAMEOVER, CLEAR and TOTAL all return false, which
			// Update reads as the end of the current phase.
			case BUTTON.PLAY:
			{
				break;
			}
			case BUTTON.TIMEOVER:
			case BUTTON.GAMEOVER:
			case BUTTON.CLEAR:
			case BUTTON.TOTAL:
			{
				play = false;
				break;
			}
			// A hint costs hintPoint, ends the current combo, starts the hint effect and shows a
			// label such as Hint!! and -30 at the hint button with the label offset turned off.
			case BUTTON.HINT:
			{
				//ヒント画像消去
				totalScore -= hintPoint;
				setViewScore(totalScore);
				//コンボ終了処理
				play_control.notNextCombo();
				play_control.startHintEffect(true, 0f, 0f);
				Vector3 pos = hintButton.transform.position;
				string mess = "Hint!!\n-" + hintPoint.ToString();
				play_control.startLabelEffect(mess, pos.x, pos.y, false);
				break;
			}
			case BUTTON.OPTION:
			{
				//オプション画面へ遷移
				data_control.viewOption(string.Empty, STORY_STATUS.NONE, SOUND_BGM.NONE);
				break;
			}
		}

		//ボタン操作情報をリセット
		is_trigger = BUTTON.NONE;
		return play;
	}

	//トータル画面へ移行
	private void viewTotal()
	{
		// The play area and the counter window are hidden before the result view is created over
		// them.
		play_control.gameObject.SetActive(false);
		time_control.transform.parent.gameObject.SetActive(false);
		
		GameObject obj = Instantiate(totalPrefab) as GameObject;
		
		Transform view = obj.transform;
		Transform txt = view.FindChild("Text");
		
		view.FindChild("filter").GetComponent<ButtonControl>().setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.TOTAL);
		
		//タイトル
		string title = "Stage" + data_control.story.story_now.ToString() + " ";
		if (isTimeOver == true)
		{
			title += "Time Over!";
		}
		else if (isGameOver == true)
		{
			title += "Game Over!";
		}
		else
		{
			title += "Clear!";
		}
		
		txt.FindChild("title").GetComponent<TextMesh>().text = title;

		//キャラクター画像
		view.FindChild("character").GetComponent<SpriteRenderer>().sprite = image_control.getCHStand(CHARACTER.DETECTIVE);

		//結果
		//シェア文言作成
		string share_title = "ゲームスコア(シーン" + data_control.story.story_now.ToString() + ")";
		string share_mess = string.Empty;
		// calcScore folds the running streak into totalComboMax only when it breaks, so a streak
		// still running at the end is folded in here.
		if (totalComboMax < totalComboMaxCount) {
			totalComboMax = totalComboMaxCount;
		}
		share_mess += "Rank:";

		string work_str = data_control.getRank(totalTime, totalScore, totalCombo, totalComboMax);
		txt.FindChild("rank").GetComponent<TextMesh>().text = work_str;
		share_mess += work_str;

		share_mess += "、Time:";
		work_str = time_control.getNowTimerToString(true, totalTime);
		txt.FindChild("time").GetComponent<TextMesh>().text = work_str;
		share_mess += work_str;

		share_mess += "、Score:";
		work_str = string.Format("{00000}", totalScore);
		txt.FindChild("score").GetComponent<TextMesh>().text = work_str;
		share_mess += work_str;

		share_mess += "、Combo:";
		work_str = string.Format(" × {000}", totalCombo);
		txt.FindChild("combo").GetComponent<TextMesh>().text = work_str;
		share_mess += work_str;

		txt.FindChild("mess").GetComponent<TextMesh>().text = data_control.getRankMess();

		//ランクに対応したアイテムをそだてる
		Transform item = view.FindChild("Objects");
		int[] rankItem = data_control.getRankItem();
		// rankItem is zero-based but the child objects are named from obj1, so element 0 goes to
		// obj1; the view needs one objN child per item.
		for (int cnt = 1; cnt <= rankItem.Length; cnt++)
		{
			item.FindChild("obj" + cnt.ToString()).GetComponent<SpriteRenderer>().sprite = image_control.getPiece(rankItem[cnt-1]);
			item.FindChild("obj" + cnt.ToString()).gameObject.SetActive(true);
		}

		Transform share = view.FindChild("Share");
		share.FindChild("facebook").GetComponent<ShareControl>().SetShare(ShareControl.SHARE_MODE.FACEBOOK, string.Empty, share_title, share_mess);
		share.FindChild("twitter").GetComponent<ShareControl>().SetShare(ShareControl.SHARE_MODE.TWITTER, string.Empty, share_title, share_mess);
		share.FindChild("line").GetComponent<ShareControl>().SetShare(ShareControl.SHARE_MODE.LINE, string.Empty, share_title, share_mess);
		data_control.viewAdBanner(true);
	}


	//ラウンド数にあわせた背景情報を作成する
	private void setBackgroundImage(){
		// backGround must hold at least layer_cnt entries; layer cnt is LAYER.LAYER0 + cnt.
		int layer_cnt = image_control.getBGLayerCount(data_control.story.bg_id);
		for (int cnt = 0; cnt < layer_cnt; cnt++ )
		{
			backGround[cnt].GetComponent<SpriteRenderer>().sprite = image_control.getBGLayer(data_control.story.bg_id, LAYER.LAYER0 + cnt);
			backGround[cnt].GetComponent<SpriteRenderer>().color = new Color(data_control.story.back[cnt].light, data_control.story.back[cnt].light, data_control.story.back[cnt].light, data_control.story.back[cnt].alpha);
			backGround[cnt].SetActive(true);
		}
	}

	//ゲーム目的記載
	private void setGamePurpose(){
		// br holds a literal backslash-n sequence, passed to messageCat together with a real
		// newline and the line limit MESS_LINE_MAX.
		string[] br = { @"\n" };
		string br_str = "\n";
		menuTxt.GetComponent<TextMesh>().text = MessageControl.messageCat(data_control.story.purpose, br, br_str, MESS_LINE_MAX);
	}

	//制限時間の設定
	private void setTimeOver(){
		// story_now is 1-based. A limit of 1 s or less counts as no limit and becomes the longest
		// timer, TIMER_SECOND_MAX.
		if (data_control.story.rankBase[data_control.story.story_now-1].time > 1f)
		{
			time_control.startTimer(data_control.story.rankBase[data_control.story.story_now-1].time);
		}
		else
		{
			time_control.startTimer(TimeControl.TIMER_SECOND_MAX);
		}
	}

	//コールバックラッパー
	private bool setButtonTriggerWrapper(int id)
	{
		return setButtonTrigger((BUTTON)id);
	}

	private bool getTriggerStatusWrapper(int id = -1)
	{
		return getTriggerStatus((BUTTON)id);
	}

	public bool setButtonTrigger(BUTTON id)
	{
		bool ret = getTriggerStatus(id);
		if (ret == true)
		{
			is_trigger = id;
		}
		return ret;
	}

	public bool getTriggerStatus(BUTTON id)
	{
		// Only one press is held at a time, and only while GlobalDataControl allows input.
		if (data_control.IsTriggerPermission == true && is_trigger == BUTTON.NONE)
		{
			return true;
		}

		return false;
	}


	//クリアボタンからの入力取得
	public void focusScore()
	{
		// Sets the counters to the current totals through setNumForce instead of setNum.
		score_control.setNumForce(totalScore);
		combo_control.setNumForce(totalCombo);
	}

	//得点計算
	public int calcScore(bool target, bool combo) {
		// The streak grows only on a hit inside a combo; any other call first saves it into
		// totalComboMax if larger, then resets it.
		if (target && combo) {
			totalComboMaxCount++;
		} else {
			if (totalComboMax < totalComboMaxCount) {
				totalComboMax = totalComboMaxCount;
			}
			totalComboMaxCount = 0;
		}

		int add_point = 0;
		if (target == true)
		{
			//方向的にあってたら得点をプラス
			totalScore += getPoint;
			if (combo == true)
			{
				//コンボが続いてたらコンボ数とプラス得点を計算
				totalCombo++;
				setViewCombo(totalCombo);
				// A streak of 3 adds 100 plus a bonus of 5 * 3 = 15 and returns 15; the base
				// points are never part of the return value.
				add_point = getComboBonus(totalComboMaxCount);
				totalScore += add_point;
			}
			//WorngPoint用カウンタリセット
			not_target = 0;
			//何か効果音でも付けとこ
			sound_control.PlaySE(SOUND_SE.PIECE_OK);
		}
		else
		{
			//ノンターゲットカウンタのインクリメント
			not_target++;
			// With select_period 5, the fifth consecutive miss costs 50, returns -50 and restarts
			// the count; the first four return 0.
			if (not_target >= select_period)
			{
				totalScore -= delNgPoint;
				add_point = -delNgPoint;
				not_target = 0;
				//悪いことした時の効果音
				sound_control.PlaySE(SOUND_SE.PIECE_NG);
			}

		}

		setViewScore(totalScore);

        return add_point;
	}

	//得点表示の変更
	private void setViewScore(int score) {
		// Only the display is clamped to 0 through 99999; totalScore itself may go outside this
		// range.
		if (score > 99999)
		{
			score = 99999;
		}
		else if (score < 0)
		{
			score = 0;
		}
		score_control.setNum(score);
	}

	//得点表示の変更
	private void setViewCombo(int combo) {
		if (combo > 999)
		{
			combo = 999;
		}
		else if (combo < 0)
		{
			combo = 0;
		}
		combo_control.setNum(combo);
	}

	private int getComboBonus(int combo){
		int bonus = getComboPoint * combo;
		if(bonus > combo_calc_max_point){
			bonus = combo_calc_max_point;
		}
		return bonus;
	}
	//コントロール
	public void setSceneActive(bool value)
	{
		// Registered as the scene callback in Start, this shows or hides the parent object, which
		// also holds Window and PlayController.
		transform.parent.gameObject.SetActive(value);
	}
	public bool getOptionActive()
	{
		return transform.parent.gameObject.activeSelf;
	}
}
