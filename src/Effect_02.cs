/*
 * Plays a one-shot floating text label. startLabel stores the text, a start point and an end
 * point. Update then runs IDLE, MOVE and END: it moves and grows the TextMesh, fades the colour
 * set on ShaderWithZ, and destroys the object. setColor and startLabel fill the shared fields
 * before the first MOVE frame, and a state change chosen in one frame takes effect on the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class Effect_02 : MonoBehaviour {
	//デバッグモード切り分け
	public bool effect_debug = false;

	// カラーコード
	public Dictionary<string, Color> colors = new Dictionary<string, Color> { { "WHITE", new Color(1f, 1f, 1f) }, { "BLACK", new Color(0f, 0f, 0f) }, { "GREEN", new Color(10.5f / 255f, 240f / 255f, 47f / 255f) }, { "RED", new Color(1f, 28.0f / 255f, 28.0f / 255f) } };

	//動きのステータス
	private STEP step = STEP.IDLE;
	private STEP next_step = STEP.NONE;
	private enum STEP {
		NONE = 0,
		IDLE,
		MOVE,
		END,
	}

	//処理用変数
	public Vector3	pos = new Vector3(0f,0f,-9f);
	public Vector3	offset = new Vector3(0f,0.5f,0f);
	/// <summary>
	/// move is an offset from the call point until startLabel adds that point to it, giving the
	/// absolute end of the lerp; with defaults and startLabel(2, 3), pos becomes (2, 3.5, -9) and
	/// move becomes (2, 4, 1).
	/// </summary>
	public Vector3	move = new Vector3(0f,0.5f,1f);
	public float	size_min = 10f;
	public float	size_max = 12f;
	public Color	col_start = new Color(0f, 0f, 0f, 1f);
	public Color	col_end = new Color(0f, 0f, 0f, 0.35f);
	private float	step_timer;
	public float	step_interval = 0.5f;
	public float step_interval_col = 0.4f;
	private string	view_text = string.Empty;

	//演出開始トリガー
	private bool	is_trigger = false;
	public bool IsTrigger { get { return is_trigger; } }

	//コントロール
	private TextMesh text_control;
	private ShaderWithZ color_control;

	// Use this for initialization
	void Start () {
		//初期化
		transform.position = pos;
		text_control = GetComponent<TextMesh>();
		text_control.characterSize = size_min;
		text_control.text = string.Empty;
		color_control = GetComponent<ShaderWithZ>();
	}
	
	// Update is called once per frame
	void Update () {
		// In debug mode a left click spawns a copy of this object and starts this instance at the
		// clicked world point; once triggered, the is_trigger check makes later clicks do nothing
		// on this instance.
		if (effect_debug == true && Input.GetMouseButtonDown(0) && is_trigger == false) {
			Instantiate(this.gameObject);
			//マウス操作位置のワールド座標を取得
			Vector3 hit_point = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
			//effect 開始
			startLabel("＼(^o^)／", hit_point.x, hit_point.y);
		}

		switch(step) {
			case STEP.IDLE:
			{
				if (is_trigger == true) {
					//ステータスリセット
					transform.position = pos;
					next_step = STEP.MOVE;
					step_timer = 0f;
					color_control.color = col_start;
					text_control.text = view_text;
				}
				break;
			}
			case STEP.MOVE:
			{
				step_timer += Time.deltaTime;
				if (step_timer > step_interval) {
				next_step = STEP.END;
				} else {
					//座標を移動
					transform.position = Vector3.Lerp(pos, move, step_timer / step_interval);
					text_control.characterSize = Mathf.Lerp(size_min, size_max, step_timer / step_interval);

					// The fade runs only from step_interval_col to step_interval; with 0.4 and
					// 0.5, a timer of 0.45 gives a lerp factor of 0.05 / 0.1 = 0.5.
					if (step_timer > step_interval_col) {
						color_control.color = Color.Lerp(col_start, col_end, (step_timer - step_interval_col) / (step_interval - step_interval_col));
					}
				}
				break;
			}
			case STEP.END:
			{
				Destroy(this.gameObject);
				break;
			}
		}
		
		if(next_step != STEP.NONE){
			//次の処理に移行する
			step = next_step;
			next_step = STEP.NONE;
		}
	}

	//演出発動
	public bool startLabel(string text, float pos_x, float pos_y, bool offset_on = true) {
		// Only the first call takes effect, so the call point is added to pos and move once.
		if(is_trigger==true){
			return false;
		}
		
		pos.x = pos_x + ((offset_on)? offset.x : 0f);
		pos.y = pos_y + ((offset_on)? offset.y : 0f);

		move.x += pos_x + ((offset_on)? offset.x : 0f);
		move.y += pos_y + ((offset_on) ? offset.y : 0f);

		view_text = text;
		is_trigger = true;
		
		return true;
	}

	//色コントロール
	public void setColor(Color min, Color max, float alpha_min = -1, float alpha_max = -1) {
		// A negative alpha argument keeps the alpha already in col_start or col_end. Otherwise the
		// argument becomes the alpha.
		if (alpha_min < 0f) {
			min.a = col_start.a;
		} else {
			min.a = alpha_min;
		}

		if (alpha_max < 0f) {
			max.a = col_end.a;
		} else {
			max.a = alpha_max;
		}

		col_start = min;
		col_end = max;
	}

}
