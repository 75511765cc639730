/*
 * Runs a countdown shown as mm:ss text and a shrinking bar whose colour changes as time runs low.
 * startTimer sets the limit, capped at TIMER_SECOND_MAX, and starts counting. Update lowers the
 * timer and redraws only when the whole-second value changes. When the time passes zero it is
 * clamped to 0, isTimeOver turns true and counting stops. stopTimer returns the seconds elapsed.
 */
using UnityEngine;

public class TimeControl : MonoBehaviour {
	public static float TIMER_SECOND_MAX = 3600.0f;

	private TextMesh text_control;
	private Transform bar_control;
	
	private bool is_start;
	private float timer;
	private int pre_timer;
	private float timer_max;
	
	private bool is_time_over;

	private Vector3 beginScale;
	private Vector3 beginPos;

	private int nowPattern = 2;
	public Color[] colorPattern = { new Color(96.0f/256f, 1.0f,  21.0f/256f,1.0f), new Color(1.0f, 1.0f, 0f, 1.0f),new Color(1.0f, 0f, 0f, 1.0f)};

	public float[] changePattern = { 3599.0f, 30.0f,10.0f};

	public bool isTimeOver {
		get {
			return is_time_over;
		}
	}
	
	// Use this for initialization
	void Start () {
		text_control = transform.FindChild("timeTxt").gameObject.GetComponent<TextMesh>();
		text_control.text = "--:--";
		bar_control = transform.FindChild("timeBar");
		beginScale = bar_control.localScale;
		beginPos = bar_control.position;
	}
	
	// Update is called once per frame
	void Update () {
		if(is_start){
			timer -= Time.deltaTime;
			// Redraws once per second. The floor goes from 1 to 0 while time still remains, and
			// from 0 to -1 once time passes zero, which is where time-over is caught.
			if(Mathf.FloorToInt(timer) == pre_timer){
				return;
			}
			pre_timer = Mathf.FloorToInt(timer);
			if(timer <= 0){
				timer = 0;
				is_time_over = true;
				is_start = false;
			}
			viewTimer();
		}
		
	}
	
	//描画
	private void viewTimer(){
		text_control.text = getNowTimerToString();
		bar_control.localScale = new Vector3(beginScale.x * (timer/timer_max),beginScale.y,beginScale.z);
		// Shifts the centre left by half the lost scale, so a unit-wide bar centred on its
		// position shrinks toward its left end.
		bar_control.position = new Vector3(beginPos.x-(beginScale.x - bar_control.localScale.x)/2f, beginPos.y, beginPos.z);
		int pattern = getPattern();
		if ( pattern != nowPattern ){
			nowPattern = pattern;
			bar_control.GetComponent<MeshRenderer>().materials[0].color = colorPattern[nowPattern];
		}
	}

	private int getPattern () {
		// Scans from the last threshold. With the defaults, under 11 seconds gives pattern 2,
		// under 31 gives 1 and under 3600 gives 0; anything higher falls back to the last index.
		for ( int i = changePattern.Length - 1; i >= 0; i-- ){
			if ( timer < changePattern[i] + 1.0f ){
				return i;
			}
		}
		return changePattern.Length -1;
	}
	
	public void startTimer(float sec = 3600.0f){
		if(sec > TIMER_SECOND_MAX){
			timer_max = TIMER_SECOND_MAX;
		}else{
			timer_max = sec;
		}
		timer = timer_max;
		is_time_over = false;
		is_start = true;
	}
	
	public float getNowTimer(bool up = false){
		return (up)? timer_max - timer : timer;
	}
	
	public string getNowTimerToString(bool up = false,float now_timer = -1){
		
		// Arguments below 1, including the default -1, use the live timer. A countdown rounds up,
		// so 75.2 seconds shows 01:16, while a count-up rounds down.
		if(now_timer < 1){
			now_timer = getNowTimer(up);
		}
		
		int timer_int = 0;
		
		if(up){
			timer_int = Mathf.FloorToInt(now_timer);
		}else{
			timer_int = Mathf.CeilToInt(now_timer);
		}
		int minute = Mathf.FloorToInt(timer_int / 60);
		int second = timer_int % 60;
		return string.Format("{0:00}:{1:00}",minute,second);
	}
	
	public float stopTimer(){
		is_start = false;
		return (timer_max - timer);
	}
	
	public static string timeToString(float timer){
		int timer_int = Mathf.FloorToInt(timer);
		int minute = Mathf.FloorToInt(timer_int / 60);
		int second = timer_int % 60;
		return string.Format("{0:00}:{1:00}",minute,second);
	}
	
}
