/*
 * Shared enums, callback delegate types and an event-dispatch interface used by the game's
 * controllers. Most enums reserve -1 as NONE and start real values at 0, so a cast int below zero
 * means "unset".
 */
using UnityEngine;

// 背景
public enum BACKGROUND{
	NONE = -1,
	DEFAULT  = 0,
	/// <summary>
	/// DEFAULT and SCENE1 share the value 0, so they compare equal and SCENE2 continues from 1.
	/// </summary>
	SCENE1   = 0,
	SCENE2,
	SCENE3,
	SCENE4,
	SCENE5,
	SCENE6,
	SCENE7,
	SCENE8,
	SCENE9,
	SCENE10,
}

// キャラクター
public enum CHARACTER{
	NONE = -1,
	DETECTIVE = 0,
	ASSISTANT,
	OTHER,			// 危ないキャラクター。アリシアやゴエモン
	OTHER2,			// 影
	/// <summary>
	/// Combined casts jump to 100 and ALL to 200, leaving the single characters below 100 without
	/// overlap.
	/// </summary>
	BOTH1 = 100,	// アヤと相棒
	BOTH2,			// アヤとオジサン
	BOTH3,			// ミユと相棒、ミユだけ
	ALL = 200,		// タイトル画面
}

// 表情
public enum FACE{
	NONE = -1,
	USUALLY = 0,
	JOY,
	ANGER,
	SAD,
	PLEASANT,
	SURPRISE,
}

// 描画層
public enum LAYER{
	NONE = -1,
	LAYER0 = 0,
	LAYER1,
	LAYER2,
	LAYER3,
	LAYER4,
}

// 場面区分
public enum STORY_STATUS{
	NONE = -1,
	TITLE = 0,		// タイトル
	OPENING,		// オープニング
	START,			// ストーリー
	PLAY,			// ゲーム中
	CLEAR,			// クリア
	ENDING,			// エンディング
	TOTAL,			// 最終結果
}

// セーブデータ
public enum SAVE_DATA{
	/// <summary>
	/// Has no NONE member, so its values start directly at 0.
	/// </summary>
	CLEAR = 0,		// クリアデータ
	LOG,			// ログデータ
}

// BGM
public enum SOUND_BGM{
	NONE = -1,
	OPENING = 0,
	STORY1,
	GAME,
	ENDING,
}

// 効果音
public enum SOUND_SE{
	NONE = -1,
	TOTAL = 0,
	PIECE_OK,
	PIECE_NG,
	WALK,
}

// ボイス
public enum SOUND_VOICE{
	NONE = -1,
}

public delegate void EventHandlerFunction();
/// <summary>
/// Same shape as the parameterless handler but receives the event object; IDispatcher has overloads
/// for either kind.
/// </summary>
public delegate void DataEventHandlerFunction(CEvent e);
public enum IOSDialogResult
{
    YES = 0,
    NO = 1,
    RATED = 2,
    REMIND = 3,
    DECLINED = 4
}
// MonoBehaviour から派生したクラスに必要なメンバーの
// インターフェイスです。
public interface IDispatcher {
	void addEventListener(string eventName, EventHandlerFunction handler);
	void addEventListener(int eventID, EventHandlerFunction handler);
	void addEventListener(string eventName, DataEventHandlerFunction handler);
	void addEventListener(int eventID, DataEventHandlerFunction handler);
	void removeEventListener(string eventName, EventHandlerFunction handler);
	void removeEventListener(int eventID, EventHandlerFunction handler);
	void removeEventListener(string eventName, DataEventHandlerFunction handler);
	void removeEventListener(int eventID, DataEventHandlerFunction handler);
	void dispatchEvent(int eventID);
	void dispatchEvent(int eventID, object data);
	void dispatchEvent(string eventName);
	void dispatchEvent(string eventName, object data);
	void dispatch(int eventID);
	void dispatch(int eventID, object data);
	void dispatch(string eventName);
	void dispatch(string eventName, object data);
	void clearEvents();
};
