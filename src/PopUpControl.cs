using UnityEngine;

/// <summary>
/// Confirmation and alert popup. Its yes and no children are ButtonControl buttons; a press calls
/// the callback once with YES or NO, then the popup destroys itself.
/// </summary>
public class PopUpControl : MonoBehaviour {
	public enum PATTERN {
		PATTERN_A,		// ボタン1つ(はい)
		PATTERN_B,		// ボタン2つ(いいえ、はい)
		TWO_CUSTOM,		// ボタン2つ(文言指定)
		ONE_BUTTON,		// ボタン1つ(英語)
		ONE_BUTTON2,	// ボタン1つ(日本語)
	}

	public enum BUTTON {
		YES,
		NO,
	}

	public delegate void pushCallBack(BUTTON button_id);

	private pushCallBack callback;
	private bool is_push = false;

	public void setPopUp(PATTERN pattern, string mess, pushCallBack callback, string no, string yes) {
		this.callback = callback;
		transform.FindChild("mess").GetComponent<TextMesh>().text = mess;

		// 空のボタン文言は言語に合わせる
		if (yes == string.Empty && pattern == PATTERN.ONE_BUTTON) {
			yes = "OK";
		} else if (yes == string.Empty && pattern == PATTERN.ONE_BUTTON2) {
			yes = "確認";
		}
		if (pattern == PATTERN.PATTERN_B || pattern == PATTERN.TWO_CUSTOM) {
			setButton("no", BUTTON.NO, no);
		}
		setButton("yes", BUTTON.YES, yes);
	}

	private void setButton(string name, BUTTON id, string label) {
		Transform button = transform.FindChild(name);
		button.FindChild("label").GetComponent<TextMesh>().text = label;
		button.GetComponent<ButtonControl>().setButton(getTriggerStatus, pushButton, (int)id);
	}

	private bool getTriggerStatus(int id) {
		return !is_push;
	}

	private bool pushButton(int id) {
		is_push = true;
		callback((BUTTON)id);
		// 押されたら閉じる
		Destroy(gameObject);
		return true;
	}
}
