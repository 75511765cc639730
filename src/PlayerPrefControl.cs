using UnityEngine;

// PlayerPrefsに保存する設定
public enum PLAYERDATA{
	BGM,			// サウンドON/OFF
	GAMECENTER,		// ログイン済み
	GC_REFUSAL,		// ログイン拒否
}

/// <summary>
/// Settings kept through PlayerPrefs under the key's name, as 1 or 0.
/// </summary>
public class PlayerPrefControl {
	public static bool getBool(PLAYERDATA key, bool def = false){
		return PlayerPrefs.GetInt(key.ToString(), def ? 1 : 0) == 1;
	}

	public static void setBool(PLAYERDATA key, bool value){
		PlayerPrefs.SetInt(key.ToString(), value ? 1 : 0);
	}
}
