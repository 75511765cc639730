/*
 * Shows a combo count on a child TextMesh named combTxt and rolls the shown value toward a target.
 * setNum sets the target, and every 0.1 s Update moves currentNum by a step sized to the remaining
 * gap. draw writes the current value as at least three digits. setNumForce sets both values at
 * once, and isActive reports whether a roll is still running.
 */
using UnityEngine;

public class ComboControl : MonoBehaviour {

    private TextMesh    text_control;
    
    public  bool        drawZero    = true;
    
    private int         targetNum;
    private int         currentNum;
    
    private float       timer;

	void Start () {
        text_control = transform.FindChild( "combTxt" ).GetComponent<TextMesh>();
        text_control.text = " × 000";

        timer = 0.0f;
	}

    void Update() {
        if( targetNum != currentNum ){
            timer       += Time.deltaTime;
            
            if( timer > 0.1f ) {
                timer       = 0.0f;
                pointCountUp();
            }
        }
    }

    private void pointCountUp() {
        int op = ( targetNum > currentNum ) ? 1 : -1;
        int diff = ( targetNum - currentNum ) * op;

        // Example, rolling from 0 to 250: +120 gives 120, +60 gives 180, +30 gives 210, +12 twice
        // gives 234, +6 twice gives 246, then +1 four times reaches 250.
        if( diff >= 1000 )
        {
            currentNum += 600 * op;
        }
        else if( diff >= 500 )
        {
            currentNum += 300 * op;
        }
        else if( diff >= 200 )
        {
            currentNum += 120 * op;
        }
        else if( diff >= 100 )
        {
            currentNum += 60 * op;
        }
        else if( diff >= 50 )
        {
            currentNum += 30 * op;
        }
        else if( diff >= 20 )
        {
            currentNum += 12 * op;
        }
        else if( diff >= 10 )
        {
            currentNum += 6 * op;
        }
        else
        {
            currentNum += 1 * op;
        }
        // Clamps the result so a step never passes the target.
        if( ( op == 1 && currentNum > targetNum ) ||
            ( op != 1 && currentNum < targetNum ) ) {
            currentNum = targetNum;
        }
    }

    public void draw() {
        if( targetNum != currentNum ){
            float scale = 2.5f - 1.5f * (timer * 10.0f);
            drawNum( currentNum, scale );
        } else {
            drawNum( currentNum, 1.0f );
        }
    }

    private void drawNum( int num, float scale ) {
		// The format pads to three digits, so 7 shows as 007, while 1000 and above print in full.
		text_control.text = string.Format( " × {0:000}", num );
    }

    public void setNum(  int num ) {
        // The timer is reset only when no roll is running, so retargeting mid-roll keeps the
        // current tick pace.
        if( targetNum == currentNum ){
            timer = 0.0f;
        }
        targetNum    = num;
    }

    public void setNumForce( int num ) {
        targetNum    = num;
        currentNum   = num;
    }

    public bool isActive() {
        if( targetNum != currentNum ) {
            return true;
        }

        return false;
    }
}
