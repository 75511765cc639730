using UnityEngine;

/// <summary>
/// Fades the sprite's alpha from alpha_st to alphs_ed over step_intervel seconds, then hides it and
/// disables itself.
/// </summary>
public class Effect_04 : MonoBehaviour {
	
	//動きのステータス
	private STEP step = STEP.IDLE;
	private STEP next_step = STEP.NONE;
	private enum STEP {
		NONE = -1,
		IDLE,
		END,
	}

	//処理用変数
	public float	step_intervel = 1f;
	private float	step_timer;
	public float	alpha_st = 1f;
	public float	alphs_ed = 0.5f;

	//演出開始トリガー
	private bool	is_trigger = false;
	public bool IsTrigger { get { return is_trigger; } }

	//コントロール
	private SpriteRenderer sprite;

	private void Awake() {
    }
	
	// Use this for initialization
	void Start () {
		sprite = GetComponent<SpriteRenderer>();
		step_timer = 0f;
		// Kept disabled so Update does not run until startFadeOut, unless it was already called.
		enabled = is_trigger;
	}
	
	// Update is called once per frame
	void Update () {
		switch(step) {
			case STEP.IDLE:
			{
				if (is_trigger == true) {
					step_timer += Time.deltaTime;
					if (step_timer > step_intervel) {
						next_step = STEP.END;
					} else {
						float alpha =  Mathf.Lerp(alpha_st, alphs_ed, step_timer / step_intervel);
						sprite.color= new Color(1f, 1f, 1f, alpha);
					}
				}
				break;
			}
			case STEP.END:
			{
				//ステータスリセット
				step_timer = 0f;
				// Ends at alpha 0, not alphs_ed, so the sprite disappears after the fade.
				sprite.color = new Color(1f, 1f, 1f, 0f);
				this.enabled = false;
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
	public bool startFadeOut() {
		// is_trigger is never cleared, so the fade can run only once per instance.
		if(is_trigger==true){
			return false;
		}
		is_trigger = true;
		enabled = true;
		
		return true;
	}
}
