/*
 * Runs an options screen that persists across scenes. Buttons report presses through ButtonControl
 * callbacks into a single pending-button slot, and Update turns that slot into an action one frame
 * later. Sound toggling, returning to the title, confirmation popups for home, reset and exit, and
 * achievement and login access all go through buttonAction. While a popup is open only YES and NO
 * presses are accepted, and the popup's answer is routed back through the same slot. The screen is
 * hidden at Start, and each setOptionActive(true) reloads the sound setting, totals, login view
 * and banner state.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionControl : SingletonMonoBehaviour<OptionControl>
{
 
    /// <summary>
    /// Values from NONE to GAMECENTER are handed to ButtonControl as ints in Start. YES and NO
    /// start at 100, so popup answers never collide with screen buttons.
    /// </summary>
    public enum BUTTON {
        NONE = 0,
        SOUND,
        BACK,
        HOME,
        INIT,
        EXIT,
        ACHIEVEMENT,
        GAMECENTER,
        YES = 100,
        NO,
    }

    /// <summary>
    /// TRIGGER lasts a single Update before returning to IDLE.
    /// </summary>
    enum STEP
    {
        NONE = 0,
        IDLE,
        TRIGGER,
        WAIT,
        WINDOW,
    }
    public GameObject[] point;
    /// <summary>
    /// These are suffixes for the four totals written by setTotalPoint, matched to point by index.
    /// </summary>
    public string[] unit = new string[] {"回", "％", "回", "点"};
   
    /// <summary>
    /// This is the single pending press, and NONE means free. getTriggerStatus refuses new presses
    /// while it holds a value, and buttonAction clears it at its end.
    /// </summary>
    BUTTON is_trigger;

    public GameObject PopUpWindow_prefab;
    public GameObject share_control;
    public GameObject backGround;

    /// <summary>
    /// Holds the background last loaded, so reopening with the same image skips the sprite lookup.
    /// </summary>
    BACKGROUND image_id = BACKGROUND.NONE;
    STEP step = STEP.IDLE;
    STEP next_step = STEP.NONE;
    /// <summary>
    /// True from openSmallWindow until closeSmallWindow. While it is set, getTriggerStatus passes
    /// only YES and NO.
    /// </summary>
    bool openWindow = false;
    /// <summary>
    /// The button that opened the current popup. YES reads it to decide what is being confirmed.
    /// </summary>
    BUTTON openMode;
    public GameObject sound_status;

    Dictionary<bool, string> strSwitch = new Dictionary<bool, string>() {{true, "ON"}, {false, "OFF"}};
    /// <summary>
    /// True means sound is on. buttonAction passes the old value to the mute calls before flipping
    /// it, so ON mutes everything and then shows OFF.
    /// </summary>
    public bool sound_switch = false;
    /// <summary>
    /// Records whether the ad banner was visible before the screen opened. BACK hides the banner
    /// again only if it was not.
    /// </summary>
    bool preAd;
    GlobalDataControl data_control;
    SoundManager sound_control;
    ImageControl image_control;

    // buttons
    public GameObject soundButton;
    public GameObject backButton;
    public GameObject homeButton;
    public GameObject initButton;
    public GameObject exitButton;
    public GameObject achvButton;
    public GameObject achvLabel;
    public GameObject gameCButton;
    public GameObject gameCLabel;
    public Sprite[] gameCImage;
    public GameObject gameCStatus;
    /// <summary>
    /// Holds the last seen login status. Update compares against it every frame, so the login view
    /// is rebuilt only when the status changes.
    /// </summary>
    GameCenterControl.STATUS pre_gc_status = GameCenterControl.STATUS.NONE;

    // start
    void Awake() {
        base.Awake();
        // The object survives scene loads, so it is shown and hidden with setOptionActive rather
        // than recreated.
        DontDestroyOnLoad(gameObject);

        // This needs an object tagged GlobalDataControl in the scene. The image and sound
        // components are taken from that same object.
        data_control = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>();
        image_control = data_control.GetComponent<ImageControl>();
        sound_control = data_control.GetComponent<SoundManager>();

        sound_status.GetComponent<TextMesh>().text = strSwitch[sound_switch];
    }

    void Start () {
        setButton(soundButton, BUTTON.SOUND);
        setButton(backButton, BUTTON.BACK);
        setButton(homeButton, BUTTON.HOME);
        setButton(initButton, BUTTON.INIT);
        setButton(exitButton, BUTTON.EXIT);
        setButton(achvButton, BUTTON.ACHIEVEMENT);
        setButton(gameCButton, BUTTON.GAMECENTER);
        // The sprite array is indexed by the GameCenterControl mode value, so it needs an entry
        // for each mode.
        gameCButton.GetComponent<SpriteRenderer>().sprite = gameCImage[(int)GameCenterControl.Instance.IsMode];
        gameCLabel.GetComponent<TextMesh>().text = GameCenterControl.Instance.IsDetail + "にログインすると\n達成状況が確認できます";
        // The screen is hidden right after its buttons are wired and stays hidden until
        // setOptionActive(true).
        setOptionActive(false);
    }
    
    // Update is called once per frame
    void Update () {
        // ステップ処理
        switch (step){
        // A press stored by setButtonTrigger is noticed here, but step only changes after the
        // switch, so buttonAction runs on the following frame.
        case STEP.IDLE:
            if (is_trigger != BUTTON.NONE) {
                next_step = STEP.TRIGGER;
            }
            break;
        case STEP.TRIGGER:
            buttonAction();
            // 元に戻す
            next_step = STEP.IDLE;
            break;
        case STEP.WINDOW:
            if (is_trigger != BUTTON.NONE) {
                next_step = STEP.TRIGGER;
            }
            break;
        }

        // 次のステップ
        if (next_step != STEP.NONE) {
            step = next_step;
            next_step = STEP.NONE;
        }

        // This is polled every frame, so the login and achievement controls follow status changes
        // made by GameCenterControl while the screen is open.
        if (pre_gc_status != GameCenterControl.Instance.IsStatus) {
            setGameCenterView();
        }
        pre_gc_status = GameCenterControl.Instance.IsStatus;
    }

    // ボタン処理
    bool buttonAction() {
        bool ret = true;
        switch (is_trigger){
        // The mute flags take sound_switch before it flips. ON (true) mutes all three channels and
        // OFF (false) unmutes them. The new value is then shown and saved under the BGM key.
        case BUTTON.SOUND: sound_control.MuteBGM(sound_switch);
                           sound_control.MuteSE(sound_switch);
                           sound_control.MuteVoice(sound_switch);
                           sound_switch = !sound_switch;
                           sound_status.GetComponent<TextMesh>().text = strSwitch[sound_switch];
                           PlayerPrefControl.setBool(PLAYERDATA.BGM, sound_switch);
        break;
        // If the banner was hidden before the screen opened, it is hidden again before leaving.
        case BUTTON.BACK:   if (!preAd)
                               data_control.viewAdBanner(false);
                            data_control.viewOption();
        break;
        // This only asks for confirmation. The move to the title happens when YES arrives with
        // openMode HOME.
        case BUTTON.HOME:   openSmallWindow(is_trigger, "タイトルに戻りますか？", "キャンセル", "タイトル");
        break;
        case BUTTON.INIT:   openSmallWindow(is_trigger, "セーブデータを初期化しますか？", "キャンセル", "初期化");
        break;
        case BUTTON.EXIT:   openSmallWindow(is_trigger, "ゲームを終了しますか？", "キャンセル", "終了");
        break;
        case BUTTON.ACHIEVEMENT:
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                // An empty cancel label gives a single-button popup. Its answer reaches YES or NO,
                // and both just close the window because openMode is neither HOME, INIT nor EXIT.
                openSmallWindow(is_trigger, "ネットワークに接続されていません", string.Empty, "確認");
            } else {
                GameCenterControl.Instance.ShowAchievement();
            }
        break;
        case BUTTON.GAMECENTER:
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                openSmallWindow(is_trigger, "ネットワークに接続されていません", string.Empty, "確認");
            } else {
                GameCenterControl.Instance.Login();
            }
        break;
        // Acts on the button that opened the popup. INIT calls viewTitle with true, while HOME and
        // EXIT call it without an argument.
        case BUTTON.YES:    if (openMode == BUTTON.HOME) {
                                data_control.viewTitle();
                            }else if(openMode == BUTTON.INIT) {
                                data_control.viewTitle(true);
                            }else if(openMode == BUTTON.EXIT) {
                                // Only Android and iPhone builds quit, and they return at once.
                                // Any other platform falls back to the title screen.
                                if (Application.platform == RuntimePlatform.Android
                                 || Application.platform == RuntimePlatform.IPhonePlayer) {
                                    Application.Quit();
                                    return ret;
                                }else{
                                    data_control.viewTitle();
                                }
                            }
                            closeSmallWindow();
        break;
        case BUTTON.NO:     closeSmallWindow();
        break;
        }
        
        // Freeing the slot is what lets getTriggerStatus accept the next press, including the
        // popup's YES or NO.
        is_trigger = BUTTON.NONE;
        return ret;
    }

    void openSmallWindow(BUTTON mode, string mess, string no, string yes)
    {
        openMode = mode;
        openWindow = true;
        // PATTERN_A is used when no cancel label is given, as for the network warning. Giving both
        // labels selects PATTERN_B.
        PopUpControl.PATTERN pattern = (no == string.Empty) ? PopUpControl.PATTERN.PATTERN_A : PopUpControl.PATTERN.PATTERN_B;
        PopUpControl popup = ((GameObject)Instantiate(PopUpWindow_prefab)).GetComponent<PopUpControl>();
        // The popup's YES maps to YES and any other answer to NO. It is fed back through
        // setButtonTrigger, so it obeys the same permission and single-slot rules as screen
        // buttons.
        popup.setPopUp(pattern, mess, delegate(PopUpControl.BUTTON button_id) {
                                    BUTTON id = (button_id == PopUpControl.BUTTON.YES) ? BUTTON.YES : BUTTON.NO;
                                    setButtonTrigger(id);  }
                                , no, yes);
    }

    /// <summary>
    /// Called on YES and NO. Clearing openWindow lets ordinary screen buttons pass getTriggerStatus
    /// again.
    /// </summary>
    void closeSmallWindow() {
        openMode = BUTTON.NONE;
        openWindow = false;
    }

    int getOpenModeIndex(BUTTON mode) {
        // HOME gives 0, INIT gives 1, EXIT gives 2.
        return (int)mode - (int)BUTTON.HOME;
    }

    /// <summary>
    /// With pos true nothing is registered. Otherwise ButtonControl receives the permission check,
    /// the press callback and the button as an int, which the wrappers cast back.
    /// </summary>
    private void setButton(GameObject obj, BUTTON btn, bool pos=false) {
        if (!pos) {
            obj.GetComponent<ButtonControl>().setButton(getTriggerStatusWrapper, setButtonTriggerWrapper, (int)btn);
        }
    }

    void setTotalPoint() {
        // achievement is written with one decimal, so 75 becomes 75.0 and 0.5 stays 0.5. The other
        // three values are plain integers.
        string[] list = new string[] {data_control.saveData.clearcount.ToString(), 
                                        data_control.saveData.achievement.ToString("#0.0"),
                                        data_control.saveData.highcombomax.ToString(), 
                                        data_control.saveData.highpoint.ToString()};
        // The loop covers all four values, so point and unit each need at least four entries.
        for (int idx = 0; idx < list.Length; idx++) {
            point[idx].GetComponent<TextMesh>().text = list[idx] + unit[idx];
        }
        string title = "ゲームスコア(記録)";
        // The same four values are reused as one sentence for sharing.
        string body = "クリア回数:" + list[0] + "回、シナリオ達成率:" + list[1] + "%、最高連続コンボ:" + list[2] + "回、最高得点:" + list[3] +"点";
        // Share targets are found by child name under share_control. Each gets the same title and
        // body, with an empty second argument.
        share_control.transform.FindChild("facebook").GetComponent<ShareControl>().SetShare(
                                   ShareControl.SHARE_MODE.FACEBOOK,
                                   string.Empty,
                                   title,
                                   body);
        share_control.transform.FindChild("twitter").GetComponent<ShareControl>().SetShare(
                                   ShareControl.SHARE_MODE.TWITTER,
                                   string.Empty,
                                   title,
                                   body);
        share_control.transform.FindChild("line").GetComponent<ShareControl>().SetShare(
                                   ShareControl.SHARE_MODE.LINE,
                                   string.Empty,
                                   title,
                                   body);
    }

    /// <summary>
    /// Called from Update when the status changes and from setOptionActive. The login button is
    /// disabled while status is CONNECT, so a login cannot be started twice.
    /// </summary>
    void setGameCenterView() {
        if (GameCenterControl.Instance.IsStatus == GameCenterControl.STATUS.LOGIN) {
            achvButton.SetActive(true);
            achvLabel.SetActive(true);
            gameCLabel.SetActive(false);
            gameCButton.SetActive(false);
            gameCStatus.SetActive(false);
        } else {
            achvButton.SetActive(false);
            achvLabel.SetActive(false);
            gameCLabel.SetActive(true);
            gameCButton.SetActive(true);
            gameCStatus.SetActive(true);
            if (GameCenterControl.Instance.IsStatus == GameCenterControl.STATUS.CONNECT) {
                gameCButton.GetComponent<ButtonControl>().disable(true);
                gameCStatus.GetComponent<TextMesh>().text = "Connect...";
            } else {
                gameCButton.GetComponent<ButtonControl>().enable();
                gameCStatus.GetComponent<TextMesh>().text = "Login";
            }
        }
    }

    bool setButtonTriggerWrapper(int id) {
         return setButtonTrigger((BUTTON)id);
    }
    /// <summary>
    /// The default -1 casts to a value outside BUTTON. getTriggerStatus treats it like a screen
    /// button, so it is refused while a popup is open.
    /// </summary>
    bool getTriggerStatusWrapper(int id = -1) {
         return getTriggerStatus((BUTTON)id);
    }
    public bool setButtonTrigger(BUTTON id) {
        bool ret;
        // The assignment sits inside the condition, so the press is stored only when allowed. The
        // return value tells ButtonControl or the popup whether it was accepted.
        if (ret = getTriggerStatus(id)) {
            is_trigger = id;
        }
        return ret;
    }

    public bool getTriggerStatus(BUTTON id) {
        // A press needs global trigger permission and an empty slot, so a second press before
        // Update handles the first is refused. While a popup is open, only YES and NO pass.
        return (data_control.IsTriggerPermission && is_trigger == BUTTON.NONE
                   && (!openWindow || (openWindow && (id == BUTTON.YES || id == BUTTON.NO)))) ? true : false;
    }

    // public method
    public void setOptionActive(bool value, BACKGROUND image=BACKGROUND.NONE) {
        // Showing the screen refreshes it from saved data. Hiding only deactivates the object,
        // which also stops Update until it is shown again.
        if(value) {
            // Passing NONE keeps the current background.
            if (image != BACKGROUND.NONE && image != image_id) {
                backGround.GetComponent<SpriteRenderer>().sprite = image_control.getBGLayer(image, LAYER.LAYER0);
                image_id = image;
            }
            // The saved setting defaults to true, so the first launch shows ON.
            sound_switch = PlayerPrefControl.getBool(PLAYERDATA.BGM, true);
            sound_status.GetComponent<TextMesh>().text = strSwitch[sound_switch];
            setTotalPoint();
            // Syncing pre_gc_status first keeps Update from rebuilding the login view again on the
            // next frame.
            pre_gc_status = GameCenterControl.Instance.IsStatus;
            setGameCenterView();
            // Banner visibility is recorded before it is forced on, so BACK can restore it.
            preAd = data_control.getAdBannerActive();
            data_control.viewAdBanner(true);
        }
        gameObject.SetActive(value);
    }
    public bool getOptionActive() {
        return gameObject.activeSelf;
    }
}
