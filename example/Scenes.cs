// The scenes and prefabs that the Unity editor would hold, built in code with the objects, names,
// tags, components and fields that the scripts look up. Art and sound are blank placeholders
// named after what they stand for.
using System.Linq;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Prefabs shared by the scene builders. Engine.Reset forgets every object, so these are filled
	/// again on each Register call.
	/// </summary>
	static GameObject popUpWindow, total, globalData, gameCenter, effect01, effect02, effect03;

	public static void Register()
	{
		// Prefabs come first, because scene builders and later prefabs hand on these fields.
		BuildPrefabs();
		Engine.AddScene("Load", Load);
		Engine.AddScene("Title", Title);
		// Scene names and builder names differ: "Game0" runs Story, "Game1" runs Stage and "Game2"
		// runs Final. A name not added here makes Engine throw when that level loads.
		Engine.AddScene("Game0", Story);
		Engine.AddScene("Game1", Stage);
		Engine.AddScene("Game2", Final);
		Engine.AddScene("Place", Place);
	}

	// ---- helpers ----

	static GameObject Obj(string name, GameObject parent, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		// A null parent leaves the object at the root. Player.Screen walks from root objects, and
		// a level load destroys the root objects that are not kept.
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static GameObject Image(string name, GameObject parent, string sprite, float x = 0f, float y = 0f)
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<SpriteRenderer>().sprite = Art(sprite);
		return go;
	}

	static GameObject Text(string name, GameObject parent, string text, float x = 0f, float y = 0f)
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<TextMesh>().text = text;
		return go;
	}

	static GameObject Button(string name, GameObject parent, float x, float y, string sprite = null)
	{
		// With no sprite given, the name minus "Button" picks the art: "startButton" gives
		// "button_start".
		GameObject go = Image(name, parent, sprite ?? "button_" + name.Replace("Button", ""), x, y);
		// Player.Find needs this collider before it will tap the object, and Player.Screen marks
		// it "(tap)".
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<ButtonControl>();
		return go;
	}

	static GameObject Share(GameObject parent, float y)
	{
		GameObject share = Obj("Share", parent, 0f, y);
		foreach (string name in new[] { "facebook", "twitter", "line" })
		{
			// facebook sits at x -1.5, twitter at 0 and line at 1.5, and each icon gets the same y
			// as the Share group.
			GameObject go = Image(name, share, "share_" + name, name == "facebook" ? -1.5f : (name == "twitter" ? 0f : 1.5f), y);
			go.AddComponent<BoxCollider2D>();
			// Every share icon gets the popup prefab, so popUpWindow must already be built when
			// Share runs, as it is for Total and Option.
			go.AddComponent<ShareControl>().PopUpWindow_prefab = popUpWindow;
		}
		return share;
	}

	static void Camera()
	{
		// Player.Pointer finds the camera by this tag to turn an object's world position into a
		// screen point, so every scene builder calls this first; it sits at z -10.
		GameObject camera = Obj("Main Camera", null, 0f, 0f, -10f);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
	}

	/// <summary>
	/// Placeholder assets carry only a name, which is what Player.Screen prints in brackets.
	/// </summary>
	static Sprite Art(string name) { return new Sprite { name = name }; }
	static AudioClip Sound(string name) { return new AudioClip { name = name }; }

	// ---- prefabs ----

	static void BuildPrefabs()
	{
		// Built first because Total, GameCenter and OptionController all hand it on.
		// PopUpControl.setPopUp looks up "mess", "yes", "no" and each button's "label" by these
		// exact names, and it needs the ButtonControl that Button adds.
		popUpWindow = Engine.Prefab("PopUpWindow", go => {
			go.AddComponent<PopUpControl>();
			Image("window", go, "popup_window");
			Text("mess", go, "", 0f, 0.8f);
			Text("label", Button("yes", go, 1.2f, -0.8f, "popup_yes"), "");
			Text("label", Button("no", go, -1.2f, -0.8f, "popup_no"), "");
		});
		total = Engine.Prefab("Total", go => {
			GameObject text = Obj("Text", go);
			string[] names = { "title", "rank", "time", "score", "combo", "mess", "touch" };
			// Seven lines under Text, spaced one unit apart from y 3.5 for "title" down to -2.5
			// for "touch". "touch" is the only line with starting text.
			for (int i = 0; i < names.Length; i++) Text(names[i], text, names[i] == "touch" ? ">> NEXT" : "", 0f, 3.5f - i);
			Button("filter", go, 0f, 0f, "total_filter");
			Image("character", go, "total_character", -1.8f, -2f);
			GameObject objects = Obj("Objects", go);
			// obj1 to obj3 sit at x -1, 0 and 1 and start hidden.
			for (int i = 1; i <= 3; i++) Image("obj" + i, objects, "total_obj", i - 2f, -3f).SetActive(false);
			Share(go, -4.2f);
			Image("list", Image("Background", go, "total_background"), "total_list");
		});
		effect01 = Engine.Prefab("Effect01", go => { go.AddComponent<SpriteRenderer>().sprite = Art("effect_touch"); go.AddComponent<Effect_01>(); });
		effect02 = Engine.Prefab("Effect02", go => {
			go.AddComponent<TextMesh>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<ShaderWithZ>();
			go.AddComponent<Effect_02>();
		});
		effect03 = Engine.Prefab("Effect03", go => { go.AddComponent<ParticleSystem>(); go.AddComponent<Effect_03>(); });
		gameCenter = Engine.Prefab("GameCenter", go => go.AddComponent<GameCenterControl>().PopUpWindow_prefab = popUpWindow);

		// These three prefabs are held only in local variables and reach the game through
		// GlobalDataControl's and AdListener's fields.
		GameObject fade = Engine.Prefab("FadeManager", go => { go.AddComponent<MeshRenderer>(); go.AddComponent<FadeManager>(); });
		GameObject observer = Engine.Prefab("AdBannerObserver", go => go.AddComponent<AdBannerObserver>());
		GameObject adBanner = Engine.Prefab("AdBanner", go => {
			go.AddComponent<MeshRenderer>();
			go.AddComponent<AdListener>().AdbannerObserver_prefab = observer;
		});
		GameObject option = Engine.Prefab("OptionController", Option);
		globalData = Engine.Prefab("GlobalDataControl", go => {
			// MessageControl.Awake and Player.Screen find this object at run time by its tag.
			go.tag = "GlobalDataControl";
			GlobalDataControl data = go.AddComponent<GlobalDataControl>();
			data.fadeCtrl_prefab = fade;
			data.OpCtrl_prefab = option;
			data.AdBanner_prefab = adBanner;
			go.AddComponent<RankManager>();
			SoundManager sound = go.AddComponent<SoundManager>();
			// Each array holds six clips. The first four are named from the SOUND_BGM or SOUND_SE
			// value in lower case and the last two from the index alone, so i = 5 gives "bgm_5"
			// and "se_5".
			sound.BGM = Enumerable.Range(0, 6).Select(i => Sound("bgm_" + (i < 4 ? ((SOUND_BGM)i).ToString().ToLower() : i.ToString()))).ToArray();
			sound.SE = Enumerable.Range(0, 6).Select(i => Sound("se_" + (i < 4 ? ((SOUND_SE)i).ToString().ToLower() : i.ToString()))).ToArray();
			sound.Voice = new AudioClip[0];
			go.AddComponent<DataLoadManager>();
			ImageControl image = go.AddComponent<ImageControl>();
			image.stands = Enumerable.Range(0, 4).Select(c => Art("stand_" + (CHARACTER)c)).ToArray();
			// Eighteen faces, grouped by character with six faces each: i = 7 gives character 1
			// with face 1, and i = 12 gives character 2 with face 0.
			image.faces = Enumerable.Range(0, 3 * 6).Select(i => Art("face_" + (CHARACTER)(i / 6) + "_" + (FACE)(i % 6))).ToArray();
			// Fifty slots, five per background. Only layers 0 and 1 get art and layers 2 to 4 stay
			// null, so i = 6 is "bg1_layer1" and i = 8 is null.
			image.backs = Enumerable.Range(0, 10 * 5).Select(i => i % 5 < 2 ? Art("bg" + i / 5 + "_layer" + i % 5) : null).ToArray();
			// p000 to p199. Piece names its objects with the same format, so a placed piece and
			// its art share one name.
			image.pieces = Enumerable.Range(0, 200).Select(i => Art(string.Format("p{0:000}", i))).ToArray();
		});
	}

	static void Option(GameObject go)
	{
		OptionControl option = go.AddComponent<OptionControl>();
		option.backGround = Image("background", go, "option_background");
		// Four texts half a unit apart, from y 2.5 for clearCount down to 1.0 for highScore, in
		// array order.
		option.point = new[] { "clearCount", "achievement", "highCombo", "highScore" }.Select((n, i) => Text(n, go, "", 0f, 2.5f - 0.5f * i)).ToArray();
		option.sound_status = Text("soundStatus", go, "", 1.5f, 3.5f);
		option.soundButton = Button("soundButton", go, 0f, 3.5f);
		option.achvButton = Button("achvButton", go, 0f, 0f);
		option.achvLabel = Text("achvLabel", go, "実績", 1.5f, 0f);
		option.gameCButton = Button("gameCButton", go, 0f, 0f, "button_gamecenter");
		option.gameCLabel = Text("gameCLabel", go, "", 0f, -0.6f);
		option.gameCStatus = Text("gameCStatus", go, "", 1.5f, 0f);
		option.gameCImage = new[] { Art("gamecenter"), Art("googleplus"), Art("gamecircle") };
		option.share_control = Share(go, -1.5f);
		option.homeButton = Button("homeButton", go, -1.5f, -2.5f);
		option.initButton = Button("initButton", go, 0f, -2.5f);
		option.exitButton = Button("exitButton", go, 1.5f, -2.5f);
		option.backButton = Button("backButton", go, 0f, -3.8f);
		option.PopUpWindow_prefab = popUpWindow;
	}

	// ---- scenes ----

	static void Load()
	{
		Camera();
		GameObject root = Obj("Load", null);
		LoadControl load = root.AddComponent<LoadControl>();
		load.text1 = Text("text1", root, "Now Loading", -0.5f, 0f);
		load.text2 = Text("text2", root, "", 1.5f, 0f);
		// In the shown builders, only the Load scene is handed the GlobalDataControl and
		// GameCenter prefabs.
		load.gblDtCtrl_prefab = globalData;
		load.GameCentCtrl_prefab = gameCenter;
	}

	static void Title()
	{
		Camera();
		GameObject root = Obj("Title", null);
		Image("logo", root, "title_logo", 0f, 2f);
		// The controller lives on its own child, while its buttons are children of the Title root.
		// Player can tap them as "startButton" or "Title/startButton".
		TitleSceneControl title = Obj("TitleScene", root).AddComponent<TitleSceneControl>();
		title.startButton = Button("startButton", root, 0f, -1.5f);
		title.optionButton = Button("optionButton", root, 2f, -4f);
	}

	static void Story()
	{
		Camera();
		GameObject root = Obj("Story", null);
		// MessageControl.Awake looks up place, name, text, stand, face, layer0 to layer4 and form0
		// to form2 as direct children of this box, so these names and this nesting must match it.
		GameObject box = Obj("MessageBox", root);
		box.AddComponent<MessageControl>();
		Text("place", box, "", -1.5f, 4f);
		// Background layers step from z 20 for layer0 down to z 12 for layer4. stand at 5 and face
		// at 4 sit nearer the camera's -10 than any layer.
		for (int i = 0; i < 5; i++) Obj("layer" + i, box, 0f, 0f, 20f - 2f * i).AddComponent<SpriteRenderer>();
		Obj("stand", box, 0f, 0f, 5f).AddComponent<SpriteRenderer>();
		Obj("face", box, 0f, 1.5f, 4f).AddComponent<SpriteRenderer>();
		for (int i = 0; i < 3; i++) Obj("form" + i, box).AddComponent<SpriteRenderer>();
		Text("name", box, "", -2f, -1.8f);
		Text("text", box, "", -2f, -2.3f);
		StoryScroll scroll = Obj("StoryScroll", root).AddComponent<StoryScroll>();
		scroll.firstButton = Button("firstButton", root, -2f, -4.3f);
		scroll.prevButton = Button("prevButton", root, -1f, -4.3f);
		scroll.playButton = Button("playButton", root, 0f, -4.3f);
		scroll.nextButton = Button("nextButton", root, 1f, -4.3f);
		scroll.lastButton = Button("lastButton", root, 2f, -4.3f);
		scroll.optionButton = Button("optionButton", root, 2.2f, 4.5f);
	}

	static void Stage()
	{
		Camera();
		GameObject root = Obj("Game", null);
		GameObject controller = Obj("GameController", root);
		controller.tag = "GameController";
		GameControl game = controller.AddComponent<GameControl>();
		game.backGround = Enumerable.Range(0, 5).Select(i => Obj("bgLayer" + i, root, 0f, 0f, 20f - 2f * i)).ToArray();
		// The five layers get empty renderers and start hidden.
		foreach (GameObject layer in game.backGround) { layer.AddComponent<SpriteRenderer>(); layer.SetActive(false); }
		game.totalPrefab = total;
		PlayControl play = Obj("PlayController", root).AddComponent<PlayControl>();
		play.effe01_prefab = effect01;
		play.effe02_prefab = effect02;
		play.effe03_prefab = effect03;
		// The stage's tap area is a Button named "background" under PlayController, showing
		// stage_background art.
		play.backGround = Button("background", play.gameObject, 0f, 0f, "stage_background");
		GameObject window = Obj("Window", root);
		GameObject counter = Obj("Counter", window, 0f, 4.5f);
		counter.AddComponent<ScoreControl>();
		counter.AddComponent<ComboControl>();
		counter.AddComponent<TimeControl>();
		Text("pintTxt", counter, "", -2f, 4.5f);
		Text("combTxt", counter, "", 0f, 4.5f);
		Text("timeTxt", counter, "", 2f, 4.5f);
		Obj("timeBar", counter, 0f, 4.8f).AddComponent<MeshRenderer>();
		game.menuTxt = Text("purpose", window, "", -2f, -3.8f);
		game.hintButton = Button("hintButton", window, 1.5f, -4.3f);
		game.optionButton = Button("optionButton", window, 2.3f, -4.3f);
	}

	static void Final()
	{
		Camera();
		GameObject root = Obj("Final", null);
		FirstFinalControl final = Obj("FirstFinal", root).AddComponent<FirstFinalControl>();
		final.totalPrefab = total;
		final.PopUpWindow_prefab = popUpWindow;
		final.backBase = Image("backBase", root, "final_base");
		final.backImg = Image("backImg", root, "final_image");
	}

	// PlaceManager's design scene: pieces laid out as a designer would, in Pattern1/scene0.
	static void Place()
	{
		Camera();
		GameObject root = Obj("Place", null);
		// xmlLog is switched on for this design scene.
		root.AddComponent<PlaceManager>().xmlLog = true;
		for (int pattern = 1; pattern <= 3; pattern++)
		{
			GameObject patternObj = Obj("Pattern" + pattern, root);
			// Thirty scene slots, ten per pattern. Only Pattern1 is active, and within it only
			// scene0.
			for (int scene = 0; scene < 10; scene++) Obj("scene" + scene, patternObj).SetActive(pattern == 1 && scene == 0);
			patternObj.SetActive(pattern == 1);
		}
		// FindChild walks one level at a time, from Place to Pattern1 to scene0, the one active
		// slot.
		GameObject scene0 = root.transform.FindChild("Pattern1").FindChild("scene0").gameObject;
		// Three pieces, p003, p007 and p012, at depths 17, 15 and 13. They are scaled 1, 0.8 and
		// 1.2 and turned 0, 15 and 350 degrees about z.
		Piece(scene0, 3, -1.2f, 1.5f, 17f, 1f, new Color(1f, 1f, 1f, 1f), 0f);
		Piece(scene0, 7, 1.35f, -0.8f, 15f, 0.8f, new Color(0.9f, 0.9f, 0.9f, 0.9f), 15f);
		Piece(scene0, 12, 0.4f, -2.6f, 13f, 1.2f, new Color(1f, 1f, 1f, 1f), 350f);
	}

	static void Piece(GameObject scene, int id, float x, float y, float z, float scale, Color color, float rotation)
	{
		GameObject piece = Image(string.Format("p{0:000}", id), scene, string.Format("p{0:000}", id));
		// Image placed the piece at the origin. These lines then set its position, one scale for x
		// and y, and a rotation about z only.
		piece.transform.position = new Vector3(x, y, z);
		piece.transform.localScale = new Vector3(scale, scale, 1f);
		piece.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotation));
		// The colour's alpha matters to Player.Screen, which lists a sprite only while its alpha
		// is above zero.
		piece.GetComponent<SpriteRenderer>().color = color;
	}
}
