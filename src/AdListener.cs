/*
 * Chooses between a custom banner fetched over HTTP and the native banner handled by
 * AdBannerObserver. Awake hides this object's mesh and spawns the observer prefab, and when the
 * network is reachable it starts CheckAd with a language-specific endpoint. CheckAd expects a
 * comma-separated reply of flag, image URL and click URL. If the flag reads "true", it puts the
 * downloaded image on the mesh and keeps the click URL. BannerUpdate shows the native banner only
 * while no custom banner is up. Update and BannerDelete hide it again, using adflag to remember
 * that it was shown.
 */
using UnityEngine;
using System.Collections;

public class AdListener : MonoBehaviour {
	public GameObject AdbannerObserver_prefab;

	bool mybannerview = false;
	string adurl = "http://ads.example/treasurehunt/adbanner/";
	Texture MyBanner;
	string MyAdurl;

	bool deleteflag = false;
	private MeshRenderer renderer_control;

	private bool showads = true;
	private bool adflag;

	void Awake(){
		renderer_control = GetComponent<MeshRenderer>();
		renderer_control.enabled = false;
		
		Instantiate(AdbannerObserver_prefab);
		AdBannerObserver.Instance.refresh();

		if(Application.internetReachability != NetworkReachability.NotReachable){
			if(Application.systemLanguage.ToString() == "Japanese"){
				adurl = adurl + "jaandroid2.php";
			}else{
				adurl = adurl + "android2.php";
			}

			StartCoroutine(CheckAd());
		}
	}

	void Update () {
		if(deleteflag){
			return;
		}
		if (mybannerview){
			if(adflag){
				adflag = false;
				if(showads) {
					AdBannerObserver.Instance.hide();
				}
			}
		}
	}
	
	private IEnumerator CheckAd(){
		WWW addata = new WWW(adurl);
		yield return addata;
		
		if(addata.error == null){
			string pagedata = addata.text;
			string[] parsedata = pagedata.Split(',');
			
			if(parsedata[0] == "true"){
				WWW bannerdata = new WWW(parsedata[1]);        
				yield return bannerdata;
				if(bannerdata.error == null){
					renderer_control.material.mainTexture = bannerdata.texture;
					// The collider is what lets OnMouseUp fire, so a tap on the custom banner
					// opens MyAdurl.
					gameObject.AddComponent<BoxCollider2D>();
					MyAdurl = parsedata[2];
					mybannerview = true;
					
					renderer_control.enabled = true;
				}
			}
		}
	}
	
	public void BannerUpdate(){
		if(deleteflag){
			return;
		}
		if(!mybannerview){
			if(showads) {
				AdBannerObserver.Instance.show();
				adflag = true;
			}
		}
	}
	
	public void BannerDelete(bool delete = true){
		if(delete){
			deleteflag = true;
		}
		if(adflag){
			adflag = false;
			if(showads) {
				AdBannerObserver.Instance.hide();
			}
		}
	}

	void OnMouseUp(){
		if(MyAdurl != null){
			Application.OpenURL(MyAdurl);
		}
	}
}
