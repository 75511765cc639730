// Stand-in of the engine's built-in components and assets. No renderer, physics or sound
// output: sprites, materials, colours and clips are plain data; a clip or a particle burst
// only takes its time.
namespace UnityEngine
{
	public class Sprite : Object { }
	public class Texture : Object { }
	public class Shader : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer
	{
		Material own;

		// Each renderer has a material of its own.
		public Material material { get { return own ?? (own = new Material()); } }
		public Material[] materials { get { return new Material[] { material }; } }
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public float characterSize = 1f;
		public Color color = Color.white;
	}

	public class Collider2D : Component { }
	public class BoxCollider2D : Collider2D { }

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		// Orthographic: screen pixels to world units around the camera's position.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x / Screen.width * 2f - 1f) * HalfWidth,
			                   c.y + (position.y / Screen.height * 2f - 1f) * orthographicSize, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(((position.x - c.x) / HalfWidth + 1f) * Screen.width / 2f,
			                   ((position.y - c.y) / orthographicSize + 1f) * Screen.height / 2f, position.z - c.z);
		}
	}

	public class ParticleSystem : Component
	{
		const float duration = 1f;
		float started = float.NegativeInfinity;

		public void Play() { started = Engine.time; }
		public bool IsAlive() { return Engine.time - started < duration; }
	}

	public class AudioClip : Object
	{
		internal float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public float volume = 1f;
		float started = float.NegativeInfinity;

		public void Play() { started = Engine.time; }
		public void Stop() { started = float.NegativeInfinity; }

		// Playing until the clip's length has passed, or for as long as it loops.
		public bool isPlaying { get { return clip != null && started > float.NegativeInfinity && (loop || Engine.time - started < clip.length); } }
	}
}
