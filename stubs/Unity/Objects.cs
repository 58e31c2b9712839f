// Stand-in for Unity's UnityEngine scene objects and components. Not Unity: no rendering, physics
// or editor; the objects only hold the state the scripts set, for the stand-in player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) => o is not null && !o.destroyed;

		// Takes effect at the end of the frame, as in Unity.
		public static void Destroy(Object obj) => PlayerLoop.destroyQueue.Add(obj);

		public static T[] FindObjectsOfType<T>() where T : Component =>
			PlayerLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

		public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			PlayerLoop.objects.Add(this);
		}

		public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		/// <summary>
		/// In this stub it only sets the flag; unlike Unity, no OnEnable or OnDisable runs.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new() {
			// No Awake or OnEnable runs here, unlike Unity; the behaviour's Start first runs in
			// the next PlayerLoop.Frame.
			T component = new T { name = name, gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public T[] GetComponentsInChildren<T>() =>
			components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.Start(this, routine, null);

		public Coroutine StartCoroutine(string methodName, object value) =>
			PlayerLoop.Start(this, (IEnumerator)PlayerLoop.Call(this, methodName, value), methodName);

		// Stops only the coroutines started by this name, as in Unity.
		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in PlayerLoop.coroutines.Where(c => c.owner == this && c.method == methodName)) {
				c.done = true;
			}
		}

		public void Invoke(string methodName, float time) =>
			PlayerLoop.invokes.Add((this, methodName, Time.timeSinceLevelLoad + time));
	}

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object waitOn;
		internal int frame;
		internal float until;
		internal bool done;
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class Transform : Component, IEnumerable {
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		/// <summary>
		/// These are single values with no local or world split, unlike Unity, where a child's
		/// world pose follows its parent.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;

		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 forward {
			get => rotation * Vector3.forward;
			// A zero direction leaves the rotation as it is, as in Unity.
			set { if (value != Vector3.zero) rotation = Quaternion.LookRotation(value); }
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class Texture : Object {
		public int width;
		public int height;
	}

	public class Material : Object {
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Color color = new Color(1f, 1f, 1f, 1f);
		public Texture mainTexture;

		public void SetColor(string name, Color value) => properties[name] = value;
		public Color GetColor(string name) => (Color)properties[name];
		public void SetFloat(string name, float value) => properties[name] = value;
		public float GetFloat(string name) => (float)properties[name];

		public override string ToString() =>
			"texture " + (mainTexture?.name ?? "none") + " color " + color + string.Concat(properties.Select(p => " " + p.Key + " " + p.Value));
	}

	public class Renderer : Component {
		/// <summary>
		/// This is a plain field, unlike Unity's property, which copies the shared material for
		/// each renderer on first read.
		/// </summary>
		public Material material = new Material();
	}

	public class Mesh : Object {
		public Vector2[] uv = new Vector2[4];
	}

	public class MeshFilter : Component {
		public Mesh mesh = new Mesh();
	}

	public class ParticleSystem : Component {
		public float emissionRate = 10f;
		public bool isPlaying { get; private set; } = true;
		public void Stop() => isPlaying = false;
		/// <summary>
		/// This does nothing here, unlike Unity, where it removes the live particles.
		/// </summary>
		public void Clear() { }
		public void Play() => isPlaying = true;
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {
	}
}
