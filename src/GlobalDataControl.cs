/*
 * Keeps one game controller alive across scene loads, holding the loaded story data, the player's
 * save record and the game constants, and it runs scene changes through a fade manager.
 * changeNextScene moves story.status through a fixed cycle (title, opening, start, play, clear,
 * ending, total), choosing the next scene and BGM at each step, while viewOption and loadCallBack
 * either toggle the option panel or jump to a named scene after a fade. On a clear, saveClearData
 * reads the rank from RankManager, picks the next story or ending from per-rank tables, updates
 * records and achievements, and writes the save. The save is a 25-slot object array that
 * createLoadData reads back by the same indices. Start must load game data, set the save folder
 * and then read the save, in that order.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

public class GlobalDataControl : MonoBehaviour
{
    /* プレハブ */
    public bool debug_log = false;                  // debug log message

    /// <summary>
    /// Selects between gameInit.rankMess1 (true) and rankMess2 (false) in getRankMess, and between
    /// clearAddMess[0] and [1] in getEndingAddMessage.
    /// </summary>
    public bool rankMessCHType = false;             // エンディング用ランクメッセージ(漢字/かな) / debug(true/false)
    /// <summary>
    /// Selects between gameInit.rankText1 (true) and rankText2 (false) for the per-story result
    /// message in getRankMess.
    /// </summary>
    public bool rankTextCHType = true;              // 結果通知用ランクメッセージ(漢和辞典take/漢和辞典 引言集) / debug(true/false)
    public GameObject fadeCtrl_prefab;              // フェードコントロール用プレハブ
    private FadeManager fade_control;               // フェードコントロール用オブジェクト
    public GameObject OpCtrl_prefab;                // オプション用プレハブ
    private OptionControl option_control;           // オプション用オブジェクト
    /// <summary>
    /// Set through setSceneCallBack and invoked by loadCallBack only when a fade ends without a
    /// scene change; it is never checked for null here.
    /// </summary>
    private SceneCallBack sceneCallBack;            // 遷移先コールバック
    public GameObject AdBanner_prefab;              // 広告バナー用プレハブ
    private AdListener adListener;					// 広告バナー用オブジェクト
    private RankManager rank_control;               // ランクマネージャー
    private SoundManager sound_control;             // サウンドマネージャ
    private DataLoadManager load_control;           // ゲーム用データ読み込み

    /// <summary>
    /// Passed as the fade duration to every LoadLevel call in this class.
    /// </summary>
    public float fade_interval = 0.3f;              // フェードアウトインターバル

    /// <summary>
    /// status here is the state that changeNextScene switches on, and story_now and ending are
    /// copied from saveData after each load or clear.
    /// </summary>
    public STORY_DATA story = new STORY_DATA();     // ゲーム用データ
    public STORY_SAVE saveData = new STORY_SAVE();  // ゲーム用セーブデータ
    public GAME_INIT gameInit = new GAME_INIT();    // ゲーム初期データ

    /// <summary>
    /// Pending target for viewOption; loadCallBack reads both fields once and then clears them back
    /// to empty and NONE.
    /// </summary>
    private string loadSceneName = string.Empty;
    private STORY_STATUS loadSceneStatus = STORY_STATUS.NONE;

    /// <summary>
    /// Filled by saveInit from Application.persistentDataPath; getFilePath joins it with the save
    /// file name.
    /// </summary>
    private string foldername = string.Empty;       // データ格納フォルダ名

    /// <summary>
    /// Placement record for one displayed object: id, brightness, opacity, and a position, scale
    /// and rotation per axis.
    /// </summary>
    public class STORY_ITEM
    {
        public int id;          // 物品ID
        public float light;     // 発光量
        public float alpha;     // 不透明度 
        public float x;         // 位置x
        public float y;         // 位置y
        public float z;         // 位置z
        public float scl_x;     // サイズx
        public float scl_y;     // サイズy
        public float scl_z;     // サイズz
        public float rot_x;     // 回転角度x
        public float rot_y;     // 回転角度y
        public float rot_z;     // 回転角度z
        public STORY_ITEM()
        {
            id = 0;             // 物品ID
            light = 0.0f;       // 発光量
            alpha = 0.0f;       // 不透明度 
            x = 0.0f;           // 位置x
            y = 0.0f;           // 位置y
            z = 0.0f;           // 位置z
            scl_x = 0.0f;       // サイズx
            scl_y = 0.0f;       // サイズy
            scl_z = 0.0f;       // サイズz
            rot_x = 0.0f;       // 回転角度x
            rot_y = 0.0f;       // 回転角度y
            rot_z = 0.0f;       // 回転角度z
        }
    }
    /// <summary>
    /// Per-story rank thresholds (time, points, combo); setRankBase allocates one per story.
    /// </summary>
    public class STORY_BASE
    {
        public float time;      // クリアタイム
        public int point;       // 獲得ポイント
        public int combo;       // 獲得コンボ数
        public STORY_BASE()
        {
            time = 0;           // クリアタイム
            point = 0;          // 獲得ポイント
            combo = 0;          // 獲得コンボ数
        }
    }
    /// <summary>
    /// One message step: who is shown and how (face, flip, stand picture), who speaks, the text
    /// lines and up to three placed objects.
    /// </summary>
    public class STORY_MESS
    {
        public CHARACTER ch_id;         // キャラクタID
        public bool first_flag;         // キャラクタ初回フラグ
        public bool stand_flag;         // キャラクタ立絵フラグ
        public FACE face_id;            // キャラクタ表情
        public FACE face_sub_id;        // 群集キャラクタ表情
        public bool direction;          // キャラクタ反転フラグ
        public CHARACTER ms_id;         // 話者キャラクタID
        public string[] text;           // メッセージ
        public STORY_ITEM[] form;       // フォーム
        public STORY_MESS()
        {
            ch_id = CHARACTER.NONE;     // キャラクタID
            first_flag = false;         // キャラクタ初回フラグ
            stand_flag = false;         // キャラクタ立絵フラグ
            face_id = FACE.NONE;        // キャラクタ表情
            face_sub_id = FACE.NONE;    // 群集キャラクタ表情
            direction = false;          // キャラクタ反転フラグ
            ms_id = CHARACTER.NONE;     // 話者キャラクタID
            text = null;                // メッセージ
            // The array has three slots, but each slot starts null until a STORY_ITEM is assigned.
            form = new STORY_ITEM[3];   // フォーム
        }
    }
    /// <summary>
    /// Story content for the current story plus the navigation tables used when it is cleared.
    /// </summary>
    public class STORY_DATA
    {
        public int story_now;           // ストーリー番号
        public int ending;              // エンディング番号
        public int round_all;           // 解析ラウンド数
        public int round_now;           // 解析ラウンド番号
        public STORY_STATUS status;     // 場面区分
        public BACKGROUND bg_id;        // 背景
        public string place;            // 場面
        public STORY_MESS[] mess;       // メッセージ
        public string purpose;          // 目標
        public STORY_ITEM[] back;       // 初期配置(背景)
        public STORY_ITEM[] item;       // 初期配置(アイテム)
        public int[][] search_list;     // 配置ピース
        public float level;             // ピースモードの進行度(%)
        public STORY_ITEM back_img;     // 表示背景情報
        /// <summary>
        /// nextno, endno and get_list are indexed by achieved rank minus one: saveClearData and
        /// getRankItem read entry rank-1, so rank 1 uses index 0.
        /// </summary>
        public int[] nextno;            // 次の番号
        public int[] endno;             // エンディング番号
        public int[] bonus;             // ボーナスポイント
        public int[][] get_list;        // 取得物品配線
        public STORY_BASE[] rankBase;   // ランク判定基準
        /// <summary>
        /// Two-entry list read by getEndingAddMessage at index 0 or 1 depending on rankMessCHType.
        /// </summary>
        public string[] clearAddMess;   // クリア時補足メッセージ
        public STORY_DATA()
        {
            story_now = 0;            // ストーリー番号
            ending = 0;               // エンディング番号
            round_all = 0;            // 解析ラウンド数
            round_now = 0;            // 解析ラウンド番号
            status = STORY_STATUS.NONE;// 場面区分
            bg_id = BACKGROUND.NONE;  // 背景
            place = string.Empty;     // 場面
            mess = null;              // メッセージ
            purpose = string.Empty;   // 目標
            item = null;              // アイテム
            search_list = null;       // 配置ピース
            level = 0.0f;             // ピースモードの進行度(%)
            back_img = null;          // 表示背景情報
            nextno = null;            // 次の番号
            endno = null;             // エンディング番号
            bonus = null;             // ボーナスポイント
            get_list = null;          // 取得物品配線
            rankBase = null;          // ランク判定基準
            // Starts as two empty strings so getEndingAddMessage can index 0 and 1 before any
            // story data is loaded.
            clearAddMess = new string[] { string.Empty, string.Empty }; // メッセージ
        }
    }

    /// <summary>
    /// Receives whether the option panel was active before loadCallBack toggles it.
    /// </summary>
    public delegate void SceneCallBack(bool value);

    /// <summary>
    /// Per-story result stored in saveData.scene; createSaveData splits these fields into parallel
    /// arrays for the save file.
    /// </summary>
    public class SCENE
    {
        public bool clear;          // クリア
        public int rank;            // 獲得ランク
        public int point;           // 獲得ポイント
        public int combo;           // 獲得コンボ
        public int combomax;        // 獲得コンボ数
        public float time;          // クリアタイム
        public long date;           // クリア日時
        public SCENE()
        {
            clear = false;          // クリア
            rank = 0;               // 獲得ランク
            point = 0;              // 獲得ポイント
            combo = 0;              // 獲得コンボ
            combomax = 0;           // 獲得コンボ数
            time = 0.0f;            // クリアタイム
            date = 0;               // クリア日時
        }
    }
    /// <summary>
    /// Whole persistent record; createSaveData and createLoadData map every field to a fixed slot
    /// of the 25-entry save array.
    /// </summary>
    public class STORY_SAVE
    {
        public SCENE[] scene;       // 各シーンの状態
        public int nextno;          // 次のシーンNO
        public int endno;           // 現在のシーンのエンディングNO 100で全クリア
        public bool storyfinal;     // 全ステージクリア
        public int bonuspoint;      // ボーナスポイント
        public int clearcount;      // クリアカウント
        public bool[] viewscene;    // 現在ビュー可能かどうか viewscene[0]はオープニング
        public float achievement;   // 達成率 0～100までのパーセント値
        public int highpoint;       // 最高得点
        public int highcombo;       // 最高コンボ数
        public int highcombomax;    // 最高コンボ継続数
        public float hightime;      // 最高クリアタイム
        public long laststart;      // 最終開始日時
        public long lastclear;      // 最終クリア日時
        public long pointdate;      // 最高得点を達成した日時
        public long combodate;      // 最高コンボ数を達成した日時
        public long combomaxdate;   // 最高コンボ継続数を達成した日時
        public long timedate;       // 最高クリアタイムを達成した日時
        /// <summary>
        /// False until setRankBase first builds the scene and viewscene arrays; resetting it to
        /// false makes the next setRankBase rebuild them.
        /// </summary>
        public bool init;           // ランクの初期値設定
        public STORY_SAVE()
        {
            scene = null;           // 各シーンの状態
            nextno = 0;             // 次のシーンNO
            endno = 0;              // 現在のシーンのエンディングNO
            storyfinal = false;     // 全ステージクリア
            bonuspoint = 0;         // ボーナスポイント
            clearcount = 0;         // クリアカウント
            viewscene = null;       // 現在ビュー可能かどうか
            achievement = 0.0f;     // 達成率 0～100までのパーセント値
            highpoint = 0;          // 最高得点
            highcombo = 0;          // 最高コンボ数
            highcombomax = 0;       // 最高コンボ継続数
            hightime = 0.0f;        // 最高クリアタイム
            laststart = 0;          // 最終開始日時
            lastclear = 0;          // 最終クリア日時
            pointdate = 0;          // 最高得点を達成した日時
            combodate = 0;          // 最高コンボ数を達成した日時
            combomaxdate = 0;       // 最高コンボ継続数を達成した日時
            timedate = 0;           // 最高クリアタイムを達成した日時
            init = false;           // ランクの初期値設定
        }
    }

    /// <summary>
    /// Game-wide constants and lists; faceAll and layerAll are the row widths ImageControl uses to
    /// index its flat sprite arrays.
    /// </summary>
    public class GAME_INIT
    {
        public int bgmAll;              // BGM数
        public int seAll;               // 効果音数
        public int pieceAll;            // ピース数
        public int charaAll;            // キャラクターの数
        public int faceAll;             // 表情の数
        public int backAll;             // 背景の数
        public int layerAll;            // 背景レイヤー数
        public int rankAll;             // ランクの数
        public int endAll;              // エンディング数
        public int story_all;           // ストーリー数
        public int opening;             // オープニングストーリー数
        public string[] names;          // キャラクター名
        public string[] firstNames;     // キャラクター初期呼び名
        public string[] rankList;       // ランクリスト
        public int[] rankRange;         // ランク毎の評価
        public string[] rankMess1;      // エンディング用ランクメッセージ(漢字)
        public string[] rankMess2;      // エンディング用ランクメッセージ(かな)
        public string[] rankText1;      // 結果通知用ランクメッセージ(漢和辞典)
        public string[] rankText2;      // 結果通知用ランクメッセージ(引言集)
        public string[] pieceName;      // ピース名称リスト
        public string[] sceneAchieveId; // シーン条件達成時の実績ID
        public string[] endAchieveId;   // エンディング条件達成時の実績ID
        public string allClearAchieveId;// 全クリア達成時の実績ID
        public GAME_INIT()
        {
            bgmAll = 6;             // BGM数
            seAll = 6;              // 効果音数
            pieceAll = 200;         // ピース数
            charaAll = 3;           // キャラクターの数
            faceAll = 6;            // 表情の数
            backAll = 10;           // 背景の数
            layerAll = 5;           // 背景レイヤー数
            rankAll = 5;            // ランクの数
            endAll = 100;           // エンディング数
            // story_all sizes the scene, viewscene and rankBase arrays, so it must be set before
            // setRankBase or initInSaveData(true) runs.
            story_all = 0;          // ストーリー数 dataload
            opening = 0;            // オープニングストーリー数 dataload
            names = null;           // キャラクター名
            firstNames = null;      // キャラクター初期呼び名
            rankList = null;        // ランクリスト
            rankRange = null;       // ランク毎の評価
            rankMess1 = null;       // エンディング用ランクメッセージ(漢字)
            rankMess2 = null;       // エンディング用ランクメッセージ(かな)
            rankText1 = null;       // 結果通知用ランクメッセージ(漢和辞典)
            rankText2 = null;       // 結果通知用ランクメッセージ(引言集)
            pieceName = null;       // ピース名称リスト
            sceneAchieveId = null;  // シーン条件達成時の実績ID
            endAchieveId = null;    // エンディング条件達成時の実績ID
            allClearAchieveId = string.Empty;   // 全クリア達成時の実績ID
        }
    }

    // セーブデータとして読み込みを許可する型
    private sealed class SaveDataBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Only these primitive and array types are accepted when the save file is read, which
        /// matches the shapes createSaveData writes.
        /// </summary>
        private static readonly Type[] allowedTypes = new Type[] {
            typeof(object[]), typeof(bool[]), typeof(int[]), typeof(float[]), typeof(long[]),
            typeof(bool), typeof(int), typeof(float), typeof(long)
        };

        /// <summary>
        /// Matches the requested type by full name against the allowed list, ignoring the assembly
        /// name.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type type in allowedTypes)
            {
                if (type.FullName == typeName) return type;
            }
            // Any other type name throws, and loadFromBinaryFile's catch turns that into a null
            // result, so loadClearData treats the file as absent.
            throw new System.Runtime.Serialization.SerializationException(typeName);
        }
    }

    /// <summary>
    /// Wires the sibling managers and builds the fade and option controllers once, before any scene
    /// logic runs.
    /// </summary>
    private void Awake()
    {
        // Keeps this controller and its state across Application.LoadLevel calls.
        DontDestroyOnLoad(this);

        // RankManager, SoundManager and DataLoadManager are expected on the same GameObject; a
        // missing SoundManager would make the next line throw.
        rank_control = transform.GetComponent<RankManager>();
        sound_control = transform.GetComponent<SoundManager>();
        sound_control.volume.BGM = 0.4f;

        load_control = transform.GetComponent<DataLoadManager>();

        // The fade manager is given the sound manager so it can handle the BGM number passed with
        // each LoadLevel.
        fade_control = (Instantiate(fadeCtrl_prefab) as GameObject).GetComponent<FadeManager>();
        fade_control.sound_control = sound_control;

        GameObject OptCtrl = Instantiate(OpCtrl_prefab) as GameObject;
        OptCtrl.name = "OptionController";
        option_control = OptCtrl.GetComponent<OptionControl>();

        story.status = STORY_STATUS.NONE;
    }

    /// <summary>
    /// Order matters: game data first, then the save folder, because loadClearData builds its path
    /// from foldername.
    /// </summary>
    void Start()
    {
        load_control.loadGameData();
        saveInit();
        loadClearData();
    }

    /// <summary>
    /// Scene inputs should be accepted only while no fade is running; viewOption and
    /// changeNextScene use the same check and return false during a fade.
    /// </summary>
    public bool IsTriggerPermission { get { return !fade_control.is_Fading; } }

    /// <summary>
    /// Returns to the title; with init true it also resets achievements and deletes the save before
    /// the fade starts.
    /// </summary>
    public void viewTitle(bool init = false)
    {
        // The banner is hidden whenever the call comes from any scene other than the title.
        if (Application.loadedLevelName != "Title")
        {
            viewAdBanner(false);
        }
        if (init)
        {
            SingletonMonoBehaviour<GameCenterControl>.Instance.ResetAchieve();
            initSaveData(true);
        }
        // If a fade is already running this request is dropped, since viewOption returns false.
        viewOption("Title", STORY_STATUS.TITLE, SOUND_BGM.OPENING);
    }

    /// <summary>
    /// Fades out, then loadCallBack either toggles the option panel (empty scene or same scene) or
    /// loads the named scene and sets status. Returns false without doing anything while a fade is
    /// running.
    /// </summary>
    public bool viewOption(string scene = "", STORY_STATUS status = STORY_STATUS.NONE, SOUND_BGM bgm_no = SOUND_BGM.NONE)
    {
        if (fade_control.is_Fading) return false;

        loadSceneName = scene;
        loadSceneStatus = status;
        // loadCallBack is handed to the fade manager and runs when the fade reaches its midpoint
        // or end, as FadeManager decides.
        fade_control.LoadLevel(loadCallBack, fade_interval, bgm_no);

        return true;
    }

    /// <summary>
    /// Runs after a fade started by viewOption and consumes the pending scene name and status.
    /// </summary>
    public void loadCallBack()
    {
        bool optionActive = option_control.getOptionActive();
        // No target or the same scene means an option-panel toggle, so the scene's callback is
        // told the panel's previous state instead of reloading.
        if (loadSceneName == string.Empty || Application.loadedLevelName == loadSceneName)
        {
            sceneCallBack(optionActive);
        }
        else
        {
            // Status is applied only when one was requested, so a NONE request keeps the current
            // story.status.
            Application.LoadLevel(loadSceneName);
            if (loadSceneStatus != STORY_STATUS.NONE) story.status = loadSceneStatus;
        }

        loadSceneName = string.Empty;
        loadSceneStatus = STORY_STATUS.NONE;

        // DEFAULT is the fallback so the option panel always has a background before any story data
        // is set.
        BACKGROUND bg = story.bg_id == BACKGROUND.NONE ? BACKGROUND.DEFAULT : story.bg_id;
        // The panel is flipped on every callback, including scene loads, using the state read
        // before any work was done.
        option_control.setOptionActive(!optionActive, bg);
    }

    /// <summary>
    /// Scenes register here the handler that loadCallBack calls when the option panel is toggled in
    /// place.
    /// </summary>
    public void setSceneCallBack(SceneCallBack func)
    {
        sceneCallBack = func;
    }

    /// <summary>
    /// Advances story.status one step and starts the fade to the matching scene and BGM. Returns
    /// false only when a fade is running; every other path returns true, even when the step loads
    /// no scene.
    /// </summary>
    public bool changeNextScene()
    {
        if (fade_control.is_Fading) return false;
        switch (story.status)
        {
            case STORY_STATUS.NONE:     // ゲーム開始
                story.status = STORY_STATUS.TITLE;
                fade_control.LoadLevel("Title", fade_interval, SOUND_BGM.OPENING);
                break;
            case STORY_STATUS.TITLE:    // タイトル → ゲーム開始
                // From the title: a finished story goes to the ending, no progress (nextno 0)
                // plays the opening, anything else resumes at the saved story, all in Game0.
                if (saveData.storyfinal)
                {
                    story.status = STORY_STATUS.ENDING;
                    fade_control.LoadLevel("Game0", fade_interval, SOUND_BGM.STORY1);
                }
                else if (saveData.nextno == 0)
                {
                    story.status = STORY_STATUS.OPENING;
                    fade_control.LoadLevel("Game0", fade_interval, SOUND_BGM.STORY1);
                }
                else
                {
                    story.status = STORY_STATUS.START;
                    fade_control.LoadLevel("Game0", fade_interval, SOUND_BGM.STORY1);
                }
                break;
            // After the opening the story always starts at number 1.
            case STORY_STATUS.OPENING:  // オープニング → ゲーム開始
                story.story_now = 1;
                story.status = STORY_STATUS.START;
                fade_control.LoadLevel("Game0", fade_interval, SOUND_BGM.STORY1);
                break;
            case STORY_STATUS.START:   // ゲーム開始 → ゲーム中
                story.status = STORY_STATUS.PLAY;
                fade_control.LoadLevel("Game1", fade_interval, SOUND_BGM.GAME);
                break;
            // Play to clear stays in the same scene: it only stops the BGM, plays the total sound
            // and changes status.
            case STORY_STATUS.PLAY:     // ゲーム中 → クリア
                sound_control.StopBGM();
                sound_control.PlaySE(SOUND_SE.TOTAL);
                story.status = STORY_STATUS.CLEAR;
                break;
            // saveClearData returns true when the rank tables lead to an ending, so the story
            // either ends or continues with the next story number it stored.
            case STORY_STATUS.CLEAR:    // ストーリー終了判定
                if (saveClearData())
                {
                    story.status = STORY_STATUS.ENDING;
                    fade_control.LoadLevel("Game0", fade_interval, SOUND_BGM.STORY1);
                }
                else
                {
                    story.status = STORY_STATUS.START;
                    fade_control.LoadLevel("Game0", fade_interval, SOUND_BGM.STORY1);
                }
                break;
            case STORY_STATUS.ENDING:  // ゲーム終了
                story.status = STORY_STATUS.TOTAL;
                fade_control.LoadLevel("Game2", fade_interval, SOUND_BGM.ENDING);
                break;
            // After the total screen, progress is reset but records, clear count and viewed scenes
            // are kept (initSaveData(false)), then back to the title.
            case STORY_STATUS.TOTAL:  // ゲーム終了
                initSaveData(false);
                story.status = STORY_STATUS.TITLE;
                fade_control.LoadLevel("Title", fade_interval, SOUND_BGM.OPENING);
                break;
        }
        return true;
    }

    /// <summary>
    /// Shows or hides the ad banner, creating it from the prefab on first use or after it was
    /// destroyed.
    /// </summary>
    public void viewAdBanner(bool enabled)
    {
        // Nothing happens when the banner is already in the requested state.
        if (enabled == getAdBannerActive()) return;
        // Unity's overloaded null check also treats a destroyed listener or GameObject as null,
        // which triggers a fresh instance.
        if (adListener == null || adListener.gameObject == null)
        {
            adListener = (Instantiate(AdBanner_prefab) as GameObject).GetComponent<AdListener>();
            adListener.gameObject.name = "AdListenerController";
        }
        adListener.gameObject.SetActive(enabled);
        if (enabled) adListener.BannerUpdate();
        else adListener.BannerDelete(true);
    }

    /// <summary>
    /// False when no banner exists yet or it was destroyed; otherwise its own active flag.
    /// </summary>
    public bool getAdBannerActive()
    {
        bool ret = false;
        if (adListener != null && adListener.gameObject != null)
        {
            ret = adListener.gameObject.activeSelf;
        }
        return ret;
    }

    /// <summary>
    /// isStart, isOpening, isClear and isEnding each compare story.status with one state.
    /// </summary>
    public bool isStart()
    {
        return story.status == STORY_STATUS.START ? true : false;
    }

    public bool isOpening()
    {
        return story.status == STORY_STATUS.OPENING ? true : false;
    }

    public bool isClear()
    {
        return story.status == STORY_STATUS.CLEAR ? true : false;
    }

    public bool isEnding()
    {
        return story.status == STORY_STATUS.ENDING ? true : false;
    }

    /// <summary>
    /// True when the current opening or story has been seen before, which lets a scene offer a
    /// preview or skip.
    /// </summary>
    public bool checkPreView()
    {
        bool ret = false;
        if (saveData.viewscene != null && saveData.viewscene.Length > 0)
        {
            // The opening checks viewscene[0]; a story checks index story_now-1, so story 3 looks
            // at viewscene[2].
            if (isOpening() && saveData.viewscene[0]) ret = true;
            else if (isStart() && saveData.viewscene[story.story_now - 1]) ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Reports whether another analysis round remains and, if move is true, advances to it.
    /// Example: round_all 3 and round_now 2 returns true and sets round_now to 3; the next call
    /// returns false.
    /// </summary>
    public bool checkNextRound(bool move = true)
    {
        if (story.round_all > story.round_now)
        {
            if (move) story.round_now++;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reports achievements at 100 percent for the current story, for the ending when endno is
    /// above zero, and for full clear when every viewed flag is set.
    /// </summary>
    public void setAchievement(int endno = 0)
    {
        // Uses story_now before saveClearData moves it on, so the achievement belongs to the story
        // just cleared.
        SingletonMonoBehaviour<GameCenterControl>.Instance.SendAchieve(gameInit.sceneAchieveId[story.story_now - 1], 100, 100);
        // Ending numbers are 1-based: endno 2 sends endAchieveId[1].
        if (endno > 0) SingletonMonoBehaviour<GameCenterControl>.Instance.SendAchieve(gameInit.endAchieveId[endno - 1], 100, 100);
        int count = 0;
        // Only the first story_all entries of viewscene are counted; all of them must be true for
        // the full-clear achievement.
        for (int i = 0; i < gameInit.story_all; i++)
        {
            if (saveData.viewscene[i]) count++;
        }
        if (count == gameInit.story_all) SingletonMonoBehaviour<GameCenterControl>.Instance.SendAchieve(gameInit.allClearAchieveId, 100, 100);
    }

    /// <summary>
    /// Collects every configured achievement ID in order (scenes, endings, then full clear),
    /// skipping null or empty entries and keeping duplicates.
    /// </summary>
    public string[] getAchievementIds()
    {
        List<string> list = new List<string>();
        // シーンクリア
        if (gameInit.sceneAchieveId != null && gameInit.sceneAchieveId.Length > 0)
        {
            for (int i = 0; i < gameInit.sceneAchieveId.Length; i++)
            {
                if (gameInit.sceneAchieveId[i] == null || gameInit.sceneAchieveId[i] == string.Empty) continue;
                list.Add(gameInit.sceneAchieveId[i]);
            }
        }
        // エンディング達成
        if (gameInit.endAchieveId != null && gameInit.endAchieveId.Length > 0)
        {
            for (int i = 0; i < gameInit.endAchieveId.Length; i++)
            {
                if (gameInit.endAchieveId[i] == null || gameInit.endAchieveId[i] == string.Empty) continue;
                list.Add(gameInit.endAchieveId[i]);
            }
        }
        // 全クリア時
        if (gameInit.allClearAchieveId != null && gameInit.allClearAchieveId != string.Empty) list.Add(gameInit.allClearAchieveId);
        return list.ToArray();
    }

    /// <summary>
    /// Applies the result of the story just cleared. Returns true only when the rank tables point
    /// to an ending with no next story.
    /// </summary>
    public bool saveClearData()
    {
        bool ret = false;

        // The rank is 1-based, so it selects index rank-1 in both tables; with rank 2 the next
        // story is story.nextno[1] and the ending story.endno[1].
        saveData.nextno = story.nextno[rank_control.getRankToInt(story.story_now) - 1];
        saveData.endno = story.endno[rank_control.getRankToInt(story.story_now) - 1];

        int setting_endno = 0;
        // A next number below 1 with an ending number of 1 or more means the whole story is
        // finished.
        if (saveData.nextno < 1 && saveData.endno >= 1)
        {
            // ストーリー完了
            setting_endno = saveData.endno;

            // セーブデータの保存
            saveData.storyfinal = true;
            saveData.clearcount++;
            int count = 0;
            // Marks every cleared scene as viewable, then counts viewable scenes; scene and
            // viewscene are expected to have the same length.
            for (int i = 0; i < saveData.scene.Length; i++)
            {
                if (saveData.scene[i].clear == true) saveData.viewscene[i] = true;
                if (saveData.viewscene[i] == true) count++;
            }
            // Integer arithmetic before storing as float: 2 viewable out of 3 gives 200/3 = 66,
            // not 66.7.
            saveData.achievement = count * 100 / saveData.scene.Length;
            saveData.lastclear = UnixTime.Now;

            int point = rank_control.getTotalPoint();
            // Points, combo and combo run keep the larger value, and each new record takes
            // lastclear as its date.
            if (saveData.highpoint < point)
            {
                saveData.highpoint = point;
                saveData.pointdate = saveData.lastclear;
            }

            int combo = rank_control.getTotalCombo();
            if (saveData.highcombo < combo)
            {
                saveData.highcombo = combo;
                saveData.combodate = saveData.lastclear;
            }

            int combomax = rank_control.getTotalComboMax();
            if (saveData.highcombomax < combomax)
            {
                saveData.highcombomax = combomax;
                saveData.combomaxdate = saveData.lastclear;
            }

            float time = rank_control.getTotalTime();
            // For time the smaller value wins, and 0 means no record yet, so the first finished
            // run always sets it.
            if (saveData.hightime == 0.0f || saveData.hightime > time)
            {
                saveData.hightime = time;
                saveData.timedate = saveData.lastclear;
            }
            ret = true;
        }
        else
        {
            // こちっトークを含むストーリー中
            saveData.storyfinal = false;
        }

        // Ending achievements are sent only on the final clear, since setting_endno stays 0
        // otherwise.
        setAchievement(setting_endno);

        // The save file is written before story_now is moved, and it holds the new nextno and
        // endno.
        saveToBinaryFile(createSaveData(), SAVE_DATA.CLEAR);

        // The story resumes at the saved next number; 0 or less after a final clear.
        story.story_now = saveData.nextno;
        story.ending = saveData.endno;

        viewSaveData();

        return ret;
    }

    /// <summary>
    /// Reads the save file into saveData, or resets the progress fields when there is none, then
    /// syncs story_now and ending with it.
    /// </summary>
    public void loadClearData()
    {
        object obj = loadFromBinaryFile(SAVE_DATA.CLEAR);
        // Null covers a missing file, a read failure and a type rejected by SaveDataBinder alike.
        if (obj == null)
        {
            // データがない場合は、初期化のみ
            saveData.storyfinal = false;
            saveData.init = false;
            saveData.nextno = 0;
            saveData.endno = 0;
        }
        else
        {
            createLoadData(obj);
        }

        story.story_now = saveData.nextno;
        story.ending = saveData.endno;

        viewSaveData();
    }

    void saveInit()
    {
        foldername = Application.persistentDataPath;
    }

    /// <summary>
    /// Maps each save slot to its file name; an unlisted value returns an empty name.
    /// </summary>
    string getSaveFileName(SAVE_DATA fileno)
    {
        string fileName = string.Empty;
        switch (fileno)
        {
            case SAVE_DATA.CLEAR: fileName = "cleardata.bin"; break;
            case SAVE_DATA.LOG: fileName = "logdata.bin"; break;
        }
        return fileName;
    }

    /// <summary>
    /// Packs saveData into the 25-slot layout that createLoadData expects: slots 0–6 hold parallel
    /// per-scene arrays, and slots 7–24 hold the scalar fields in declaration order.
    /// </summary>
    public object createSaveData()
    {
        object[] obj = new object[25];

        // 各シーンの状況
        if (saveData.scene != null && saveData.scene.Length > 0)
        {
            // Each SCENE field becomes its own primitive array so that only types allowed by
            // SaveDataBinder are written.
            bool[] clear = new bool[saveData.scene.Length];     // クリアフラグ
            int[] rank = new int[saveData.scene.Length];        // ランク
            int[] point = new int[saveData.scene.Length];       // 得点
            int[] combo = new int[saveData.scene.Length];       // コンボ数
            int[] combomax = new int[saveData.scene.Length];    // コンボ継続数
            float[] time = new float[saveData.scene.Length];    // クリアタイム
            long[] date = new long[saveData.scene.Length];      // クリア日時
            for (int i = 0; i < saveData.scene.Length; i++)
            {
                clear[i] = saveData.scene[i].clear;
                rank[i] = saveData.scene[i].rank;
                point[i] = saveData.scene[i].point;
                combo[i] = saveData.scene[i].combo;
                combomax[i] = saveData.scene[i].combomax;
                time[i] = saveData.scene[i].time;
                date[i] = saveData.scene[i].date;
            }
            obj[0] = clear;
            obj[1] = rank;
            obj[2] = point;
            obj[3] = combo;
            obj[4] = combomax;
            obj[5] = time;
            obj[6] = date;
        }
        else
        {
            // With no scenes, all seven per-scene slots are stored as null, and createLoadData
            // then sets scene back to null.
            obj[0] = null;
            obj[1] = null;
            obj[2] = null;
            obj[3] = null;
            obj[4] = null;
            obj[5] = null;
            obj[6] = null;
        }

        // ゲーム進行状況
        obj[7] = saveData.nextno;
        // Slot positions form the file format: moving or inserting a slot changes how existing
        // save files are read.
        obj[8] = saveData.endno;
        obj[9] = saveData.storyfinal;
        obj[10] = saveData.bonuspoint;
        obj[11] = saveData.clearcount;
        obj[12] = saveData.viewscene;
        obj[13] = saveData.achievement;
        obj[14] = saveData.highpoint;
        obj[15] = saveData.highcombo;
        obj[16] = saveData.highcombomax;
        obj[17] = saveData.hightime;
        obj[18] = saveData.laststart;
        obj[19] = saveData.lastclear;
        obj[20] = saveData.pointdate;
        obj[21] = saveData.combodate;
        obj[22] = saveData.combomaxdate;
        obj[23] = saveData.timedate;
        obj[24] = saveData.init;

        return obj;
    }

    /// <summary>
    /// Unpacks the 25-slot array from createSaveData back into saveData, using the same indices and
    /// exact element types.
    /// </summary>
    public void createLoadData(object obj)
    {
        // The casts assume the file was written by createSaveData; a different shape or boxed type
        // makes a cast throw here, and loadFromBinaryFile's catch does not cover it.
        object[] setobj = (object[])obj;

        bool[] clear = (bool[])setobj[0];      // クリアフラグ
        int[] rank = (int[])setobj[1];        // ランク
        int[] point = (int[])setobj[2];       // 得点
        int[] combo = (int[])setobj[3];       // コンボ数
        int[] combomax = (int[])setobj[4];    // コンボ継続数
        float[] time = (float[])setobj[5];    // クリアタイム
        long[] date = (long[])setobj[6];      // クリア日時

        // 各シーンの状況
        if (clear != null && clear.Length > 0)
        {
            // clear decides the scene count, and the other six arrays are read at the same
            // indices, so they must be at least as long.
            saveData.scene = new SCENE[clear.Length];
            for (int i = 0; i < clear.Length; i++)
            {
                saveData.scene[i] = new SCENE();
                saveData.scene[i].clear = clear[i];
                saveData.scene[i].rank = rank[i];
                saveData.scene[i].point = point[i];
                saveData.scene[i].combo = combo[i];
                saveData.scene[i].combomax = combomax[i];
                saveData.scene[i].time = time[i];
                saveData.scene[i].date = date[i];
            }
        }
        else saveData.scene = null;

        // ゲーム進行状況
        saveData.nextno = (int)setobj[7];
        saveData.endno = (int)setobj[8];
        saveData.storyfinal = (bool)setobj[9];
        saveData.bonuspoint = (int)setobj[10];
        saveData.clearcount = (int)setobj[11];
        saveData.viewscene = (bool[])setobj[12];
        saveData.achievement = (float)setobj[13];
        saveData.highpoint = (int)setobj[14];
        saveData.highcombo = (int)setobj[15];
        saveData.highcombomax = (int)setobj[16];
        saveData.hightime = (float)setobj[17];
        saveData.laststart = (long)setobj[18];
        saveData.lastclear = (long)setobj[19];
        saveData.pointdate = (long)setobj[20];
        saveData.combodate = (long)setobj[21];
        saveData.combomaxdate = (long)setobj[22];
        saveData.timedate = (long)setobj[23];
        saveData.init = (bool)setobj[24];
    }

    /// <summary>
    /// Deserializes one save slot through SaveDataBinder; any exception, from opening or from
    /// reading, yields null.
    /// </summary>
    public object loadFromBinaryFile(SAVE_DATA fileno)
    {
        object obj = null;
        try
        {
            using (FileStream fs = new FileStream(getFilePath(fileno), FileMode.Open, FileAccess.Read))
            {
                BinaryFormatter bf = new BinaryFormatter();
                // The binder limits which types the file may contain to the primitives and arrays
                // listed in SaveDataBinder.
                bf.Binder = new SaveDataBinder();
                obj = bf.Deserialize(fs);
                fs.Close();
            }
        }
        catch
        {
            return null;
        }

        return obj;
    }

    /// <summary>
    /// Writes obj to the slot's file, replacing any existing file, and returns false on any
    /// exception.
    /// </summary>
    public bool saveToBinaryFile(object obj, SAVE_DATA fileno)
    {
        try
        {
            using (var fs = new FileStream(getFilePath(fileno), FileMode.Create, FileAccess.Write))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(fs, obj);
                fs.Close();
            }
        }
        catch
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// File.Delete does nothing when the file is absent, so a full reset also works before the
    /// first save.
    /// </summary>
    public void DeleteBinaryFile(SAVE_DATA fileno)
    {
        File.Delete(getFilePath(fileno));
    }

    /// <summary>
    /// Joins foldername and the slot's file name with a forward slash.
    /// </summary>
    public string getFilePath(SAVE_DATA fileno)
    {
        string filename = getSaveFileName(fileno);
        return string.Format("{0}/{1}", foldername, filename);
    }

    /// <summary>
    /// all = true wipes the file and every field, so the reload finds no file. all = false keeps
    /// records and viewed scenes, writes a fresh story state, and reloads it so story_now and
    /// ending follow.
    /// </summary>
    public void initSaveData(bool all = false)
    {
        if (all) {
            // 全リセット
            DeleteBinaryFile(SAVE_DATA.CLEAR);
            initInSaveData();
            loadClearData();
        }
        else
        {
            // 初期化
            initInSaveData(true);
            // Writing before loadClearData makes the reload read back the reset state instead of
            // the previous file.
            saveToBinaryFile(createSaveData(), SAVE_DATA.CLEAR);
            loadClearData();
        }
    }

    /// <summary>
    /// Always clears scene progress, next number, story-final flag and bonus points.
    /// </summary>
    public void initInSaveData(bool final = false)
    {
        saveData.scene = null;
        saveData.nextno = 0;
        saveData.storyfinal = false;
        saveData.bonuspoint = 0;
        // The partial reset rebuilds story_all blank scenes and returns, keeping clear count,
        // viewed scenes, achievement rate, records and the init flag.
        if (final)
        {
            saveData.scene = new SCENE[gameInit.story_all];
            for (int i = 0; i < gameInit.story_all; i++)
            {
                saveData.scene[i] = new SCENE();
            }
            return;
        }
        // The full reset also sets init to false, so the next setRankBase recreates the scene and
        // viewscene arrays.
        saveData.clearcount = 0;
        saveData.viewscene = null;
        saveData.achievement = 0;
        saveData.highpoint = 0;
        saveData.highcombo = 0;
        saveData.highcombomax = 0;
        saveData.hightime = 0.0f;
        saveData.laststart = 0;
        saveData.lastclear = 0;
        saveData.pointdate = 0;
        saveData.combodate = 0;
        saveData.combomaxdate = 0;
        saveData.timedate = 0;
        saveData.init = false;
    }

    /// <summary>
    /// Builds one multi-line dump of saveData and sends it to the Unity console in a single
    /// Debug.Log.
    /// </summary>
    public void viewSaveData()
    {
        if (!debug_log) return;

        string outMess = string.Empty;

        outMess += "***** [S] save data *****\n";

        outMess += "scene\n";
        if (saveData.scene != null)
        {
            for (int i = 0; i < saveData.scene.Length; i++)
            {
                // Scene indices are zero-padded to two digits, as in "03".
                outMess += "    " + string.Format("{0:00}", i) + " : clear    " + saveData.scene[i].clear.ToString() + "\n";
                outMess += "       : rank     " + saveData.scene[i].rank.ToString() + "\n";
                outMess += "       : point    " + saveData.scene[i].point.ToString() + "\n";
                outMess += "       : combo    " + saveData.scene[i].combo.ToString() + "\n";
                outMess += "       : combomax " + saveData.scene[i].combomax.ToString() + "\n";
                outMess += "       : time     " + saveData.scene[i].time.ToString() + "\n";
                // Dates are shown converted by UnixTime.ToDateTime, followed by the raw stored
                // number in parentheses.
                outMess += "       : date     " + UnixTime.ToDateTime(saveData.scene[i].date).ToString() + "(" + saveData.scene[i].date.ToString() + ")\n";
            }
        }
        outMess += "nextno          " + saveData.nextno.ToString() + "\n";
        outMess += "storyfinal      " + saveData.storyfinal.ToString() + "\n";
        outMess += "bonuspoint      " + saveData.bonuspoint.ToString() + "\n";
        outMess += "clearcount      " + saveData.clearcount.ToString() + "\n";
        outMess += "viewscene\n";
        if (saveData.viewscene != null)
        {
            for (int i = 0; i < saveData.viewscene.Length; i++)
            {
                outMess += "    " + string.Format("{0:00}", i) + " : " + saveData.viewscene[i].ToString() + "\n";
            }
        }
        outMess += "achievement     " + saveData.achievement.ToString() + "\n";
        outMess += "highpoint       " + saveData.highpoint.ToString() + "\n";
        outMess += "highcombo       " + saveData.highcombo.ToString() + "\n";
        outMess += "highcombomax    " + saveData.highcombomax.ToString() + "\n";
        outMess += "hightime        " + saveData.hightime.ToString() + "\n";
        outMess += "laststart       " + saveData.laststart.ToString() + "\n";
        outMess += "lastclear       " + saveData.lastclear.ToString() + "\n";
        outMess += "pointdate       " + UnixTime.ToDateTime(saveData.pointdate).ToString() + "(" + saveData.pointdate.ToString() + ")\n";
        outMess += "combodate       " + UnixTime.ToDateTime(saveData.combodate).ToString() + "(" + saveData.combodate.ToString() + ")\n";
        outMess += "combomaxdate    " + UnixTime.ToDateTime(saveData.combomaxdate).ToString() + "(" + saveData.combomaxdate.ToString() + ")\n";
        outMess += "timedate        " + UnixTime.ToDateTime(saveData.timedate).ToString() + "(" + saveData.timedate.ToString() + ")\n";
        outMess += "init            " + saveData.init.ToString() + "\n";

        outMess += "***** [E] save data *****\n";

        Debug.Log(outMess);
    }

    /// <summary>
    /// Prepares the save arrays the first time after a reset, then passes the current story's rank
    /// thresholds to RankManager.
    /// </summary>
    public void setRankBase(float time, int point, int combo)
    {
        // The init flag makes this allocation run once per reset, so later calls do not wipe scene
        // results.
        if (!saveData.init)
        {
            saveData.scene = new SCENE[gameInit.story_all];     // 各シーンの状態
            for (int i = 0; i < gameInit.story_all; i++)
            {
                saveData.scene[i] = new SCENE();
            }

            // 現在ビュー可能かどうか viewscene[0]はオープニング
            saveData.viewscene = new bool[gameInit.story_all];
            saveData.init = true;
        }

        // ランク基準値の取り込み
        if (story.rankBase == null)
        {
            // rankBase is allocated only when null and then kept for the rest of the story data's
            // lifetime.
            story.rankBase = new STORY_BASE[gameInit.story_all];
            for (int i = 0; i < gameInit.story_all; i++)
            {
                story.rankBase[i] = new STORY_BASE();
            }
        }
        rank_control.setRankBase(story.story_now, time, point, combo);
    }

    /// <summary>
    /// Records the clear values for the current story first, so the rank returned below already
    /// includes them.
    /// </summary>
    public string getRank(float time = 0, int point = 0, int combo = 0, int combomax = 0)
    {
        rank_control.setClearParam(story.story_now, time, point, combo, combomax);

        // storyfinal is set by saveClearData, so after a final clear the overall rank is returned
        // instead of the story's rank.
        if (saveData.storyfinal)
        {
            return rank_control.getTotalRank();
        }
        else
        {
            return rank_control.getRank(story.story_now);
        }
    }

    /// <summary>
    /// Returns the ending message for the overall rank after a final clear, otherwise the result
    /// message for the story's rank.
    /// </summary>
    public string getRankMess()
    {
        if (saveData.storyfinal)
        {
            // Ranks are 1-based and messages 0-based: overall rank 3 reads entry 2.
            int rank = rank_control.getTotalRankToInt() - 1;
            return (rankMessCHType) ? gameInit.rankMess1[rank] : gameInit.rankMess2[rank];
        }
        else
        {
            int rank = rank_control.getRankToInt(story.story_now) - 1;
            return (rankTextCHType) ? gameInit.rankText1[rank] : gameInit.rankText2[rank];
        }
    }

    /// <summary>
    /// Returns the item list from story.get_list for the rank reached in the current story, again
    /// at index rank-1.
    /// </summary>
    public int[] getRankItem()
    {
        int rank = rank_control.getRankToInt(story.story_now) - 1;
        return story.get_list[rank];
    }

    public string getEndingAddMessage()
    {
        // The same flag that picks the ending rank message picks which of the two add-on messages
        // is used.
        int type = rankMessCHType ? 0 : 1;
        if (story.clearAddMess[type] != string.Empty)
        {
            // The pattern is the two characters backslash and n as written in the data, handed to
            // messageCat together with a real newline and MessageControl.LINE_MAX.
            string[] lb = new string[] { "\\n" };
            string br = "\n";
            return MessageControl.messageCat(story.clearAddMess[type], lb, br, MessageControl.LINE_MAX);
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Forwards to RankManager, which decides the value.
    /// </summary>
    public int getClearScenario()
    {
        return rank_control.getClearScenario();
    }
}
