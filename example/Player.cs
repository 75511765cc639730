// The Unity player's part: starts a scene, runs the frames, takes taps and drags on named
// objects and prints the screen. The tests drive the game through the same class.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class Player
{
	public Player()
	{
		Engine.Reset();
		Scenes.Register();
	}

	public bool Quit { get { return Engine.quit; } }

	public void Start(string scene = "Load")
	{
		Engine.LoadLevel(scene);
		Wait(1f);
	}

	// Press and release on the object, then 1 s of frames.
	public void Tap(string name)
	{
		GameObject target = Find(name);
		Engine.Press(target, Pointer(target));
		Engine.Frame();
		Engine.Release();
		Wait(1f);
	}

	// Press on the object, move the pointer up, release, then 1 s of frames.
	public void Drag(string name)
	{
		GameObject target = Find(name);
		Vector3 pointer = Pointer(target);
		Engine.Press(target, pointer);
		for (int i = 1; i <= 3; i++)
		{
			Engine.Frame();
			Input.mousePosition = pointer + new Vector3(0f, 20f * i, 0f);
		}
		Engine.Release();
		Wait(1f);
	}

	public void Wait(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Engine.step) && !Quit; i++) Engine.Frame();
	}

	// An active object that takes a tap, by name or by the end of its path; the newest wins.
	public static GameObject Find(string name)
	{
		GameObject found = Engine.Active().Where(go => go.GetComponent<Collider2D>() != null)
			.LastOrDefault(go => ("/" + Path(go)).EndsWith("/" + name));
		if (found == null) throw new ArgumentException("nothing to tap: " + name);
		return found;
	}

	static Vector3 Pointer(GameObject go)
	{
		return GameObject.FindGameObjectWithTag("MainCamera").camera.WorldToScreenPoint(go.transform.position);
	}

	static string Path(GameObject go)
	{
		Transform parent = go.transform.parent;
		return parent == null ? go.name : Path(parent.gameObject) + "/" + go.name;
	}

	// The level, one line per active object that shows text, a sprite or takes a tap, and the BGM.
	public string Screen()
	{
		StringBuilder screen = new StringBuilder("== " + Application.loadedLevelName + " ==\n");
		foreach (GameObject go in Engine.Active().Where(go => go.transform.parent == null)) Show(go, screen);
		GameObject data = GameObject.FindGameObjectWithTag("GlobalDataControl");
		AudioSource bgm = data == null ? null : data.GetComponent<AudioSource>();
		screen.Append("BGM: " + (bgm != null && bgm.isPlaying ? bgm.clip.name : "-") + "\n");
		return screen.ToString();
	}

	static void Show(GameObject go, StringBuilder screen)
	{
		TextMesh text = go.GetComponent<TextMesh>();
		SpriteRenderer image = go.GetComponent<SpriteRenderer>();
		string line = "";
		if (text != null && text.text != "") line += ": " + text.text.Replace("\n", " / ");
		if (image != null && image.enabled && image.sprite != null && image.color.a > 0f) line += " [" + image.sprite.name + "]";
		if (go.GetComponent<Collider2D>() != null) line += " (tap)";
		if (line != "") screen.Append(Path(go) + line + "\n");
		for (int i = 0; i < go.transform.childCount; i++)
		{
			if (go.transform.GetChild(i).gameObject.activeSelf) Show(go.transform.GetChild(i).gameObject, screen);
		}
	}
}
