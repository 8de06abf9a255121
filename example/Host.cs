/*
 * Runs the game without a player window. Start resets the Engine, registers scenes and loads
 * "Loading". Do turns one command line into simulated touches, keys, taps, reflective method
 * calls, pauses or screen dumps. Most commands then advance the Engine by one or more 1/30 s
 * frames. Find, TypeOf and the field-path walk in Tap resolve targets written as "Type#n" or
 * "Type.field[i]". The quit flag, set from Engine.onQuit, stops Wait and the caller's loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Does what the Unity player does for the game: registers the scenes, loads "Loading", runs frames and takes a
// player's commands (see README.md).
public class Host
{
	/// <summary>
	/// Thirty frames per second.
	/// </summary>
	public const float Frame = 1f / 30f;
	public bool quit;

	public static Host Start(string dataPath = null)
	{
		if (dataPath != null) Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Engine.Reset();
		Host host = new Host();
		// Quitting from game code sets the flag that Wait and the input loop check.
		Engine.onQuit = () => host.quit = true;
		Scenes.Register();
		Engine.LoadNow("Loading");
		return host;
	}

	public void Wait(float seconds)
	{
		// Steps round(seconds / Frame) frames, at least one: "wait 0.5" gives 15 steps and "wait
		// 0" gives 1. It stops early once quit is set.
		for (int i = 0, n = Mathf.Max(1, Mathf.RoundToInt(seconds / Frame)); i < n && !quit; i++) Engine.Step(Frame);
	}

	/// <summary>Runs one command and returns what it prints.</summary>
	public string Do(string line)
	{
		// A blank or all-whitespace line gives no words and prints nothing.
		string[] words = Split(line.Trim());
		if (words.Length == 0) return string.Empty;
		string arg = words.Length > 1 ? words[1] : string.Empty;
		switch (words[0])
		{
			case "wait":
				Wait(float.Parse(arg, CultureInfo.InvariantCulture));
				return string.Empty;
			case "call":
				// The first word after "call" names Type.Method; every word after it is an
				// argument.
				return Call(arg, words.Skip(2).ToArray());
			case "tap":
				return Tap(arg);
			case "touch":
				// while the tutorial's dim overlay is up, it takes the touch and the stage gets nothing
				GameObject overlay = CTutorial.instance != null ? CTutorial.instance.tutorialBlockingObject : null;
				// pointerOverUI is set before the touch, so the stage's own input checks see the
				// overlay; the press on the overlay steps its own frame.
				EventSystem.pointerOverUI = overlay != null && overlay.activeInHierarchy;
				// "touch" needs both x and y; a missing y makes words[2] throw.
				Input.SetTouch(new Vector2(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
				if (EventSystem.pointerOverUI) Press(overlay);
				else Engine.Step(Frame);
				return string.Empty;
			case "hold":
				Input.Hold(new Vector2(float.Parse(arg, CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
				Engine.Step(Frame);
				return string.Empty;
			case "release":
				Input.Release();
				Engine.Step(Frame);
				return string.Empty;
			case "key":
				Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg));
				Engine.Step(Frame);
				return string.Empty;
			case "pause":
			case "resume":
				// "pause" broadcasts true and "resume" broadcasts false.
				Engine.Broadcast("OnApplicationPause", words[0] == "pause");
				Engine.Step(Frame);
				return string.Empty;
			case "show":
				return Show(arg);
			case "quit":
				Application.Quit();
				return string.Empty;
			default:
				return "unknown command: " + words[0] + "\n";
		}
	}

	/// <summary>
	/// Quote marks toggle quoting and are dropped. Spaces inside quotes stay in the word, and ""
	/// still yields an empty word because a quote starts a word. For example, call X.M "a b" ""
	/// gives call, X.M, a b and an empty string.
	/// </summary>
	static string[] Split(string line)
	{
		List<string> words = new List<string>();
		StringBuilder word = null;
		bool quoted = false;
		foreach (char c in line)
		{
			if (c == '"') { quoted = !quoted; word = word ?? new StringBuilder(); continue; }
			if (char.IsWhiteSpace(c) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; continue; }
			(word = word ?? new StringBuilder()).Append(c);
		}
		if (word != null) words.Add(word.ToString());
		return words.ToArray();
	}

	/// <summary>The N-th (from 1) live object of the named script type; active ones first.</summary>
	public static Component Find(string spec, bool activeOnly = true)
	{
		// "CUIBot#2" selects the second match and a bare name the first. A number past the count
		// returns null, while #0 indexes -1 and throws.
		int n = 1;
		int hash = spec.IndexOf('#');
		if (hash >= 0) { n = int.Parse(spec.Substring(hash + 1)); spec = spec.Substring(0, hash); }
		Type t = TypeOf(spec);
		if (t == null) return null;
		// FindObjectsOfTypeAll also returns inactive objects, which are dropped unless activeOnly
		// is false.
		Component[] all = Resources.FindObjectsOfTypeAll(t).Cast<Component>().Where(c => !activeOnly || c.gameObject.activeInHierarchy).ToArray();
		return n <= all.Length ? all[n - 1] : null;
	}

	public static Type TypeOf(string name)
	{
		// Searches the game's assembly before the engine's and matches a simple or full type name;
		// the first hit wins.
		foreach (Assembly a in new[] { typeof(CLoading).Assembly, typeof(Engine).Assembly })
		{
			Type t = a.GetTypes().FirstOrDefault(x => x.Name == name || x.FullName == name);
			if (t != null) return t;
		}
		return null;
	}

	string Call(string target, string[] args)
	{
		// The split is at the last dot, so "CUIBot.ShowTab" gives object "CUIBot" and method
		// "ShowTab"; the target must contain a dot.
		int dot = target.LastIndexOf('.');
		Component c = Find(target.Substring(0, dot));
		if (c == null) return "no active " + target.Substring(0, dot) + "\n";
		string name = target.Substring(dot + 1);
		// Picks the first method with that name and argument count, public or not, so same-arity
		// overloads cannot be chosen between.
		MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
		if (m == null) return "no method " + target + " with " + args.Length + " arguments\n";
		object[] values = m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
		object result = m.Invoke(c, values);
		// An IEnumerator result is started as a coroutine on the component and prints nothing; any
		// other non-null result is printed with a newline.
		if (result is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
		return result == null || result is IEnumerator ? string.Empty : result + "\n";
	}

	// A finger on the UI element held at that field path of the scene's object (e.g. CUIBot.tabs[1].tabRectTransform):
	// its event trigger's pointer entries run, then a button's click.
	string Tap(string target)
	{
		string[] path = target.Split('.');
		object v = Find(path[0]);
		foreach (string part in path.Skip(1))
		{
			string name = part.Split('[')[0];
			FieldInfo f = v == null ? null : v.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			v = f == null ? null : f.GetValue(v);
			// An index applies only when the field's value is a list, e.g. "tabs[1]" reads field
			// tabs and then element 1.
			if (part.Contains("[") && v is IList list) v = list[int.Parse(part.Split('[', ']')[1])];
		}
		// The path may end on a GameObject or on any component; a missing or inactive target gives
		// a message instead of a press.
		GameObject g = v as GameObject ?? (v as Component)?.gameObject;
		if (g == null || !g.activeInHierarchy) return "nothing to tap at " + target + "\n";
		Press(g);
		return string.Empty;
	}

	// What the event system does for a finger put down and lifted on that UI element, then the frame.
	static void Press(GameObject g)
	{
		// Trigger entries fire in the order down, up, click; the button's press comes after them,
		// then one frame.
		EventTrigger trigger = g.GetComponent<EventTrigger>();
		if (trigger != null)
		{
			trigger.Fire(EventTriggerType.PointerDown);
			trigger.Fire(EventTriggerType.PointerUp);
			trigger.Fire(EventTriggerType.PointerClick);
		}
		Button button = g.GetComponent<Button>();
		if (button != null) button.Press();
		Engine.Step(Frame);
	}

	static object Parse(string s, Type t)
	{
		if (t == typeof(string)) return s;
		if (t.IsEnum) return Enum.Parse(t, s);
		// Event-data parameters get a fresh PointerEventData, and the argument text is ignored.
		if (t == typeof(BaseEventData) || t == typeof(PointerEventData)) return new PointerEventData();
		// A Vector2 is written "x,y", e.g. "1.5,-2".
		if (t == typeof(Vector2)) { string[] p = s.Split(','); return new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture)); }
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	/// <summary>What the screen shows of that object: whether it is active, its texts and its images' sprites.</summary>
	public static string Show(string spec)
	{
		// An active match is preferred; otherwise the first match of any state is shown.
		Component c = Find(spec) ?? Find(spec, false);
		if (c == null) return spec + ": none\n";
		StringBuilder sb = new StringBuilder();
		sb.Append(spec).Append(c.gameObject.activeInHierarchy ? " (active)" : " (inactive)").Append('\n');
		// Walks the type and its base types up to MonoBehaviour; DeclaredOnly keeps each field
		// from being listed again by a derived type.
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				object v = f.GetValue(c);
				// A field counts if it is itself a Text or Image, or an enumerable holding some;
				// other enumerables yield none and print nothing.
				IEnumerable<object> items = v is Text || v is Image ? new[] { v } : (v as IEnumerable)?.OfType<object>().Where(x => x is Text || x is Image);
				if (items == null) continue;
				int i = 0;
				foreach (object x in items.ToList())
				{
					// Collection items are labelled by their position among the Text and Image
					// items, e.g. "tabs[0]".
					string label = f.Name + (v is Text || v is Image ? string.Empty : "[" + i + "]");
					i++;
					Component g = (Component)x;
					// An item is marked hidden when its object is inactive or its behaviour is
					// disabled.
					string state = g.gameObject.activeInHierarchy && ((Behaviour)g).enabled ? string.Empty : " (hidden)";
					// Texts print their string in quotes; images print their sprite's name and are
					// skipped when they have no sprite.
					if (x is Text text) sb.Append("  ").Append(label).Append(" = \"").Append(text.text).Append('"').Append(state).Append('\n');
					else if (x is Image img && img.sprite != null) sb.Append("  ").Append(label).Append(": ").Append(img.sprite.name).Append(state).Append('\n');
				}
			}
		}
		return sb.ToString();
	}
}
