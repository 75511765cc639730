/*
 * On Awake, swaps the MeshRenderer's shader to myshader and seeds the material colour from the
 * TextMesh colour. color then reads and writes that material colour.
 */
using UnityEngine;

public class ShaderWithZ : MonoBehaviour {

	public Shader myshader; //変更用シェーダー

	public Color color {
		get {
			return GetComponent<MeshRenderer> ().material.color;
		}
		set {
			GetComponent<MeshRenderer> ().material.color = value;
		}
	}


	void Awake () {

		GetComponent<MeshRenderer> ().material.shader = myshader; //シェーダー変更
		GetComponent<MeshRenderer> ().material.color = GetComponent<TextMesh> ().color;//text色

	}
}
