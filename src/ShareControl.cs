/*
 * Opens a share page for a social service when its object is clicked. SetShare chooses the service
 * and stores the link, caption and comment. OnMouseUp then builds the matching URL from those
 * values and the fixed title, and hands it to Application.OpenURL. Each share method first checks
 * network reachability and, when offline, shows a one-button popup instead.
 */
using UnityEngine;

public class ShareControl : MonoBehaviour {

    public GameObject PopUpWindow_prefab;

	private const string FacebookShareUrl = "http://www.facebook.com/dialog/feed";
	private const string TweetUrl = "http://twitter.com/intent/tweet";
	private const string LineUrl = "http://line.me/R/msg/text/";

	private const string AppId = "YOUR_FACEBOOK_APP_ID";

	private const string AppUrl = "http://app.example/treasurehunt/";

	private const string PictureLink = "";
	private const string GameTitle = "百目鬼探偵1";
	private const string TwitterRelated = "";

	public enum SHARE_MODE {
		FACEBOOK,
		TWITTER,
		LINE
	};

	public static string IsApplicationDetailURL =
		"https://play.google.com/store/apps/details?id=com.example.treasurehunt";


	private string posttext;
	private string gamelink;
	private string gamecaption;
	private string gamecomment;
	private bool posted;
	private SHARE_MODE MyMode;
	
	private static PopUpControl.pushCallBack cf;

	//==================================================
	//ネットワークエラー
	private string alertstr = "ネットワークに\n接続されていません";
	private string alertstr_en = "Network is\nunreachable.";
	
	private void OnMouseUp() {
		if (posted) {
			return;
		}
		posted = true;
		// もしfacebookをクリックしたなら、facebookに投稿する
		if (MyMode == SHARE_MODE.TWITTER) {
			Tweet();
		} else if (MyMode == SHARE_MODE.LINE) {
			LinePost();
		} else {
			FacebookShare();
		}
		posted = false;
			
	}

	public void SetShare(SHARE_MODE sharemode, string postlink, string posttitle, string postcomment) {
		MyMode = sharemode;
		
		// A null or empty link falls back to AppUrl. Caption and comment are stored as given and
		// escaped when the URL is built.
		if(postlink == string.Empty || postlink == null){
			postlink = AppUrl;
		}
		
		gamelink = postlink;
		gamecaption = posttitle;
		gamecomment = postcomment;
	}

	public void FacebookShare()
	{
		if(!Check_Networks()){ return; }
		
		string url = FacebookShareUrl
			+ "?app_id="    + AppId
			+ "&link="      + WWW.EscapeURL(gamelink)
			+ "&picture="   + WWW.EscapeURL(PictureLink)
			+ "&name="      + WWW.EscapeURL(GameTitle)
			+ "&caption="   + WWW.EscapeURL(gamecaption)
			+ "&description=" + WWW.EscapeURL(gamecomment)
			+ "&redirect_uri=" + WWW.EscapeURL("http://www.facebook.com");

		Application.OpenURL(url);
	}

	public void Tweet()
	{
		if(!Check_Networks()){ return; }
		
		// The tweet text is the caption, a space and the comment, followed by the title in
		// parentheses, each escaped separately.
		string url = TweetUrl
			+ "?text=" + WWW.EscapeURL( gamecaption ) + "%20" + WWW.EscapeURL( gamecomment ) + "%28" + WWW.EscapeURL(GameTitle) + "%29"
			+ "&url="  + WWW.EscapeURL( gamelink )
			+ "&related=" + WWW.EscapeURL( TwitterRelated );
		Application.OpenURL(url);
	}

	public void LinePost()
	{
		if(!Check_Networks()){ return; }
		
		// Caption, comment, title and link follow the question mark, joined by escaped CR LF line
		// breaks.
		string url = LineUrl
			+ "?" + WWW.EscapeURL( gamecaption ) + "%0D%0A" + WWW.EscapeURL( gamecomment ) + "%0D%0A" + WWW.EscapeURL(GameTitle)
			+ "%0D%0A"  + WWW.EscapeURL( gamelink );
		Application.OpenURL(url);
	}
	
	//^ ネットワークチェック
	private bool Check_Networks(){
		GameObject popup;
		PopUpControl alert;
		if(Application.internetReachability == NetworkReachability.NotReachable){
			PopUpControl.PATTERN button_pattern = PopUpControl.PATTERN.ONE_BUTTON2;
			// Any language other than Japanese switches to the English text and the plain
			// one-button layout. The English text replaces alertstr for later calls as well.
			if(Application.systemLanguage.ToString() != "Japanese"){
				alertstr = alertstr_en;
				button_pattern = PopUpControl.PATTERN.ONE_BUTTON;
			}
			popup = Instantiate(PopUpWindow_prefab) as GameObject;
			alert = popup.GetComponent<PopUpControl>();
			// The callback ignores the pressed button, so the popup only informs.
			alert.setPopUp(button_pattern, alertstr, delegate(PopUpControl.BUTTON button_id) { }, string.Empty, string.Empty);
			return false;
		}
		return true;
	}
}
