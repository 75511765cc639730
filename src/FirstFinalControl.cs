/*
 * Drives the final clear screen. Start builds a totals view from totalPrefab, filled from
 * RankManager, and puts the same text into the three share buttons. It shows the ad banner and, on
 * the first clear with network access, offers a review popup. Update waits for the END press from
 * the view's filter, then hides the banner and asks GlobalDataControl to change scene. Presses
 * arrive through ButtonControl callbacks, and is_trigger holds one press at a time.
 */
using UnityEngine;

public class FirstFinalControl : MonoBehaviour {
	private GlobalDataControl data_control;
	private ImageControl image_control;
	private RankManager rank_control;

	public  GameObject PopUpWindow_prefab;
	public GameObject totalPrefab;
	public GameObject backBase;
	public GameObject backImg;
	public enum BUTTON {
		NONE = -1,
		END = 0,
	}

	private static PopUpControl.pushCallBack ch;

	private STEP step = STEP.IDLE;
	private STEP next_step = STEP.NONE;
	private enum STEP {
		NONE = -1,
		IDLE,
		CHANGE_SCENE,
	}

	private BUTTON is_trigger = BUTTON.NONE;

	private void Awake()
	{
		// ImageControl and RankManager are read from the same object as GlobalDataControl, so
		// Start can use all three.
		data_control = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>();
		image_control = data_control.GetComponent<ImageControl>();
		rank_control = data_control.GetComponent<RankManager>();
	}

	private void Start()
	{
		//セーブ用のコールバックを設定
		data_control.setSceneCallBack(setSceneActive);

		GameObject obj = Instantiate(totalPrefab) as GameObject;
		
		Transform view = obj.transform;
		Transform txt = view.FindChild("Text");

		// The full-screen filter acts as the END button; ButtonControl asks
		// getTriggerStatusWrapper whether a press is allowed and reports it through
		// setButtonTriggerWrapper with the id as an int.
		view.FindChild("filter").GetComponent<ButtonControl>().setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)BUTTON.END);

		//タイトル
		txt.FindChild("title").GetComponent<TextMesh>().text = "Game Clear!";

		//キャラクター画像
		view.FindChild("character").GetComponent<SpriteRenderer>().sprite = image_control.getCHStand(CHARACTER.ASSISTANT);

		//シェア文言作成
		string share_title = "ゲームスコア(トータル)";
		string share_mess = string.Empty;
		share_mess += "Rank:";
		string work_str = rank_control.getTotalRank();
		txt.FindChild("rank").GetComponent<TextMesh>().text = work_str;
		share_mess += work_str;

		share_mess += "、Time:";
		work_str = TimeControl.timeToString(rank_control.getTotalTime());
		txt.FindChild("time").GetComponent<TextMesh>().text = work_str;
		share_mess += work_str;

		share_mess += "、Score:";
		work_str = string.Format("{00000}", rank_control.getTotalPoint());
		txt.FindChild("score").GetComponent<TextMesh>().text = work_str;
		share_mess += work_str;

		share_mess += "、Combo:";
		work_str = string.Format(" × {000}", rank_control.getTotalCombo());
		txt.FindChild("combo").GetComponent<TextMesh>().text = work_str;
		share_mess += work_str;

		//合言葉は残さない
		view.FindChild("Objects").gameObject.SetActive(false);

		//背景は残す
		view.FindChild("Background").FindChild("list").gameObject.SetActive(false);

		txt.FindChild("touch").GetComponent<TextMesh>().text = ">> END";
		txt.FindChild("mess").GetComponent<TextMesh>().text = data_control.getRankMess() + "\n\n" + data_control.getEndingAddMessage();

		Transform share = view.FindChild("Share");
		share.FindChild("facebook").GetComponent<ShareControl>().SetShare(ShareControl.SHARE_MODE.FACEBOOK, string.Empty, share_title, share_mess);
		share.FindChild("twitter").GetComponent<ShareControl>().SetShare(ShareControl.SHARE_MODE.TWITTER, string.Empty, share_title, share_mess);
		share.FindChild("line").GetComponent<ShareControl>().SetShare(ShareControl.SHARE_MODE.LINE, string.Empty, share_title, share_mess);


		data_control.viewAdBanner(true);

		// clearcount equal to 1 marks the first clear; the popup's YES button opens
		// ShareControl.IsApplicationDetailURL and other buttons do nothing further here.
		if (data_control.saveData.clearcount == 1
		    && Application.internetReachability != NetworkReachability.NotReachable) {
			//最初のクリアだった場合、レビュー依頼を出す
			string mess = "いかがでしたか？\nぜひ感想を書いてみて下さい！";
			string bt_mess_yes = "書いてみる";
			string bt_mess_no = "やめておく";
			PopUpControl pop = (Instantiate(PopUpWindow_prefab) as GameObject).GetComponent<PopUpControl>();
			pop.setPopUp(PopUpControl.PATTERN.TWO_CUSTOM, mess, (button_id)=>{
				if(button_id == PopUpControl.BUTTON.YES){
					//応援してくれる！
					Application.OpenURL(ShareControl.IsApplicationDetailURL);
				}
				return;
			}, bt_mess_no, bt_mess_yes);
		}
	}

	private void Update()
	{
		switch (step)
		{
			case STEP.IDLE:
				{

					if (buttonAction() == false)
					{
						//データを保存して、
						//タイトルにびゅーん
						//広告の表示停止
						data_control.viewAdBanner(false);
						// step is set directly rather than through next_step; if changeNextScene
						// returns false, the press is spent and the screen stays in IDLE waiting
						// for another one.
						if (data_control.changeNextScene() == true)
						{
							step = STEP.CHANGE_SCENE;
						}
					}
					break;
				}
		}

		//処理を次の処理に移行
		if (next_step != STEP.NONE)
		{
			step = next_step;
			next_step = STEP.NONE;
		}

	}

	private bool buttonAction()
	{
		bool play = true;
		// Only END ends the screen; whatever the pending press was, it is cleared so the next
		// press can register.
		switch (is_trigger)
		{
			case BUTTON.END:
				{
					play = false;
					break;
				}
		}

		//ボタン操作情報をリセット
		is_trigger = BUTTON.NONE;
		return play;
	}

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
		// A press is accepted only while GlobalDataControl allows input and no other press is
		// pending, so the first press wins until buttonAction clears it.
		if (data_control.IsTriggerPermission == true && is_trigger == BUTTON.NONE)
		{
			return true;
		}

		return false;
	}
	
	//コールバック指定
	public void setSceneActive(bool value)
	{
		// Registered with GlobalDataControl in Start, this shows or hides the parent object of
		// this controller.
		transform.parent.gameObject.SetActive(value);
	}
	public bool getOptionActive()
	{
		return transform.parent.gameObject.activeSelf;
	}
}
