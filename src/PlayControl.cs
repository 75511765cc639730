/*
 * Runs a search round: setRoundData builds grey silhouettes of the items to find and, on the first
 * round, the placed pieces with colliders and PieceControl callbacks. It then sets initExc, so the
 * next Update resets the counters. Presses come through setButtonTrigger, which holds one pending
 * press that Update hands to GameControl for scoring and effects. FinishPiece counts found pieces,
 * and once the count reaches the search total Update reports CLEAR and stops in the CLEAR step.
 */
using UnityEngine;

public class PlayControl : MonoBehaviour {
	public enum BUTTON{
		NONE = 0,
		PIECE,
		BACK,
	}
	private enum STEP{
		NONE = -1,
		PLAY = 0,
		CLEAR,
	}
	
	// コントローラのインスタンスを取得
	private GlobalDataControl	data_control;
	private ImageControl		image_control;
	private GameObject			game_camera;
	private GameControl			game_control;

	// エフェクトプレハブの取得
	public GameObject			effe01_prefab;
	public GameObject			effe02_prefab;
	public GameObject			effe03_prefab;
	
	// パズルピースの情報を保持
	private int	piece_rnd;
	private int	piece_srh;
	private int	piece_get;

	// パズルピースの生成
	public Transform[]	piecePrefab_srh;
	public Transform[]	piecePrefab_rnd;

	// パズルピースの番号リスト
	public int[]	piece_rnd_list;
	public int[]	piece_srh_list;
	
	// ゲーム進行のステップ情報
	private STEP	step;
	private STEP	next_step = STEP.NONE;
	/// <summary>
	/// Set by setRoundData; the next Update clears the round counters and timers and skips that
	/// frame's input.
	/// </summary>
	private bool	initExc = false;

	// ボタンが押された状態を扱う	
	private float		combo_interval = 0.0f;
	/// <summary>
	/// is_trigger holds one accepted press until Update consumes it; pre_trigger keeps the previous
	/// consumed press and pre_step_timer its time on step_timer, which only advances in PLAY.
	/// </summary>
	private BUTTON		is_trigger = BUTTON.NONE;
	private BUTTON		pre_trigger = BUTTON.NONE;
	private float		step_timer = 0.0f;
	private float		pre_step_timer = 0.0f;

	// 背景画像を指定
	public GameObject	backGround;
	private GameControl.BUTTON	button_id = GameControl.BUTTON.PLAY;

	// 探すべきパーツの画面上での位置
	public float[][]	search_pos = new float[][]{
		new float[]{-2.0f, 3.9f, -2f}, new float[]{-1.2f, 3.9f, -2f}, new float[]{-0.4f, 3.9f, -2f}, new float[]{0.4f, 3.9f, -2f}, new float[]{1.2f, 3.9f, -2f}, new float[]{2.0f, 3.9f, -2f}
	};
	public Vector3		silhouetteScale = new Vector3 (0.5f, 0.5f, 1);
	private Vector3		mousePos = Vector3.zero;

#region プロパティ	
	public bool is_cleared{
		get{
			// True once the found count reaches the search count, so a round with an empty search
			// list clears at once.
			return piece_get >= piece_srh ? true : false;
		}
	}

	private bool is_piece{
		get{
			return is_trigger == BUTTON.PIECE ? true : false;
		}
	}

	// コンボを発動可能な時間範囲を判定する
	private bool is_combo_range{
		get{
			// Compares the time since the last consumed press with combo_interval, e.g. interval
			// 1.0, last press at 3.2s and now 3.9s gives 0.7, inside the range.
			if ((step_timer - pre_step_timer) < combo_interval){
				return true;
			}else{
				return false;
			}
		}
	}

	// コンボを発動させる
	private bool is_combo{
		get{
			// Read in Update before pre_trigger and pre_step_timer are updated, so it compares the
			// current press with the one before it.
			return (pre_trigger == BUTTON.PIECE && is_trigger == BUTTON.PIECE && is_combo_range) ? true : false;
		}
	}
#endregion
	
#region MonoBehaviour メソッド
	void Awake(){
		GameObject	go = GameObject.FindGameObjectWithTag("GlobalDataControl");
		data_control = go.GetComponent<GlobalDataControl>();
		image_control = data_control.GetComponent<ImageControl>();
		game_control = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameControl>();
		game_camera = GameObject.FindGameObjectWithTag("MainCamera");
	}
	
	void Start () {
		// A tap on the background counts as a miss, not a piece.
		backGround.GetComponent<ButtonControl>().setButton(getTriggerStatusWrapper, setButtonTriggerPosWrapper, (int)BUTTON.BACK);
	}

