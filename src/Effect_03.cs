/*
 * Plays a particle burst once: startShine records a position and sets the trigger, then Update
 * places the object there and starts the ParticleSystem, waits until IsAlive reports false, and
 * destroys the object on the following frame.
 */
using UnityEngine;

public class Effect_03 : MonoBehaviour {
	
	//動きのステータス
	private STEP step = STEP.IDLE;
	private STEP next_step = STEP.NONE;
	private enum STEP {
		NONE = -1,
		IDLE,
		PARTICLE,
		END,
	}

	//処理用変数
	public Vector3	pos = new Vector3(0f,0f,-9f);

	//演出開始トリガー
	private bool	is_trigger = false;
	public bool IsTrigger { get { return is_trigger; } }

	//コントロール
	private ParticleSystem particle_control;

	private void Awake() {
		particle_control = transform.GetComponent<ParticleSystem>();
    }
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		switch(step) {
			case STEP.IDLE:
			{
				if (is_trigger == true) {
					//ステータスリセット
					transform.position = pos;
					next_step = STEP.PARTICLE;
					particle_control.Play();
				}
				break;
			}
			case STEP.PARTICLE:
			{
				if (particle_control.IsAlive() == false) {
					next_step = STEP.END;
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
	public bool startShine(float pos_x, float pos_y) {
		// Only the first call is accepted; later calls return false and leave the position
		// unchanged.
		if(is_trigger==true){
			return false;
		}

		pos.x = pos_x;
		pos.y = pos_y;
		is_trigger = true;
		
		return true;
	}
}
