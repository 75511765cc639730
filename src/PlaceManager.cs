/*
 * At start, walks up to three "PatternN" children, ten "sceneN" under each and parts named p000 to
 * p199. It gives every active part a circle collider and writes one line per part with scale,
 * depth, brightness, transparency, position and rotation. The lines are tab-separated, or comma
 * lists wrapped in item tags when xmlLog is set. All output goes to a single Debug.Log call after
 * the scan.
 */
using UnityEngine;

public class PlaceManager : MonoBehaviour {
	/// <summary>
	/// Switches only the part lines to the item-tag format; pattern and scene headers and the
	/// leading marker are written the same way in both modes.
	/// </summary>
	public bool	xmlLog = false;

	// Use this for initialization
	void Start () {
		string	infoStr = string.Empty;
		for (int pattern = 1; pattern <= 3; pattern++){
			Transform	patternTrans = transform.FindChild("Pattern" + pattern);

			if (! patternTrans.gameObject.activeSelf){
				continue;
			}

			// パターン情報を格納
			infoStr += "■ Pattern" + pattern + "\n";
			for (int round = 0; round < 10; round++){
				Transform	scene = patternTrans.transform.FindChild("scene" + round);

				if (! scene.gameObject.activeSelf){
					continue;
				}

				// シーン情報を格納
				infoStr += "　 ▽ scene" + round + "\n";

				// パーツ描画に移る
				for (int parts = 0; parts < 200; parts++){
					string	name = "p" + string.Format("{0:000}", parts);
					Transform	srhTrans = scene.transform.FindChild(name);
					
					if (srhTrans != null && srhTrans.gameObject != null){
						if (srhTrans.gameObject.activeSelf){
							// コントローラの生成
							CircleCollider2D	coll = srhTrans.gameObject.AddComponent<CircleCollider2D>();
							// The radius is local; when scale x is below 0.5 it becomes 0.3/scale
							// so radius × scale stays 0.3, e.g. scale 0.25 gives radius 1.2, while
							// scale 1 keeps 0.6.
							if (srhTrans.localScale.x > 0){
								if (srhTrans.localScale.x * 0.6f < 0.3f){
									coll.radius = 0.3f/srhTrans.localScale.x;
								}else{
									coll.radius = 0.6f;
								}
							}else{
								coll.radius = 0.6f;
							}

							// パーツ情報を格納
							infoStr += "　 　○";
							if (xmlLog){
								infoStr += "<item id=\"" + parts + "\">";
							}else{
								infoStr += "p" + string.Format("{0:000}", parts) + "\t";
							}
							int	scl = (int)(srhTrans.localScale.x * 10);
							if (xmlLog){
								infoStr += scl + ",";
							}else{
								infoStr += scl + "\t";
							}
							// Depth is (19 - z)/2 truncated, so z = 9 logs 5 and z = 10 logs 4.
							int	pz = (int)((19 - srhTrans.position.z)/2);
							if (xmlLog){
								infoStr += pz + ",";
							}else{
								infoStr += pz + "\t";
							}
							int	lt = (int)(srhTrans.GetComponent<SpriteRenderer>().color.r * 100);
							if (xmlLog){
								infoStr += lt + ",";
							}else{
								infoStr += lt + "\t";
							}
							// Logged as percent transparent: alpha 0.75 gives 100 - 75 = 25.
							int	al = 100 - (int)(srhTrans.GetComponent<SpriteRenderer>().color.a * 100);
							if (xmlLog){
								infoStr += al + ",";
							}else{
								infoStr += al + "\t";
							}
							if (xmlLog){
								infoStr += string.Format("{0:0.000}", srhTrans.position.x) + ",";
							}else{
								infoStr += string.Format("{0:0.000}", srhTrans.position.x) + "\t";
							}
							if (xmlLog){
								infoStr += string.Format("{0:0.000}", srhTrans.position.y) + ",";
							}else{
								infoStr += string.Format("{0:0.000}", srhTrans.position.y) + "\t";
							}
							int	rx = (int)(srhTrans.rotation.eulerAngles.x);
							if (xmlLog){
								infoStr += rx + ",";
							}else{
								infoStr += rx + "\t";
							}
							int	ry = (int)(srhTrans.rotation.eulerAngles.y);
							if (xmlLog){
								infoStr += ry + ",";
							}else{
								infoStr += ry + "\t";
							}
							int	rz = (int)(srhTrans.rotation.eulerAngles.z);
							if (xmlLog){
								infoStr += rz + "</item>";
							}else{
								infoStr += rz;
							}
							infoStr += "\n";
						}
					}
				}
			}
		}
		Debug.Log (infoStr);
	}


	// Update is called once per frame
	void Update () {
	
	}
}