	void Update () {
		// ビギナーズラックの初期化
		if (initExc){
			step = STEP.PLAY;
			next_step = STEP.NONE;
			piece_get = 0;
			step_timer = 0;
			pre_step_timer = 0;
			initExc = false;
			return;
		}

		switch(step){
		case STEP.PLAY:
			// The press is reported to GameControl before calcScore runs; a zero score result
			// shows no label.
			step_timer += Time.deltaTime;
			if (is_trigger != BUTTON.NONE){
				game_control.setButtonTrigger(button_id);
				int	total_point = game_control.calcScore(is_piece, is_combo);
				setTouchEffect();
				setComboEffect(total_point);
				pre_step_timer = step_timer;
				// Clearing is_trigger here reopens getTriggerStatus for the next press.
				pre_trigger = is_trigger;
				is_trigger = BUTTON.NONE;
			}else if(is_cleared){
				game_control.setButtonTrigger(GameControl.BUTTON.CLEAR);
				next_step = STEP.CLEAR;
			}
			break;
		case STEP.CLEAR:
			break;
		}
		
		if (next_step != STEP.NONE){
			step = next_step;
			next_step = STEP.NONE;
		}
	}
#endregion

#region プライベートメソッド
	/// <summary>
	/// Positive points show GameControl's combo count plus the gain in green; negative points show
	/// the number alone in red, e.g. -10 shows "-10".
	/// </summary>
	private void setComboEffect(int point){
		if (point == 0){
			return;
		}

		string	text;
		bool	plus = true;
		if(point > 0){
			text = "Combo×" + game_control.totalComboMaxCount.ToString() + "!!\n+" + point.ToString();
		}else{
			text = point.ToString();
			plus = false;
		}

		// ポイント獲得/ロスト エフェクト呼び出し
		startLabelEffect(text, mousePos.x, mousePos.y, plus);
	}

	private void setTouchEffect(){
		// mousePos is the world position of the accepted tap; a refused press leaves it.
		GameObject	effe01_obj = Object.Instantiate (effe01_prefab) as GameObject;
		Effect_01	effe01 = effe01_obj.GetComponent<Effect_01>();
		effe01.startPointer (mousePos.x, mousePos.y);
	}

	// PieceControl用のボタンチェック・位置取得コールバック
	private bool setButtonTriggerWrapper(int id){
		return setButtonTrigger((BUTTON)id);
	}	
	private bool setButtonTriggerPosWrapper(int id, Vector3 pos){
		return setButtonTrigger((BUTTON)id, pos);
	}
	/// <summary>
	/// The default -1 is not a BUTTON member, and getTriggerStatus does not read the id anyway.
	/// </summary>
	private bool getTriggerStatusWrapper(int id = -1){
		return getTriggerStatus((BUTTON)id);
	}
#endregion

	public void setParam(float interval){
		// Sets how many seconds may pass between two piece presses for is_combo to hold.
		combo_interval = interval;
	}

	public bool setButtonTrigger(BUTTON id){
		bool	triggerOK;
		if((triggerOK = getTriggerStatus(id)) == true){
			is_trigger = id;
		}
		return triggerOK;
	}
	
	public bool setButtonTrigger(BUTTON id, Vector3 pos){
		bool	triggerOK = setButtonTrigger (id);
		mousePos = (triggerOK)? unproject_mouse_position (pos): mousePos;
		return triggerOK;
	}
	
	public bool getTriggerStatus(BUTTON id){
		// GameControl must permit the PLAY button and no press may be pending, so a second press
		// is refused until Update consumes the first.
		return (game_control.getTriggerStatus(button_id) && is_trigger == BUTTON.NONE) ? true : false;
	}

	public bool PieceCheck(int piece_id){
		// Linear scan of the current search ids; false for any id not in this round's list.
		bool	result = false;
		foreach (int i in piece_srh_list){
			if (piece_id == i){
				result = true;
				break;
			}
		}
		return result;
	}
	
	public void FinishPiece(PieceControl piece){
		// The count rises even if the id is in neither list; only the first matching entry in each
		// list is cleared or faded.
		piece_get ++;

		for(int i = 0; i < piece_rnd; i ++){
			if (piece_rnd_list[i] == piece.id){
				piece_rnd_list[i] = -1;
				piecePrefab_rnd[i] = null;
				break;
			}
		}
		for(int i = 0; i < piece_srh; i ++){
			if (piece_srh_list[i] == piece.id){
				// The silhouette is raised from its grey level to full white before Effect_04
				// fades it out.
				piecePrefab_srh[i].GetComponent<SpriteRenderer>().color = new Color(1,1,1);
				piecePrefab_srh[i].GetComponent<Effect_04>().startFadeOut();
				break;
			}
		}
		
		game_control.focusScore();
	}

