/*
 * Fills the story text box from GlobalDataControl.story and types its pages out. Awake finds the
 * tagged GlobalDataControl object and the box's named children once. setMessage must run before
 * any paging, since it takes page_max from story.mess and draws the background layers and the
 * place name. viewMessage turns a SCROLL command into a target page for viewPage, which sets the
 * speaker, stand, face, forms and wrapped text; Update then reveals that text over the following
 * frames. A page_now of 0 means no page is shown yet.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Story text box. setMessage takes story.mess as its pages and shows the scene; viewMessage pages
/// through them and types a page out one character each DISPLAY_SPEED seconds. Pages are 1-based;
/// page_limit is the furthest page shown.
/// </summary>
public class MessageControl : MonoBehaviour {
	public enum SCROLL{
		PLAY,		// 次のページを文字送りで表示
		SPEED,		// 表示中のページを全部表示
		FIRST,		// 最初のページ
		PREV,		// 前のページ
		NEXT,		// 次のページ
		LAST,		// 最後のページ
	}

	// 1行の文字数
	public static int LINE_MAX = 16;
	// 1文字の表示間隔(秒)
	public static float DISPLAY_SPEED = 0.05f;

	// コントローラのインスタンス取得
	private GlobalDataControl	data_control;
	private ImageControl		image_control;

	// 表示オブジェクト
	private TextMesh		place_text;
	private TextMesh		name_text;
	private TextMesh		mess_text;
	private SpriteRenderer	stand;
	private SpriteRenderer	face;
	private SpriteRenderer[]	layers = new SpriteRenderer[5];
	private SpriteRenderer[]	forms = new SpriteRenderer[3];

	// 文字送り
	private bool	preview = false;
	private string	view_text = string.Empty;
	private int		view_count;
	private float	step_timer;

#region プロパティ
	public int page_now{ get; private set; }
	public int page_max{ get; private set; }
	public int page_limit{ get; private set; }
	public bool is_finish{ get; private set; }

	public bool is_next{
		get{
			return page_now < page_max;
		}
	}

	public bool is_log{
		get{
			return page_now < page_limit;
		}
	}
#endregion

	void Awake(){
		// An object tagged GlobalDataControl must exist when this box wakes; without one this line
		// throws.
		data_control = GameObject.FindGameObjectWithTag("GlobalDataControl").GetComponent<GlobalDataControl>();
		image_control = data_control.GetComponent<ImageControl>();

		place_text = transform.FindChild("place").GetComponent<TextMesh>();
		name_text = transform.FindChild("name").GetComponent<TextMesh>();
		mess_text = transform.FindChild("text").GetComponent<TextMesh>();
		stand = transform.FindChild("stand").GetComponent<SpriteRenderer>();
		face = transform.FindChild("face").GetComponent<SpriteRenderer>();
		for (int i = 0; i < layers.Length; i++){
			layers[i] = transform.FindChild("layer" + i).GetComponent<SpriteRenderer>();
		}
		for (int i = 0; i < forms.Length; i++){
			forms[i] = transform.FindChild("form" + i).GetComponent<SpriteRenderer>();
		}
	}

	void Update(){
		// 文字送り
		if (is_finish || page_now < 1){
			// Nothing is typed before page 1 is shown or once the page is complete.
			return;
		}
		step_timer += Time.deltaTime;
		// A long frame reveals several characters at once and keeps the remainder: with deltaTime
		// 0.12 and DISPLAY_SPEED 0.05, two characters appear and 0.02 s carries over to the next
		// frame.
		while (step_timer >= DISPLAY_SPEED && view_count < view_text.Length){
			step_timer -= DISPLAY_SPEED;
			view_count++;
		}
		mess_text.text = view_text.Substring(0, view_count);
		is_finish = (view_count >= view_text.Length);
	}

	// 文字列を区切り文字で分割し、1行lineMax文字で改行して連結する
	public static string messageCat(string text, string[] separator, string br, int lineMax){
		// Each piece is cut into lineMax-long chunks, so "abcdefghij" with lineMax 4 gives "abcd",
		// "efgh" and "ij". The do-while keeps an empty piece as one empty line, and lineMax must
		// be positive or pos never advances.
		List<string> lines = new List<string>();
		foreach (string piece in text.Split(separator, System.StringSplitOptions.None)){
			int pos = 0;
			do{
				lines.Add(piece.Substring(pos, System.Math.Min(lineMax, piece.Length - pos)));
				pos += lineMax;
			}while (pos < piece.Length);
		}
		return string.Join(br, lines.ToArray());
	}

	// メッセージの設定
	public void setMessage(bool preview, bool init){
		this.preview = preview;
		// This is read on every call, not just on init, so a refreshed story changes how far
		// paging can go.
		page_max = data_control.story.mess.Length;
		if (init){
			// 1ページ目の前から開始
			page_now = 0;
			page_limit = 0;
			is_finish = false;
			name_text.text = string.Empty;
			mess_text.text = string.Empty;
			setImage(stand, null);
			setImage(face, null);
			foreach (SpriteRenderer form in forms){
				setImage(form, null);
			}
		}

		// 背景と場面
		BACKGROUND bg_id = data_control.story.bg_id;
		int layer_cnt = image_control.getBGLayerCount(bg_id);
		for (int i = 0; i < layers.Length; i++){
			setImage(layers[i], (i < layer_cnt) ? image_control.getBGLayer(bg_id, LAYER.LAYER0 + i) : null);
		}
		place_text.text = data_control.story.place;
	}

	// ページ送り
	public void viewMessage(SCROLL scroll){
		// プレビュー時は最後まで、それ以外は表示済みのページまで
		int last = preview ? page_max : page_limit;
		switch(scroll){
		case SCROLL.PLAY:
			// PLAY is not held to last, so it can step past page_limit; this is how new pages are
			// reached, and viewPage drops a page beyond page_max.
			viewPage(page_now + 1, false);
			break;
		case SCROLL.SPEED:
			viewPage(page_now, true);
			break;
		case SCROLL.FIRST:
			viewPage(1, true);
			break;
		case SCROLL.PREV:
			// At page 1 this asks for page 0, which viewPage ignores.
			viewPage(page_now - 1, true);
			break;
		case SCROLL.NEXT:
			if (page_now < last){
				viewPage(page_now + 1, true);
			}
			break;
		case SCROLL.LAST:
			viewPage(last, true);
			break;
		}
	}

	// 1ページ分の表示 whole:全文を一度に表示
	private void viewPage(int page, bool whole){
		if (page < 1 || page > page_max){
			return;
		}
		page_now = page;
		// page_limit only rises, so going back never shrinks the pages that NEXT and LAST may
		// reach outside preview.
		if (page_limit < page_now){
			page_limit = page_now;
		}
		GlobalDataControl.STORY_MESS mess = data_control.story.mess[page - 1];

		// 話者
		string[] names = mess.first_flag ? data_control.gameInit.firstNames : data_control.gameInit.names;
		int ms_id = (int)mess.ms_id;
		// An ms_id outside the chosen name list leaves the speaker blank.
		name_text.text = (ms_id >= 0 && ms_id < names.Length) ? names[ms_id] : string.Empty;

		// 立ち絵と表情
		setImage(stand, mess.stand_flag ? image_control.getCHStand(mess.ch_id) : null);
		// direction mirrors the stand through a negative x scale.
		stand.transform.localScale = new Vector3(mess.direction ? -1f : 1f, 1f, 1f);
		setImage(face, (mess.face_id != FACE.NONE) ? image_control.getCHFace(mess.ch_id, mess.face_id) : null);

		// フォーム
		for (int i = 0; i < forms.Length; i++){
			GlobalDataControl.STORY_ITEM item = mess.form[i];
			setImage(forms[i], (item != null) ? image_control.getCHStand((CHARACTER)item.id) : null);
			if (item == null){
				continue;
			}
			forms[i].transform.position = new Vector3(item.x, item.y, item.z);
			forms[i].transform.rotation = Quaternion.Euler(new Vector3(item.rot_x, item.rot_y, item.rot_z));
			forms[i].transform.localScale = new Vector3(item.scl_x, item.scl_y, item.scl_z);
			// light is used as one grey level for red, green and blue together, and alpha is
			// applied as given.
			forms[i].color = new Color(item.light, item.light, item.light, item.alpha);
		}

		// メッセージ
		string[] br = { "\n" };
		// Page lines are joined, split again on newlines and rewrapped at LINE_MAX, so a
		// 20-character line shows as 16 characters and then 4.
		view_text = messageCat(string.Join("\n", mess.text), br, "\n", LINE_MAX);
		view_count = whole ? view_text.Length : 0;
		step_timer = 0f;
		// With whole set, the full page appears at once and is marked finished; otherwise Update
		// types it from the first character.
		is_finish = whole;
		mess_text.text = view_text.Substring(0, view_count);
	}

	private void setImage(SpriteRenderer image, Sprite sprite){
		image.sprite = sprite;
		// A null sprite hides the whole object, not just its sprite.
		image.gameObject.SetActive(sprite != null);
	}
}
