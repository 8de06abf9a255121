// Stand-in for the Unity engine's assets and built-in components: placeholder assets (no art here), Animator and
// legacy Animation with timed states and builder-registered animation events, audio, camera, particles, and 2D physics
// (a Rigidbody2D turns its transform each frame and slows by its angular drag; OverlapPoint finds colliders by bounds).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Sprite : Object { }
	public class Texture2D : Object
	{
		public void ReadPixels(Rect source, int x, int y) { }
		public void Apply() { }
		public Color GetPixel(int x, int y) { return Color.white; }
	}
	public class AudioClip : Object { public float length = 1f; public int frequency = 44100; }
	public class Font : Object { }
	public class Material : Object { }

	/// <summary>Timed animation states shared by Animator and Animation, with the events their clips fire.</summary>
	public class StateClock
	{
		readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
		readonly Dictionary<string, List<KeyValuePair<float, Action>>> events = new Dictionary<string, List<KeyValuePair<float, Action>>>();
		internal string state = string.Empty;
		internal float elapsed;
		internal bool playing;

		internal float Length(string s) { float l; return lengths.TryGetValue(s, out l) ? l : 0.5f; }
		internal StateClock Copy()
		{
			StateClock c = new StateClock();
			foreach (KeyValuePair<string, float> kv in lengths) c.lengths[kv.Key] = kv.Value;
			foreach (KeyValuePair<string, List<KeyValuePair<float, Action>>> kv in events) c.events[kv.Key] = kv.Value.ToList();
			return c;
		}
		internal void SetLength(string s, float l) { lengths[s] = l; }
		// time < 0: at the end of the clip.
		internal void AddEvent(string s, float time, Action a)
		{
			if (!events.ContainsKey(s)) events[s] = new List<KeyValuePair<float, Action>>();
			events[s].Add(new KeyValuePair<float, Action>(time, a));
		}
		internal void Start(string s) { state = s; elapsed = 0; playing = true; Fire(-1f, 0f); }
		internal void Tick(float dt, float speed)
		{
			if (!playing) return;
			float before = elapsed;
			elapsed = Math.Min(elapsed + dt * speed, Length(state));
			if (elapsed >= Length(state)) playing = false;
			Fire(before, elapsed);
		}
		void Fire(float before, float after)
		{
			string s = state;
			List<KeyValuePair<float, Action>> list;
			if (!events.TryGetValue(s, out list)) return;
			foreach (KeyValuePair<float, Action> e in list.ToList())
			{
				float t = e.Key < 0 ? Length(s) : e.Key;
				if (t > before && t <= after || t == 0 && before < 0) e.Value();
				if (state != s || elapsed < after) return;
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime;
		public bool IsName(string n) { return name == n || (name != null && name.EndsWith("." + n)); }
	}

	public class Animator : Behaviour
	{
		internal StateClock clock = new StateClock();
		public float speed = 1f;

		public Animator() { Engine.onFrame += Tick; }
		void Tick()
		{
			if (destroyed) { Engine.onFrame -= Tick; return; }
			if (isActiveAndEnabled) clock.Tick(Time.deltaTime, speed);
		}

		/// <summary>Builder: how long a state lasts (else 0.5 s).</summary>
		public void SetLength(string state, float seconds) { clock.SetLength(state, seconds); }
		/// <summary>Builder: an animation event of that state's clip, run when the state ends.</summary>
		public void AddEvent(string state, Action action) { clock.AddEvent(state, -1f, action); }
		/// <summary>Builder: an animation event at a time inside that state's clip.</summary>
		public void AddEvent(string state, float time, Action action) { clock.AddEvent(state, time, action); }
		/// <summary>Builder: the entry state, played each time the Animator's object becomes active.</summary>
		public void SetDefaultState(string state) { defaultState = state; }
		/// <summary>Builder: a transition from any state to that state when the trigger is set.</summary>
		public void AddTrigger(string trigger, string state) { triggers[trigger] = state; }
		internal string defaultState;
		readonly Dictionary<string, string> triggers = new Dictionary<string, string>();
		internal void Enabled() { if (defaultState != null) clock.Start(defaultState); }

		public void Play(string state, int layer = -1, float normalizedTime = 0f) { clock.Start(state); }
		public void CrossFade(string state, float duration, int layer = -1) { clock.Start(state); }
		public void SetTrigger(string name) { string st; if (triggers.TryGetValue(name, out st)) clock.Start(st); }
		public void SetBool(string name, bool v) { }
		public void SetFloat(string name, float v) { }
		public void SetInteger(string name, int v) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			float len = clock.Length(clock.state);
			return new AnimatorStateInfo { name = clock.state, normalizedTime = len > 0 ? clock.elapsed / len : 1f };
		}
	}

	public class Animation : Behaviour
	{
		internal StateClock clock = new StateClock();

		public Animation() { Engine.onFrame += Tick; }
		void Tick()
		{
			if (destroyed) { Engine.onFrame -= Tick; return; }
			if (isActiveAndEnabled) clock.Tick(Time.deltaTime, 1f);
		}
		public void SetLength(string state, float seconds) { clock.SetLength(state, seconds); }
		public void AddEvent(string state, Action action) { clock.AddEvent(state, -1f, action); }
		public bool Play() { clock.Start(string.Empty); return true; }
		public bool Play(string state) { clock.Start(state); return true; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public void Play() { }
		public void Play(ulong delaySamples) { }
		public void Stop() { }
		public void Pause() { }
		public void UnPause() { }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 6.4f;
		public static Camera main
		{
			get
			{
				Camera[] all = FindObjectsOfType<Camera>();
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}
		float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, p.z + c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
	}

	public class SpriteRenderer : Component
	{
		public bool enabled = true;
		public Sprite sprite;
	}

	public class ParticleSystem : Component
	{
		public struct EmissionModule
		{
			public bool enabled { set { } }
		}
		public EmissionModule emission { get { return new EmissionModule(); } }
		public void Play(bool withChildren = true) { }
		public void Stop(bool withChildren = true) { }
	}

	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public float angularVelocity;
		public float angularDrag = 0.05f;
		public float inertia = 1f;

		public Rigidbody2D() { Engine.onFrame += Tick; }
		void Tick()
		{
			if (destroyed) { Engine.onFrame -= Tick; return; }
			if (!gameObject.activeInHierarchy) return;
			float dt = Time.deltaTime;
			float before = transform.localEulerAngles.z;
			transform.Rotate(0, 0, angularVelocity * dt);
			angularVelocity *= 1f / (1f + dt * angularDrag);
			Physics2D.Sweep(this, before, transform.localEulerAngles.z);
		}
		/// <summary>An impulse torque changes the angular velocity by torque / inertia (in degrees per second).</summary>
		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
		{
			float dv = torque / Mathf.Max(inertia, 1e-4f) * Mathf.Rad2Deg;
			angularVelocity += mode == ForceMode2D.Impulse ? dv : dv * Time.fixedDeltaTime;
		}
	}

	public class Collider2D : Behaviour
	{
		/// <summary>Size in world units around the transform's position (set by the builder).</summary>
		public Vector2 size = Vector2.one;
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); } }
		public bool OverlapPoint(Vector2 p) { return isActiveAndEnabled && bounds.Contains(p); }
	}
	public class BoxCollider2D : Collider2D { }
	public class CircleCollider2D : Collider2D { }
	public class PolygonCollider2D : Collider2D { }

	public class Collision2D { }

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point)
		{
			return Object.FindObjectsOfType<Collider2D>().LastOrDefault(c => c.OverlapPoint(point));
		}

		/// <summary>
		/// A turning body's colliders (its children) pass by the other enabled colliders: each crossing of another
		/// collider's angle around the body's centre is a collision, sent as OnCollisionEnter2D to both sides.
		/// </summary>
		internal static void Sweep(Rigidbody2D body, float before, float after)
		{
			if (Math.Abs(after - before) < 1e-4f) return;
			Vector3 centre = body.transform.position;
			Collider2D[] mine = body.GetComponentsInChildren<Collider2D>();
			foreach (Collider2D other in Object.FindObjectsOfType<Collider2D>())
			{
				if (!other.isActiveAndEnabled || mine.Contains(other)) continue;
				Vector3 d = other.transform.position - centre;
				float target = Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
				foreach (Collider2D c in mine)
				{
					if (!c.isActiveAndEnabled) continue;
					float baseAngle = Mathf.Atan2(c.transform.localPosition.y, c.transform.localPosition.x) * Mathf.Rad2Deg;
					if (Crossed(baseAngle + before, baseAngle + after, target))
					{
						foreach (MonoBehaviour mb in other.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnCollisionEnter2D", new Collision2D());
						foreach (MonoBehaviour mb in c.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnCollisionEnter2D", new Collision2D());
					}
				}
			}
		}

		static bool Crossed(float a, float b, float target)
		{
			float delta = Mathf.Repeat(b - a + 180f, 360f) - 180f;
			float rel = Mathf.Repeat(target - a + 180f, 360f) - 180f;
			return delta > 0 ? rel > 0 && rel <= delta : rel < 0 && rel >= delta;
		}
	}
}
