/*
 * Shows a score in a child TextMesh as a five-digit number that counts toward the value given by
 * setNum. Update advances the current number one step every 0.1 seconds, and draw must be called
 * to write it to the text.
 */
using UnityEngine;

public class ScoreControl : MonoBehaviour {
	private TextMesh text_control;
	private int targetNum;
	private int currentNum;
	private float timer;
		
	public bool drawZero = true;

	// Use this for initialization
	void Start () {
		text_control = transform.FindChild("pintTxt").GetComponent<TextMesh>();
		text_control.text = "00000";
		timer = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if(targetNum != currentNum){
			timer += Time.deltaTime;
			if(timer > 0.1f)
			{
				timer = 0;
				pointCountUp();
			}
		}
	}

	void pointCountUp() 
	{
		// The step size shrinks with the gap. Counting from 0 to 1500, the shown value goes 600,
		// 900, 1200, 1320 and so on, and the clamp below stops any overshoot.
		int d = (targetNum > currentNum) ? 1 : -1;//符号
		int num = (targetNum - currentNum) * d;//差分を絶対値で求める	
		if (num >= 1000) {
			currentNum += (600 * d);
		} else if (num >= 500) {
			currentNum += (300 * d);
		} else if (num >= 200) {
			currentNum += (120 * d);
		} else if (num >= 100) {
			currentNum += (60 * d);
		} else if (num >= 50) {
			currentNum += (30 * d);
		} else if (num >= 20) {
			currentNum += (12 * d);
		} else if (num >= 10) {
			currentNum += (6 * d);
		} else {
			currentNum += (1 * d);
		}

		if ((d == 1 && currentNum > targetNum) || (d != 1 && currentNum < targetNum)) {
			currentNum = targetNum;
		}

	}

	public void draw () {
		if(targetNum != currentNum){
			float scale = 2.5f - 1.5f*(timer*10);
			drawNum(currentNum,scale);
		}else{
			drawNum(currentNum,1f);
		}
	}

	private void drawNum(int num, float scale){
		text_control.text = string.Format("{0:00000}", num);
	}

	public void setNum(int num){
		// The tick timer restarts only when the count is idle, so a new target set mid-count keeps
		// its rhythm.
		if(targetNum == currentNum){
			timer = 0;
		}
		targetNum = num;
	}

	public void setNumForce(int num){
		targetNum = num;
		currentNum = num;
	}

	public bool isActive(){
		return (targetNum != currentNum);
	}
}
