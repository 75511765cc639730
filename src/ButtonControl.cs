/*
 * Turns a sprite into a press button driven by a small state machine. setButton stores the
 * caller's check callback, push callback and id, then activates the object, which Awake had
 * deactivated. OnMouseDown asks the check callback and, if it approves, plays the configured sound
 * and sets is_trigger. Update then tints the sprite from col_max toward col_min, fires the push
 * callback once step_interval has passed, and steps through COLOR and FINISH back to IDLE. disable
 * marks a reset that Update applies after enable turns the component back on.
 */
using UnityEngine;

public class ButtonControl : MonoBehaviour {
    public delegate bool CheckCallBack( int button_id );
    public delegate bool PushCallBack(  int button_id );
    /// <summary>
    /// Variant that also receives the screen mouse position captured in OnMouseDown.
    /// </summary>
    public delegate bool PushCallBackPos(  int button_id, Vector3 pos );

    private enum STEP {
        NONE,
        IDLE,
        COLOR,
        FINISH,
    }

    private PushCallBack pushCallBack;
    private PushCallBackPos pushCallBackPos;
    private CheckCallBack checkCallBack;

    private SoundManager    sound_control;
    private SpriteRenderer  color_control;

    private STEP step = STEP.IDLE;
    /// <summary>
    /// Transitions are written here and applied at the end of Update, so the new step's case first
    /// runs on the next frame; NONE means no change.
    /// </summary>
    private STEP next_step;
    private bool is_trigger;
    
    private int button_id           = -1;

    /// <summary>
    /// Delay in seconds after a press before the push callback fires; col_interval is how long the
    /// tint takes to reach col_min.
    /// </summary>
    public float step_interval      = 0.3f;
    public float col_interval       = 0.1f;
    public Color col_min            = new Color( 1.0f, 0.9f, 0.5f, 1.0f );
    public Color col_max            = Color.white;
    
    private float step_timer;

    public  SOUND_SE    sound_id    = SOUND_SE.NONE;
    public  bool        buttonEffect= true;
    private bool        buttonPos;
    private bool        soundEffect;
    private Vector3     mousePos;

    public  Color       col_dis     = new Color( 0.4f, 0.4f, 0.4f, 1.0f );
    public  bool        is_disable  = false;

    void Awake() {
        sound_control   = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<SoundManager>();
        color_control   = GetComponent<SpriteRenderer>();

        if( buttonEffect){
            color_control.color = col_max;
        }
        // The object stays inactive until setButton turns it on, so no press can arrive before the
        // callbacks are set.
        gameObject.SetActive( false );
    }

	void Start () {
	}
	
	void Update () {
        if( is_disable ) {
            is_trigger = false;
            step_timer = 0.0f;
            step    = STEP.IDLE;
            next_step = STEP.NONE;
            is_disable = false;
            return;
        }

        // A new press while COLOR or FINISH is still running restarts from IDLE at full colour.
        if( is_trigger ) {
            if( step == STEP.COLOR || step == STEP.FINISH ) {
                changeColor( col_max );
                step_timer = 0.0f;
                step = STEP.IDLE;
            }
        }
        switch( step ) {
            case STEP.IDLE:
                if( is_trigger ) {
                    step_timer += Time.deltaTime;			
                    // Color.Lerp clamps t to 1, so with col_interval 0.1 the tint is half-way at
                    // 0.05 s and holds col_min from 0.1 s onward.
                    changeColor( Color.Lerp( col_max, col_min, step_timer / col_interval ) );

                    if( step_timer > step_interval ) {
                        if( buttonPos ){
                            pushCallBackPos( button_id, mousePos );
                        } else {
                            pushCallBack( button_id );
                        }
                        is_trigger = false;
                        
                        // With the defaults 0.3 and 0.1, the tint has already finished when the
                        // push fires, so the machine goes straight to FINISH. COLOR only runs when
                        // col_interval is longer than step_interval.
                        if( !buttonEffect || ( step_timer >= col_interval )) {
                            next_step = STEP.FINISH;
                        } else {
                            next_step = STEP.COLOR;
                        }
                    }
                }
                break;

            case STEP.COLOR:
                step_timer += Time.deltaTime;
                changeColor( Color.Lerp( col_max, col_min, step_timer / col_interval ));
                if( step_timer >= col_interval ) {
                    next_step = STEP.FINISH;
                }
                break;
            
            case STEP.FINISH:
                changeColor( col_max );
                step_timer  = 0.0f;
                next_step   = STEP.IDLE;
                break;
        }

        if( next_step != STEP.NONE ) {
            step            = next_step;
            next_step       = STEP.NONE;
        }
	}

    private void changeColor( Color color ){
        if( buttonEffect ) {
            color_control.color = color;
        }
    }

    private void OnMouseDown() {
        if( is_trigger == false ){
            // A false result drops the press, with no sound and no trigger.
            if( checkCallBack( button_id ) == true ) {
                if( ( sound_id != SOUND_SE.NONE ) && ( soundEffect == true ) ) {
                    sound_control.PlaySE( sound_id );
                }
                mousePos = Input.mousePosition;
                is_trigger      = true;
            }
        }
    }

    /// <summary>
    /// ボタンを有効化する
    /// </summary>
    public void setButton( CheckCallBack check, PushCallBack push, int button) {
        pushCallBack    = push;
     
        setButton(check, button);
    }

    public void setButton( CheckCallBack check, PushCallBackPos push, int button) {
        pushCallBackPos = push;
        // This flag makes Update call pushCallBackPos instead of pushCallBack.
        buttonPos       = true;

        setButton(check, button);
    }

    private void setButton( CheckCallBack check, int button )
    {
        checkCallBack   = check;
        button_id       = button;

        if( sound_id != SOUND_SE.NONE ){
            // Sound is on only when a sound id was configured; changeSE can switch it later.
            soundEffect     = true;
        }

        if( !buttonEffect ){
            // A zero interval makes the IDLE check choose FINISH right after the push fires.
            col_interval = 0.0f;
        }
        
        gameObject.SetActive( true );
    }

    public void changeSE( bool se_on, SOUND_SE sound_id = SOUND_SE.NONE ){
        soundEffect     = se_on;
        // Passing NONE keeps the current sound id.
        if( sound_id != SOUND_SE.NONE )
            this.sound_id   = sound_id;
    }
    /// <summary>
    /// ボタンを無効化させる
    /// </summary>
    public void disable( bool col_chg = true ){
        if( enabled == true ){
            is_disable = true;
            // When col_chg is false the button is disabled without the grey tint.
            color_control.color = col_chg ? col_dis : Color.white ;
            enabled = false;
        }
    }
    public void enable(){
        if( enabled == false ){
            color_control.color = Color.white;
            enabled = true;
        }
    }
}