	/// <summary>
	/// Call with false for the first round and true for later rounds; only the first call builds
	/// the placed pieces and the back image.
	/// </summary>
	public void setRoundData(bool is_next = false){
		// 次のラウンドに進む場合は、前ラウンドのデータをクリアする
		if (is_next){
			// Only silhouettes are destroyed between rounds; placed pieces persist and get new
			// snap targets below.
			for(int i = 0; i < piece_srh; i ++){
				if (piecePrefab_srh[i] != null){
					Object.Destroy(piecePrefab_srh[i].gameObject);
				}
			}
			piece_srh_list = null;
			piecePrefab_srh = null;
		}

		// 探すべきパーツに関わる情報を用意
		piece_get      = 0;
		// round_now is 1-based: round 1 reads search_list[0].
		piece_srh      = data_control.story.search_list[data_control.story.round_now - 1].Length;
		piecePrefab_srh = new Transform[piece_srh];

		// 次のラウンドの探し物リストをコピー
		piece_srh_list = data_control.story.search_list[data_control.story.round_now - 1];
		
		// 探すべきパーツの描画＆コントローラの生成
		for(int i = 0; i < piece_srh; i ++){
			piecePrefab_srh[i] = new GameObject("srh" + piece_srh_list[i]).transform;
			piecePrefab_srh[i].parent = gameObject.transform;
			piecePrefab_srh[i].position = new Vector3(search_pos[i][0], search_pos[i][1], search_pos[i][2]);
			piecePrefab_srh[i].localScale = silhouetteScale;
			
			SpriteRenderer	srh_spr = piecePrefab_srh[i].gameObject.AddComponent<SpriteRenderer>();
			srh_spr.sprite = image_control.getPiece (piece_srh_list[i]);
			// The story level is used as a grey value on all three channels, e.g. 0.5 draws a
			// mid-grey silhouette.
			srh_spr.color = new Color(data_control.story.level, data_control.story.level, data_control.story.level);

			piecePrefab_srh[i].gameObject.AddComponent<Effect_04>();
		}

		// 最初のラウンドのみ以下処理を実行
		if (! is_next){
			// パーツ配置に関わる情報を用意
			piece_rnd      = data_control.story.item.Length;
			piece_rnd_list = new int[piece_rnd];
			piecePrefab_rnd = new Transform[piece_rnd];

			// パズルピースの描画＆コントローラの生成
			for(int i = 0; i < piece_rnd; i ++){
				GlobalDataControl.STORY_ITEM item = data_control.story.item[i];

				piece_rnd_list[i] = item.id;
				Vector3	item_pos = new Vector3(item.x, item.y, item.z);
				Vector3	item_rot = new Vector3(item.rot_x, item.rot_y, item.rot_z);
				Vector3	item_scl = new Vector3(item.scl_x, item.scl_y, item.scl_z);
				
				piecePrefab_rnd[i] = new GameObject("rnd" + piece_rnd_list[i]).transform;
				piecePrefab_rnd[i].parent = gameObject.transform;
				piecePrefab_rnd[i].position = item_pos;
				piecePrefab_rnd[i].rotation = Quaternion.Euler(item_rot);
				piecePrefab_rnd[i].localScale = item_scl;
				
				SpriteRenderer	rnd_spr = piecePrefab_rnd[i].gameObject.AddComponent<SpriteRenderer>();
				rnd_spr.sprite = image_control.getPiece (piece_rnd_list[i]);
				rnd_spr.color = new Color(item.light, item.light, item.light, item.alpha);
				
				CircleCollider2D	coll = piecePrefab_rnd[i].gameObject.AddComponent<CircleCollider2D>();
				// Same radius rule as the scene scan: below scale 0.5 the radius becomes 0.3/scale
				// so radius × scale stays 0.3.
				if (piecePrefab_rnd[i].localScale.x > 0){
					if (piecePrefab_rnd[i].localScale.x * 0.6f < 0.3f){
						coll.radius = 0.3f/piecePrefab_rnd[i].localScale.x;
					}else{
						coll.radius = 0.6f;
					}
				}else{
					coll.radius = 0.6f;
				}

				// Each piece reports presses through this class with BACK as its miss id, checks
				// ids with PieceCheck and has FinishPiece as its finish callback.
				PieceControl	pieceControl = piecePrefab_rnd[i].gameObject.AddComponent("PieceControl") as PieceControl;
				pieceControl.button_id = (int)BUTTON.PIECE;
				pieceControl.button_ng = (int)BUTTON.BACK;
				pieceControl.id = piece_rnd_list[i];

				pieceControl.pushCallBackPos = setButtonTriggerPosWrapper;
				pieceControl.checkCallBack = getTriggerStatusWrapper;
				pieceControl.pieceChkCallBack = PieceCheck;
				pieceControl.posChgCallBack = unproject_mouse_position;
				pieceControl.finishPiece = FinishPiece;
			}
			
			// The back image uses item.id as a CHARACTER value for a standing picture and gets no
			// collider.
			if (data_control.story.back_img != null){
				GlobalDataControl.STORY_ITEM item = data_control.story.back_img;

				// 背景の画造を生成
				Vector3	item_pos = new Vector3(item.x, item.y, item.z);
				Vector3	item_rot = new Vector3(item.rot_x, item.rot_y, item.rot_z);
				Vector3	item_scl = new Vector3(item.scl_x, item.scl_y, item.scl_z);
				
				GameObject obj = new GameObject("OtherImage");
				obj.transform.parent = gameObject.transform;
				obj.transform.position = item_pos;
				obj.transform.rotation = Quaternion.Euler(item_rot);
				obj.transform.localScale = item_scl;
				SpriteRenderer	rnd_spr = obj.AddComponent<SpriteRenderer>();
				rnd_spr.sprite = image_control.getCHStand((CHARACTER)item.id);
				rnd_spr.color = new Color(item.light, item.light, item.light, item.alpha);
			}
		}

		// 探し物に、配置情報の吸い付かせ場所を設定する
		for(int i = 0; i < piece_rnd; i ++){
			for(int j= 0; j < piece_srh; j++){
				// 配置してあるパーツの青写真とみなす
				if (piece_rnd_list[i] == piece_srh_list[j] && piecePrefab_rnd[i] != null){
					piecePrefab_rnd[i].GetComponent<PieceControl>().finished_position = piecePrefab_srh[j].transform.position;
				}
			}
		}
		initExc = true;
	}

