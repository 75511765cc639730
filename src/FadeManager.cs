/*
 * A persistent full-screen black quad that fades to opaque, runs a callback at full black (usually
 * a scene load), optionally swaps the BGM, then fades back and hides itself. LoadLevel activates
 * the object and starts the TransScene coroutine; is_Fading lets callers avoid starting work
 * mid-fade.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// フェードコントロール
/// 
/// メソッド
/// LoadLevel(string scene, float interval, SOUND_BGM)
/// 説明
/// 　シーン遷移を伴うフェード
/// 　※フェード中はGUIのタッチを受け付けません
/// 　fadeIn,fadeOutの速さ指定
/// </summary>

public class FadeManager : SingletonMonoBehaviour<FadeManager> {
	
	/// <summary>
	/// Quad width is aspect_x times height over aspect_y: orthographic size 5 gives height 10 and
	/// width 5.625.
	/// </summary>
	public float aspect_x = 9;	//ウィンドウの横の長さ
	public float aspect_y = 16;	//ウィンドウの縦の長さ
	private Material mymaterial;	// 透過Material
	private float fadeAlpha;	// 透過率
	public bool isFading = false;	    // フェード中のフラグ
	private bool isFadingFull = false;  // フェード現状のフラグ
	string sceneName = string.Empty;	// 遷移先シーン名
	private bool isOrder;               // 外部フェード要求
	public SoundManager sound_control;  // サウンド管理
	private SOUND_BGM next_bgm = SOUND_BGM.NONE;	// 次のbgm
	
	// 現在の状況を渡す（LoadMessageが処理途中に次のを呼ぶなー）
	public bool is_Fading{
		get{
			return isFading;
		}
	}
	
	/// <summary>
	/// Kept across scene loads so the coroutine survives the load it triggers; hidden until
	/// LoadLevel re-enables it.
	/// </summary>
	void Awake(){
		base.Awake();
		DontDestroyOnLoad(gameObject);
		mymaterial = GetComponent<MeshRenderer>().material;
		gameObject.SetActive(false);
	}
	
	void Start(){
		mymaterial.color = new Color( 0,0,0,fadeAlpha);
		quadResize();
	}
	
	/// <summary>
	/// Repaints only while a fade is running.
	/// </summary>
	void Update(){
		if(!isFadingFull)return;
		// 画面を透過率に合わせた色で塗りつぶし
		mymaterial.color = new Color( 0,0,0,fadeAlpha);
	}
	//=========================
	// @modification 2014.10.30
	// ◆クワッドのサイズを合わせる
	// @arg
	//=========================
	private void quadResize(){
		float h = GameObject.FindGameObjectWithTag("MainCamera").camera.orthographicSize * 2;
		transform.localScale = new Vector3(aspect_x * h / aspect_y,h, 1);
	}

	// シーン遷移を伴うフェード　SOUNDMANAGERから呼ぶようになったのだ
	// @arg scene 		遷移先のシーン名
	// @arg interval フェードにかかる時間
	public void LoadLevel(string scene, float interval, SOUND_BGM bgm_no = SOUND_BGM.NONE)
	{
		sceneName = scene;
		next_bgm = bgm_no;
		gameObject.SetActive(true);
		StartCoroutine(TransScene(delegate() {
			Application.LoadLevel(scene);
		}, interval));
	}
	
	// 独自コールバック用　SOUNDMANAGERから呼ぶようになったのだ
	public void LoadLevel(fadeCallBack callback, float interval, SOUND_BGM bgm_no = SOUND_BGM.NONE)
	{
		next_bgm = bgm_no;
		gameObject.SetActive(true);
		StartCoroutine(TransScene(callback, interval));
	}

	// scene再開
	private void sceneCallBack(){
		Application.LoadLevel(sceneName);
		sceneName = string.Empty;
	}

	// コルーチン
	// 外部フェード要求で処理が止まる
	private IEnumerator TransScene(fadeCallBack callback, float interval){

		//フェード割り込み
		if(isFadingFull){
			isOrder = true;
		}

		bool sound_fade = false;	// サウンド操作フラグ
		// BGM fades out only when a different track is requested; the saved volume is restored
		// before the new track plays.
		float volume = sound_control != null ? sound_control.volume.BGM : 0f;	// サウンドキープ用
		if(sound_control != null && next_bgm != SOUND_BGM.NONE && !sound_control.CheckSameBGM(next_bgm)){
			sound_fade = true;
		}
		
		//フェード
		isFadingFull = true;
		isFading     = true;
		for (float time = 0;time <= interval;time += Time.deltaTime) {
			// 経過 / 全体
			fadeAlpha = Mathf.Lerp(0f, 1f, time / interval);
			if(sound_fade)sound_control.volume.BGM = Mathf.Lerp(volume,0f,time / interval);
			yield return 0;
		}
		//暗転時コールバック
		callback();
		//サウンド
		if(sound_fade){
			sound_control.volume.BGM = volume;
			sound_control.PlayBGM(next_bgm,false);
			next_bgm = SOUND_BGM.NONE;
		}
		
		//イン
		for (float time = 0;time <= interval;time += Time.deltaTime) {
			//フェード中断命令があれば抜ける
			if(isOrder)break;
			// 経過 / 全体
			fadeAlpha = Mathf.Lerp(1f, 0f, time / interval);
			// isFading clears once the fade-in passes halfway, so callers may proceed before the
			// screen is fully clear.
			if(isFading && fadeAlpha < 0.5f){
				isFading = false;
			}
			yield return 0;
		}
		// フェード終了
		if(isOrder){
			//フェード中断命令
			isOrder=false;
			yield break;
		}
		gameObject.SetActive(false);
		isFading = false;
		isFadingFull = false;
	}
	
	public delegate void fadeCallBack();
}
