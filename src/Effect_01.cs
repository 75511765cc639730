/*
 * Plays a one-shot sprite effect. Start places the object at pos with scale_min, and it then waits
 * until startPointer supplies an x and y and sets the trigger. Update runs a small state machine
 * from IDLE through SCALEUP to END, growing, spinning and fading the sprite before destroying its
 * own game object. State changes are queued in next_step and applied at the end of Update, so each
 * new state first runs on the following frame.
 */
using UnityEngine;

public class Effect_01 : MonoBehaviour {

	//STEP
	private enum STEP{
		NONE = 0,
		IDLE,
		SCALEUP,
		END
	}
	
	//parameter
	private STEP step = STEP.IDLE;
	/// <summary>
	/// Defaults to NONE (0), which means no change is pending.
	/// </summary>
	private STEP next_step;
	private float step_timer;
	public Vector3 pos = new Vector3(0f,0f, -9f);									//エフェクトのポジション z は -9を想定
	public Vector3 scale_min = new Vector3(0.3f,0.3f,0.3f);		//エフェクト初期のスケール  20*20の正方形の大きさを1としている
	public Vector3 scale_max = new Vector3(0.5f,0.5f,0.5f);		//エフェクト終了時のスケール 20*20の正方形の大きさを1としている
	public float step_interval = 0.35f;															//エフェクトの持続時間
	public float rotation = 3f;																		//回転量　
	public Color col_start = new Color(1,1,1,1);										//エフェクト時の色
	public Color col_end = new Color(1,1,1,0.35f);										//エフェクト時の色
	public float step_interval_col = 0.15f;															//エフェクトの持続時間
	
	private bool is_trigger = false;
	public bool IsTrigger{ get{ return is_trigger;} }
	
	private SpriteRenderer color_control;
	// Use this for initialization
	void Start () {
		transform.position = pos;
		transform.localScale = scale_min;

		color_control = GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		switch( step ){
		case STEP.IDLE:
			if( is_trigger ){
				// Moves to the x and y set by startPointer, keeping pos.z.
				transform.position = pos;
				next_step = STEP.SCALEUP;
				step_timer = 0;
			}
			break;
		case STEP.SCALEUP:
			step_timer += Time.deltaTime;
			if(step_timer > step_interval){
				next_step = STEP.END;
			}else{
				// Example: step_timer 0.25 with step_interval 0.35 puts the scale about 0.71 of
				// the way to scale_max.
				transform.localScale = Vector3.Lerp(scale_min, scale_max, step_timer/step_interval);

				if(step_timer > step_interval_col){
					// Fades from col_start after step_interval_col to col_end at step_interval.
					color_control.color = Color.Lerp(col_start, col_end, (step_timer - step_interval_col)/(step_interval - step_interval_col));
				}
				Vector3 rotate = transform.rotation.eulerAngles;
				// Adds a fixed angle each frame, so the spin speed follows the frame rate.
				rotate.z += rotation;
				if( rotate.z >= 360f ){
					rotate.z -= 360f;
				}
				transform.rotation = Quaternion.Euler(rotate);
			}
			break;
		case STEP.END:
			Destroy(gameObject);
			break;
		}

		if( next_step != STEP.NONE){
			step = next_step;
			next_step = STEP.NONE;
		}
	}

	public bool startPointer(float pos_x, float pos_y){
		// is_trigger is never cleared, so only the first call takes effect and every later call
		// returns false.
		if( is_trigger){return false;}
		pos.x = pos_x;
		pos.y = pos_y;
		is_trigger = true;
		return true;
	}
}