	// 画面内クリック座標をワールド座標に約すメソッド
	public Vector3 unproject_mouse_position(Vector3 mouse_position){
		Vector3 pos = game_camera.GetComponent<Camera> ().ScreenToWorldPoint (mouse_position);
		pos.z = 0;
		return pos;
	}

	public void notNextCombo(){
		// The next piece press cannot count as a combo, because is_combo needs the previous press
		// to be PIECE.
		pre_trigger = BUTTON.BACK;
	}
	
	// ラベルエフェクト
	public void startLabelEffect(string text, float pos_x, float pos_y, bool plus){
		GameObject labelObj = Object.Instantiate (effe02_prefab) as GameObject;
		Effect_02	label = labelObj.GetComponent<Effect_02>();

		Color color;
		if(plus){
			color = label.colors["GREEN"];
		}else{
			color = label.colors["RED"];
		}
		label.setColor(color, color);
		label.startLabel(text, pos_x, pos_y);
	}

	// キラーンエフェクト
	public void startHintEffect(bool constant = true, float pos_x = 0f, float pos_y = 0f){
		GameObject shineObj = Object.Instantiate(effe03_prefab) as GameObject;
		Effect_03	shine = shineObj.GetComponent<Effect_03>();

		// With constant set, collects the searched ids that still have a placed piece, picks one
		// at random and shines there; otherwise shines at the given position.
		if (constant){
			string	intList   = string.Empty;
			for(var i = 0; i < piece_srh_list.Length; i ++){
				for(var j = 0; j < piece_rnd_list.Length; j ++){
					// 配置してあるパーツとマッチさせる
					if (piece_rnd_list[j] >= 0 && piece_srh_list[i] == piece_rnd_list[j]){
						if (intList != string.Empty){
							intList += ",";
						}
						intList += piece_rnd_list[j].ToString();
						break;
					}
				}
			}
			int	hitID = -1;
			string[]	intArray = intList.Split(',');
			if (intList != string.Empty && intArray.Length > 0){
				// The int Random.Range excludes its upper bound, so no is a valid index and the
				// loop reads intArray[no].
				int	no = Random.Range(0, intArray.Length);
				for(int i = 0; i < intArray.Length; i ++){
					if (i == no){
						hitID = int.Parse(intArray[i]);
						break;
					}
				}
			}
			
			// When no candidate remains, hitID stays -1 and the instantiated effect is never
			// started.
			if (hitID >= 0){
				int	rnd = 0;
				for(int i = 0; i < piece_rnd; i ++){
					if(piece_rnd_list[i] == hitID){
						rnd = i;
						break;
					}
				}
				
				pos_x = piecePrefab_rnd[rnd].transform.position.x;
				pos_y = piecePrefab_rnd[rnd].transform.position.y;
				shine.startShine(pos_x, pos_y);
			}
		}else{
			shine.startShine(pos_x, pos_y);
		}
	}
}
