/*
 * Reads XML text assets from Resources and copies their contents into the shared game-init and
 * story structures held by the GlobalDataControl on the same object. Awake caches those components
 * and structures, so the load methods depend on it having run. loadGameData fills tables from
 * "init", and story_all and opening from there are later read by loadStoryData and
 * loadOpeningData. The story, opening and ending loaders each pick a file by a zero-padded number
 * and overwrite the story's scene, message and placement data. Small generic helpers split comma
 * lists into typed arrays, test membership and shuffle arrays by random swaps.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Xml;

public class DataLoadManager : MonoBehaviour {

	GlobalDataControl data_control;													//全体管理
	ImageControl image_control;														//画像管理
	/// <summary>
	/// Cached in Awake from data_control; every loader reads and writes the story and game data
	/// through these two fields.
	/// </summary>
	GlobalDataControl.STORY_DATA story;												//データ管理用
	GlobalDataControl.GAME_INIT game;												//データ管理用
	/// <summary>
	/// The comma separator shared by explode, the direct Split calls and the per-rank item lists.
	/// </summary>
	char[] splitter = {','};															//エスケープ文字
	/// <summary>
	/// Number of random swaps each shuffle call makes, copied from game.pieceAll once in Awake, so
	/// a later change to pieceAll does not change it.
	/// </summary>
	int shuffleCount;																//シャッフル回数

	void Awake(){
		data_control = transform.GetComponent<GlobalDataControl>();
		image_control = transform.GetComponent<ImageControl>();
		story = data_control.story;
		game = data_control.gameInit;
		//------------
		// 読み込み
		//------------
		shuffleCount = game.pieceAll;
	}

	//--------------------
	//配列シャッフル用
	//--------------------
	void shuffle<T>(ref T[] list){
		// Each pass swaps two independently drawn indices, which may coincide and leave the array
		// unchanged, so the result is not a uniform permutation. An empty array with shuffleCount
		// above zero throws on indexing.
		int length = list.Length;
		for (int i=0;i<shuffleCount;i++) {
			int rnd_num = UnityEngine.Random.Range(0,length);
			int rnd_num2= UnityEngine.Random.Range(0,length);
			T tmp=list[rnd_num2];
			list[rnd_num2]=list[rnd_num];
			list[rnd_num]=tmp;
		}
	}

	//--------------------
	//配列と文字を比較する
	//--------------------
	bool compare<T>(ref T[] list,ref T value) where T:IComparable {
		// Linear search that stops at the first element whose CompareTo returns zero; an empty
		// array yields false. Neither ref argument is modified.
		bool ans = false;
		for (int i=0;i<list.Length;i++) {
			if(list[i].CompareTo(value)==0){
				ans=true;
				break;
			}
		}
		return ans;
	}

	//--------------------
	//データを配列に分ける
	//--------------------
	T[] explode<T>(string str) {
		// For each comma-separated piece, looks up a public static Parse(string) on T and invokes
		// it; if none exists the string is cast to T, which only succeeds when T is string.
		// Example: "1,2,3" with T int gives [1,2,3]. An empty input gives one empty piece, which
		// int or float Parse rejects with a FormatException.
		string[] seps = str.Split(splitter);
		T[] pieces = new T [seps.Length];
		for (int i=0;i<seps.Length;i++) {
			Type t = typeof(T);
			BindingFlags flag = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
			MethodInfo mi = t.GetMethod("Parse",flag,null,new []{typeof(string)},null);
			if( mi == null ){
				pieces[i]= (T)(object)seps[i];
			}else{
				pieces[i]= (T)mi.Invoke(t, new object[] {seps[i]});
			}
		}
		return pieces;
	}

	//--------------------
	//配列を文字に繋げる
	//--------------------
	string implode<T>(ref T[] pieces) {
		// Joins elements with commas using ToString. A comma is added only when the text so far is
		// non-empty, so an empty first element swallows the next separator: ["", "a"] gives "a".
		string str = string.Empty;
		foreach (T s in pieces) {
			if(str != string.Empty){
				str += ",";
			}
			str += s.ToString();
		}
		return str;
	}

	//=========================
	// ◆ゲームデータ読み込み
	// @modification 2014.08.13
	// @arg {global}
	//=========================
	public void loadGameData(){
		//XML取得
		string xmlFileName = "init";
		// Loads the "init" text asset from a Resources folder and parses it as one XML document;
		// any missing node used below makes the following InnerText access throw.
		TextAsset textAsset = Instantiate(Resources.Load(xmlFileName, typeof(TextAsset))) as TextAsset;
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.ToString());
		//XML解析
		XmlNode xmlNode;
		xmlNode = xmlDoc.SelectSingleNode("initData/storyAll");
		// story_all sizes sceneAchieveId here and story.rankBase in loadStoryData, so this method
		// must run before stories load.
		game.story_all = int.Parse(xmlNode.InnerText);
		xmlNode = xmlDoc.SelectSingleNode("initData/opening");
		game.opening = int.Parse(xmlNode.InnerText);
		//人名
		game.names = new string[game.charaAll];
		game.firstNames = new string[game.charaAll];
		for (int i=0;i<game.charaAll;i++) {
			// Characters are looked up by id attribute 1 through charaAll; each needs name and
			// firstName children.
			xmlNode=xmlDoc.SelectSingleNode("initData/characters[@id='"+(i+1).ToString()+"']");
			game.names[i]=xmlNode.SelectSingleNode("name").InnerText;
			game.firstNames[i] = xmlNode.SelectSingleNode("firstName").InnerText;
		}
		//ランク
		game.rankList = new string[game.rankAll];
		game.rankRange = new int[game.rankAll];
		game.rankMess1 = new string[game.rankAll];
		game.rankMess2 = new string[game.rankAll];
		game.rankText1 = new string[game.rankAll];
		game.rankText2 = new string[game.rankAll];
		for (int i=0;i<game.rankAll;i++) {
			// Ranks use the same 1-based ids; percent must be an integer and both comment and find
			// need ids 1 and 2.
			xmlNode=xmlDoc.SelectSingleNode("initData/ranks[@id='"+(i+1).ToString()+"']");
			game.rankList[i]=xmlNode.SelectSingleNode("name").InnerText;
			game.rankRange[i]=int.Parse( xmlNode.SelectSingleNode("percent").InnerText);
			game.rankMess1[i]=xmlNode.SelectSingleNode("comment[@id='1']").InnerText;
			game.rankMess2[i]=xmlNode.SelectSingleNode("comment[@id='2']").InnerText;
			game.rankText1[i]=xmlNode.SelectSingleNode("find[@id='1']").InnerText;
			game.rankText2[i]=xmlNode.SelectSingleNode("find[@id='2']").InnerText;
		}
		//パズル
		game.pieceName = new string[game.pieceAll];
		xmlNode = xmlDoc.SelectSingleNode("initData/pieces/nameList");
		string[] pieceNames = explode<string>(xmlNode.InnerText);
		for (int i=0;i<pieceNames.Length;i++) {
			// Names beyond pieceAll are ignored; if the list is shorter, the remaining pieceName
			// entries stay null.
			if(game.pieceAll < i+1)break;
			game.pieceName[i] = pieceNames[i];
		}
		//実績系
		game.sceneAchieveId = new string[game.story_all];
		for(int i=0;i<game.story_all;i++) {
			game.sceneAchieveId[i] = xmlDoc.SelectSingleNode("initData/achieveId/scene[@id='"+(i+1).ToString()+"']").InnerText;		
		}
		game.endAchieveId = new string[game.endAll];
		XmlNodeList xmlNL;
		xmlNL = xmlDoc.SelectNodes("initData/achieveId/end");
		foreach (XmlNode xn in xmlNL) {
			// End ids are 1-based and become array indices: an id outside 1..endAll throws, an
			// absent id leaves its slot null, and a repeated id keeps the last text.
			int num = int.Parse( ((XmlElement)xn).GetAttribute("id"))-1;
			game.endAchieveId[num] = xn.InnerText;
		}
		game.allClearAchieveId = xmlDoc.SelectSingleNode("initData/achieveId/all").InnerText;
		//リソース除去
		textAsset = null;
		// Dropping the reference lets UnloadUnusedAssets release the instantiated copy.
		Resources.UnloadUnusedAssets();
	}

	//=========================
	// @modification 2014.01.21
	// ◆ストーリーデータ読み込み
	// @arg {global}
	//=========================
	public void loadStoryData(){
		//---------------
		// xml読み込み
		//---------------
		int story_now = story.story_now;
		// The file name pads story_now to three digits, e.g. 7 gives "st007"; values of 1000 or
		// more are not truncated.
		string xmlFileName = "st" + String.Format("{0:000}", story_now);
		TextAsset textAsset = Instantiate(Resources.Load(xmlFileName, typeof(TextAsset))) as TextAsset;
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.ToString());
		XmlNode xmlNode;
		//---------------
		// ゲーム基本情報
		//---------------
		xmlNode = xmlDoc.SelectSingleNode("gameData/option");
		//ランク計算基本
		story.rankBase = new GlobalDataControl.STORY_BASE[game.story_all];//いっそ宣言時に数値を入れてみる
		// Base time, point and combo values are handed to data_control.setRankBase after rankBase
		// is sized by story_all.
		float _time = float.Parse(xmlNode.SelectSingleNode("baseRank/time").InnerText);
		int _point = int.Parse(xmlNode.SelectSingleNode("baseRank/point").InnerText);
		int _combo = int.Parse(xmlNode.SelectSingleNode("baseRank/combo").InnerText);
		data_control.setRankBase(_time,_point,_combo);
		//マルチエンディング後の飛び先
		story.nextno = new int[game.rankAll];
		for (int i=0;i<game.rankAll;i++) {
			// Per-rank next story numbers, read from rank ids 1 through rankAll.
			story.nextno[i]=int.Parse(xmlNode.SelectSingleNode("clearRank/rank[@id='"+(i+1).ToString()+"']").InnerText);
		}
		//直接ED
		story.endno = new int[game.rankAll];
		for (int i=0;i<game.rankAll;i++) {
			story.endno[i]=int.Parse(xmlNode.SelectSingleNode("endRank/rank[@id='"+(i+1).ToString()+"']").InnerText);
		}
		//EDに持ち越すアイテム
		story.get_list = new int[game.rankAll][];
		for (int i=0;i<game.rankAll;i++) {
			// Each rank holds a comma list of integers in a jagged array; an empty list throws on
			// int.Parse("").
			string[] str = xmlNode.SelectSingleNode("itemRank/rank[@id='"+(i+1).ToString()+"']").InnerText.Split(splitter);
			story.get_list[i] = new int[str.Length];
			for (int q=0;q<str.Length;q++) {
				story.get_list[i][q]=int.Parse(str[q]);
			}
		}
		//背景
		story.bg_id 	= (BACKGROUND)(int.Parse(xmlNode.SelectSingleNode("scene/bgId").InnerText));
		// Each layer's text is "light,alpha", stored as given, unlike item placements below which
		// convert percentages.
		XmlNodeList nodes = xmlNode.SelectNodes ("scene/layer");
		story.back = new GlobalDataControl.STORY_ITEM[nodes.Count];
		int count=0;
		foreach (XmlNode node in nodes) {
			float[] pieces = explode<float>(node.InnerText);
			story.back[count]=new GlobalDataControl.STORY_ITEM();
			story.back[count].id=int.Parse( ((XmlElement)node).GetAttribute("id"));
			story.back[count].light=pieces[0];
			story.back[count].alpha=pieces[1];
			count++;
		}
		//時間と場所
		story.place 	= xmlNode.SelectSingleNode("scene/place").InnerText;
		story.purpose	= xmlNode.SelectSingleNode("scene/purpose").InnerText;
		// Level is stored as a fraction, e.g. 75 becomes 0.75.
		story.level		= float.Parse(xmlNode.SelectSingleNode("scene/level").InnerText)/100;
		//---------------
		// ゲーム内容
		//---------------
		nodes = xmlDoc.SelectNodes ("gameData/storys/storyData[@id='f']/textData");
		story.mess = new GlobalDataControl.STORY_MESS[nodes.Count];
		count = 0;
		foreach (XmlNode node in nodes) {
			story.mess[count] = new GlobalDataControl.STORY_MESS();
			story.mess[count].ch_id 		= (CHARACTER)(int.Parse(node.SelectSingleNode("chId").InnerText));
			// Flags are true only when the text is exactly "1".
			story.mess[count].first_flag	= node.SelectSingleNode("firstFlag").InnerText=="1"?true:false;
			story.mess[count].stand_flag	= node.SelectSingleNode("standFlag").InnerText=="1"?true:false;
			story.mess[count].face_id 		= (FACE)(int.Parse(node.SelectSingleNode("faceNo").InnerText));
			story.mess[count].face_sub_id 	= (FACE)(int.Parse(node.SelectSingleNode("faceNoSub").InnerText));
			story.mess[count].direction 	= node.SelectSingleNode("dirFlag").InnerText=="1"?true:false;
			story.mess[count].ms_id 		= (CHARACTER)(int.Parse(node.SelectSingleNode("msId").InnerText));
			// Message text becomes one string per comma-separated line.
			story.mess[count].text 	        = explode<string>(node.SelectSingleNode("mess").InnerText);
			XmlNodeList imgList=node.SelectNodes("othImg");
			if (imgList != null && imgList.Count > 0){
				foreach (XmlNode img in imgList) {
					//画像ID
					int num = int.Parse( ((XmlElement)img).GetAttribute("id"));
					// Ids outside 0..2 are folded into slot 2, so several such entries overwrite
					// each other; form must have at least three slots.
					if (num < 0 || num > 2) {
						num = 2;
					}
					//画像データ
					string[] i = explode<string>(img.InnerText);
					story.mess[count].form[num] = new GlobalDataControl.STORY_ITEM();
					story.mess[count].form[num].id 		= (int)story.mess[count].ch_id;
					story.mess[count].form[num].light	= float.Parse(i[2])/100;
					story.mess[count].form[num].alpha	= 1.0f - float.Parse(i[3])/100;
					story.mess[count].form[num].x		= float.Parse(i[4]);
					story.mess[count].form[num].y		= float.Parse(i[5]);
					story.mess[count].form[num].z		= image_control.getLayerZPosPiece (int.Parse (i [1]));
					story.mess[count].form[num].scl_x	= image_control.getLayerScalePiece(int.Parse(i[0]));
					story.mess[count].form[num].scl_y	= image_control.getLayerScalePiece(int.Parse(i[0]));
					story.mess[count].form[num].scl_z	= 1.0f;
					story.mess[count].form[num].rot_x	= float.Parse (i [6]);
					story.mess[count].form[num].rot_y	= float.Parse (i [7]);
					story.mess[count].form[num].rot_z	= float.Parse (i [8]);					
				}
			}
			count ++;
		}
		//---------------
		// ゲームパズル
		//---------------
		//パズルパターン
		xmlNode = xmlDoc.SelectSingleNode ("gameData/storys/storyData[@id='q']");
		// Picks a pattern id uniformly from 1 to the number of child nodes, e.g. three children
		// give 1, 2 or 3, so patterns must be numbered consecutively from 1.
		int range = xmlNode.ChildNodes.Count;
		int ptn = UnityEngine.Random.Range (0, range)+1;
		xmlNode = xmlNode.SelectSingleNode ("pattern[@id='" + ptn.ToString () + "']");
		//各パズル
		nodes = xmlNode.SelectNodes ("item");
		story.item = new GlobalDataControl.STORY_ITEM[nodes.Count];
		string searchStr = xmlNode.SelectSingleNode ("search").InnerText;
		string[] search = explode<string> (searchStr);
		string otherStr = string.Empty;
		count = 0;
		foreach (XmlNode node in nodes) {
			string[] i = explode<string>(node.InnerText);
			story.item[count] = new GlobalDataControl.STORY_ITEM();
			// The id stays a string for matching against search ids, so "01" and "1" count as
			// different.
			string val = ((XmlElement)node).GetAttribute("id");
			story.item[count].id 		= int.Parse(val);
			//検索されていないものを抜き出し
			if(!this.compare<string>(ref search, ref val)){
				if(otherStr != string.Empty){
					otherStr +=",";
				}
				otherStr+=val;
			}
			//トランスフォーム
			story.item[count].light	= float.Parse(i[2])/100;
			story.item[count].alpha	= 1.0f - float.Parse(i[3])/100;
			story.item[count].x		= float.Parse(i[4]);
			story.item[count].y		= float.Parse(i[5]);
			story.item[count].z		= image_control.getLayerZPosPiece (int.Parse (i [1]));
			story.item[count].scl_x	= image_control.getLayerScalePiece(int.Parse(i[0]));
			story.item[count].scl_y	= image_control.getLayerScalePiece(int.Parse(i[0]));
			story.item[count].scl_z	= 1.0f;
			story.item[count].rot_x	= float.Parse (i [6]);
			story.item[count].rot_y	= float.Parse (i [7]);
			story.item[count].rot_z	= float.Parse (i [8]);
			count ++;
		}
		//検索回数分ロール
		int roll_count = int.Parse (xmlNode.SelectSingleNode ("searchMin").InnerText);
		int clear_count   = int.Parse (xmlNode.SelectSingleNode ("searchMax").InnerText);
		// Rounds are total picks divided by picks per round, rounded up: searchMax 7 and searchMin
		// 3 give 3 rounds.
		story.round_all   = Mathf.CeilToInt((float)clear_count/roll_count);
		story.round_now   = 1;
		//ノイズのシェイク
		string[] otherNo = explode<string> (otherStr);
		this.shuffle<string>(ref otherNo);
		//lastDataセット
		string lastStr = searchStr;
		// Pads the search ids with shuffled fillers up to clear_count. This needs at least
		// clear_count minus the search count non-search items, or indexing throws. If otherStr is
		// empty, explode yields one empty id.
		for(int i=0;i<clear_count-search.Length;i++){
			lastStr+= ","+otherNo[i];
		}
		// Search ids plus fillers are parsed to integers and shuffled, so search ids can fall into
		// any round; every id must be numeric.
		int[] lastData = explode<int>(lastStr);
		this.shuffle<int>(ref lastData);
		//１～３回のシャッフル用意
		story.search_list = new int[story.round_all][];
		int[][] tmpData = new int[story.round_all][];
		for( int i=0;i<story.round_all;i++){
			// The last round holds only the remainder: with 7 total and 3 per round, rounds get 3,
			// 3 and 1 entries, and the inner loop stops at index 7. An exact fit such as 6 and 3
			// gives two full rounds.
			if((i+1)*roll_count>=clear_count){
				tmpData[i] = new int[clear_count-i*roll_count];
			}else{
				tmpData[i] = new int[roll_count];
			}
			for(int j=0;j<roll_count;j++){
				int num = i*roll_count+j;
				if(num+1>clear_count)break;
				tmpData[i][j] = lastData[num];
			}
		}
		//数値のシェイク
		for (int k=0; k<story.round_all; k++) {
			int rnd_num = -1;
			for (int i=0; i<story.round_all*2; i++) {
				rnd_num = UnityEngine.Random.Range(0, story.round_all);
				if(tmpData[rnd_num]!=null){
					break;
				}else{
					rnd_num=-1;
				}
			}
			//念のため
			if(rnd_num < 0){
				for(int i=0;i<story.round_all;i++){
					if(tmpData[i]!=null){
						rnd_num = i;
						break;
					}
				}
			}
			story.search_list[k] = new int [tmpData[rnd_num].Length];
			for(int i=0;i<tmpData[rnd_num].Length;i++){
				story.search_list[k][i] = tmpData[rnd_num][i];
			}
			tmpData[rnd_num]=null;
		}
		//補助画像
		story.back_img = null;
		if (xmlNode.SelectSingleNode ("othImg") != null) {
			story.back_img = new GlobalDataControl.STORY_ITEM();
			string[] i2 = explode<string> (xmlNode.SelectSingleNode ("othImg").InnerText);
			story.back_img.id        = int.Parse (((XmlElement)xmlNode.SelectSingleNode ("othImg")).GetAttribute ("id"));
			story.back_img.light	= float.Parse (i2 [2])/100;
			story.back_img.alpha	= 1.0f - float.Parse (i2 [3])/100;
			story.back_img.x		= float.Parse (i2 [4]);
			story.back_img.y		= float.Parse (i2 [5]);
			story.back_img.z		= image_control.getLayerZPosPiece (int.Parse (i2 [1]));
			story.back_img.scl_x	= image_control.getLayerScalePiece(int.Parse(i2[0]));
			story.back_img.scl_y	= image_control.getLayerScalePiece(int.Parse(i2[0]));
			story.back_img.scl_z	= 1.0f;
			story.back_img.rot_x	= float.Parse (i2 [6]);
			story.back_img.rot_y	= float.Parse (i2 [7]);
			story.back_img.rot_z	= float.Parse (i2 [8]);
		}
		//リソース除去
		textAsset = null;
		Resources.UnloadUnusedAssets();
	}
	
	//=========================
	// @modification 2014.01.28
	// ◆オープニングデータ読み込み
	// @arg {global}
	//=========================
	public void loadOpeningData(){
		//---------------
		// xml読み込み
		//---------------
		int story_now = game.opening;
		// Uses game.opening from loadGameData, padded like story files, e.g. 1 gives "op001". Only
		// background, place and messages are replaced; other story fields keep earlier values.
		string xmlFileName = "op" + String.Format("{0:000}", story_now);
		TextAsset textAsset = Instantiate(Resources.Load(xmlFileName, typeof(TextAsset))) as TextAsset;
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.ToString());
		XmlNode xmlNode;
		//---------------
		// ゲーム基本情報
		//---------------
		xmlNode = xmlDoc.SelectSingleNode("gameData/option");
		//背景
		story.bg_id 	= (BACKGROUND)(int.Parse(xmlNode.SelectSingleNode("scene/bgId").InnerText));
		//時間と場所
		story.place 	= xmlNode.SelectSingleNode("scene/place").InnerText;
		//---------------
		// ゲーム内容
		//---------------
		XmlNodeList nodes = xmlDoc.SelectNodes ("gameData/storys/storyData[@id='f']/textData");
		story.mess = new GlobalDataControl.STORY_MESS[nodes.Count];
		int count = 0;
		foreach (XmlNode node in nodes) {
			story.mess[count] = new GlobalDataControl.STORY_MESS();
			story.mess[count].ch_id 		= (CHARACTER)(int.Parse(node.SelectSingleNode("chId").InnerText));
			story.mess[count].first_flag	= node.SelectSingleNode("firstFlag").InnerText=="1"?true:false;
			story.mess[count].stand_flag	= node.SelectSingleNode("standFlag").InnerText=="1"?true:false;
			story.mess[count].face_id 		= (FACE)(int.Parse(node.SelectSingleNode("faceNo").InnerText));
			story.mess[count].face_sub_id 	= (FACE)(int.Parse(node.SelectSingleNode("faceNoSub").InnerText));
			story.mess[count].direction 	= node.SelectSingleNode("dirFlag").InnerText=="1"?true:false;
			story.mess[count].ms_id 		= (CHARACTER)(int.Parse(node.SelectSingleNode("msId").InnerText));
			// A plain split gives the same array as explode<string> would.
			story.mess[count].text 	        = node.SelectSingleNode("mess").InnerText.Split(splitter);
			XmlNodeList imgList=node.SelectNodes("othImg");
			if (imgList != null && imgList.Count > 0){
				foreach (XmlNode img in imgList) {
					//画像ID
					int num = int.Parse( ((XmlElement)img).GetAttribute("id"));
					// Same slot folding and nine-field format as in loadStoryData.
					if (num < 0 || num > 2) {
						num = 2;
					}
					//画像データ
					string[] i = explode<string>(img.InnerText);
					story.mess[count].form[num] = new GlobalDataControl.STORY_ITEM();
					story.mess[count].form[num].id 		= (int)story.mess[count].ch_id;
					story.mess[count].form[num].light	= float.Parse(i[2])/100;
					story.mess[count].form[num].alpha	= 1.0f - float.Parse(i[3])/100;
					story.mess[count].form[num].x		= float.Parse(i[4]);
					story.mess[count].form[num].y		= float.Parse(i[5]);
					story.mess[count].form[num].z		= image_control.getLayerZPosPiece (int.Parse (i [1]));
					story.mess[count].form[num].scl_x	= image_control.getLayerScalePiece(int.Parse(i[0]));
					story.mess[count].form[num].scl_y	= image_control.getLayerScalePiece(int.Parse(i[0]));
					story.mess[count].form[num].scl_z	= 1.0f;
					story.mess[count].form[num].rot_x	= float.Parse (i [6]);
					story.mess[count].form[num].rot_y	= float.Parse (i [7]);
					story.mess[count].form[num].rot_z	= float.Parse (i [8]);					
				}
			}
			count ++;
		}
		//リソース除去
		textAsset = null;
		Resources.UnloadUnusedAssets();
	}

	//=========================
	// @modification 2014.06.26
	// ◆EDデータ読み込み
	// @arg {global}
	//=========================
	public void loadEndingData(){
		//---------------
		// xml読み込み
		//---------------
		int story_now = story.ending;
		// Ending number comes from story.ending, e.g. 2 gives "ed002".
		string xmlFileName = "ed" + String.Format("{0:000}", story_now);
		TextAsset textAsset = Instantiate(Resources.Load(xmlFileName, typeof(TextAsset))) as TextAsset;
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(textAsset.ToString());
		XmlNode xmlNode;
		//---------------
		// ゲーム基本情報
		//---------------
		xmlNode = xmlDoc.SelectSingleNode("gameData/option");
		//背景
		story.bg_id 	= (BACKGROUND)(int.Parse(xmlNode.SelectSingleNode("scene/bgId").InnerText));
		//時間と場所
		story.place 	= xmlNode.SelectSingleNode("scene/place").InnerText;
		//追加アチーブメント初期化
		story.clearAddMess = new string[story.clearAddMess.Length];
		for (int i=0;i<story.clearAddMess.Length;i++) {
			story.clearAddMess[i]= string.Empty;
		}
		XmlNodeList xmlNL;
		xmlNL = xmlNode.SelectNodes("clrAddMess");
		if (xmlNL != null && xmlNL.Count > 0){
			foreach (XmlNode xn in xmlNL) {
				//追加アチーブメントセット
				int num = int.Parse( ((XmlElement)xn).GetAttribute("id"))-1;
				switch(num){
				case 0:
				case 1:
					story.clearAddMess[num] = xn.InnerText;
					break;
				}
			}
		}
		//---------------
		// ゲーム内容
		//---------------
		XmlNodeList nodes = xmlDoc.SelectNodes ("gameData/storys/storyData[@id='f']/textData");
		// Message parsing matches the opening loader exactly.
		story.mess = new GlobalDataControl.STORY_MESS[nodes.Count];
		int count = 0;
		foreach (XmlNode node in nodes) {
			story.mess[count] = new GlobalDataControl.STORY_MESS();
			story.mess[count].ch_id 		= (CHARACTER)(int.Parse(node.SelectSingleNode("chId").InnerText));
			story.mess[count].first_flag	= node.SelectSingleNode("firstFlag").InnerText=="1"?true:false;
			story.mess[count].stand_flag	= node.SelectSingleNode("standFlag").InnerText=="1"?true:false;
			story.mess[count].face_id 		= (FACE)(int.Parse(node.SelectSingleNode("faceNo").InnerText));
			story.mess[count].face_sub_id 	= (FACE)(int.Parse(node.SelectSingleNode("faceNoSub").InnerText));
			story.mess[count].direction 	= node.SelectSingleNode("dirFlag").InnerText=="1"?true:false;
			story.mess[count].ms_id 		= (CHARACTER)(int.Parse(node.SelectSingleNode("msId").InnerText));
			story.mess[count].text 	        = node.SelectSingleNode("mess").InnerText.Split(splitter);
			XmlNodeList imgList=node.SelectNodes("othImg");
			if (imgList != null && imgList.Count > 0){
				foreach (XmlNode img in imgList) {
					//画像ID
					int num = int.Parse( ((XmlElement)img).GetAttribute("id"));
					if (num < 0 || num > 2) {
						num = 2;
					}
					//画像データ
					string[] i = explode<string>(img.InnerText);
					story.mess[count].form[num] = new GlobalDataControl.STORY_ITEM();
					story.mess[count].form[num].id 		= (int)story.mess[count].ch_id;
					story.mess[count].form[num].light	= float.Parse(i[2])/100;
					story.mess[count].form[num].alpha	= 1.0f - float.Parse(i[3])/100;
					story.mess[count].form[num].x		= float.Parse(i[4]);
					story.mess[count].form[num].y		= float.Parse(i[5]);
					story.mess[count].form[num].z		= image_control.getLayerZPosPiece (int.Parse (i [1]));
					story.mess[count].form[num].scl_x	= image_control.getLayerScalePiece(int.Parse(i[0]));
					story.mess[count].form[num].scl_y	= image_control.getLayerScalePiece(int.Parse(i[0]));
					story.mess[count].form[num].scl_z	= 1.0f;
					story.mess[count].form[num].rot_x	= float.Parse (i [6]);
					story.mess[count].form[num].rot_y	= float.Parse (i [7]);
					story.mess[count].form[num].rot_z	= float.Parse (i [8]);					
				}
			}
			count ++;
		}
		//リソース除去
		textAsset = null;
		Resources.UnloadUnusedAssets();
	}
}
