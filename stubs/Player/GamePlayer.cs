// Stand-in for the Unity player: starts the engine stand-in, loads the first scene (the game's AppDelegate and an empty
// SceneRoot; the game goes on from there to the scenes of its scene table, as Unity's scenes are not here), steps frames
// and carries out the typed commands of a person playing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace CaptainRevolution.Player
{
	public class GamePlayer
	{
		// Unity's first scene, not written: the AppDelegate object and an empty SceneRoot, the blank placeholder that the
		// game's first scene switch (GameSession.Load) leaves for MainMenu or Gameplay.
		public const string FirstScene = "Start";

		// Unity's scenes: scene name -> the type of the component on its root object.
		public static readonly Dictionary<string, string> SceneTable = new Dictionary<string, string>
		{
			{ "MainMenu", "MainMenuController" },
			{ "Gameplay", "Gameplay" },
		};

		private readonly Assembly _game;

		public GamePlayer()
		{
			_game = Assembly.Load("Assembly-CSharp");
		}

		public bool Quit { get { return Engine.QuitRequested; } }

		// Starts the engine and the game; returns what went wrong, or null.
		public string Start()
		{
			Engine.Reset();
			Engine.Scenes.Clear();
			foreach (var scene in SceneTable)
			{
				var sceneName = scene.Key;
				var typeName = scene.Value;
				Engine.Scenes[sceneName] = () =>
				{
					var type = FindType(typeName);
					if (type == null)
						throw new InvalidOperationException("The game has no class " + typeName + ": scene " + sceneName + " can't load.");
					new GameObject("SceneRoot").AddComponent(type);
				};
			}

			var appDelegate = FindType("AppDelegate");
			if (appDelegate == null)
				return "The game has no class AppDelegate: the player can't start it.";
			Engine.Scenes[FirstScene] = () =>
			{
				new GameObject("SceneRoot");
				new GameObject("AppDelegate").AddComponent(appDelegate);
			};
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(FirstScene);
			Engine.Step();
			Engine.Step();
			return null;
		}

		public Type FindType(string name)
		{
			return _game.GetTypes().FirstOrDefault(t => t.FullName == name)
				?? _game.GetTypes().FirstOrDefault(t => t.Name == name && !t.IsNested);
		}

		// Carries out one typed command and returns what the player shows.
		public string Execute(string line)
		{
			var words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return "";
			var rest = line.Trim().Substring(words[0].Length).Trim();
			switch (words[0])
			{
				case "screen":
					return Screen(rest.Length == 0 ? null : rest);
				case "tap":
				{
					var target = Resolve(rest, out var error);
					if (target == null)
						return error;
					var taken = TouchScript.TouchSimulator.Tap(target);
					Frames(2);
					return taken ? "tapped " + PathOf(target) : "the tap reached nothing at " + PathOf(target);
				}
				case "drag":
				{
					if (words.Length < 4 || !TryFloat(words[words.Length - 2], out var dx) || !TryFloat(words[words.Length - 1], out var dy))
						return "usage: drag PATH DX DY";
					var path = string.Join(" ", words.Skip(1).Take(words.Length - 3));
					var target = Resolve(path, out var error);
					if (target == null)
						return error;
					var taken = TouchScript.TouchSimulator.Drag(target, new Vector2(dx, dy));
					Frames(2);
					return taken ? "dragged " + PathOf(target) : "the drag reached nothing at " + PathOf(target);
				}
				case "back":
					Engine.PressKey(KeyCode.Escape);
					Frames(2);
					return "back";
				case "wait":
				{
					if (!TryFloat(rest, out var seconds) || seconds < 0)
						return "usage: wait SECONDS";
					Engine.Run(seconds);
					return "waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s";
				}
				case "quit":
					End();
					return "quit";
				default:
					return "commands: screen [PATH], tap PATH, drag PATH DX DY, back, wait SECONDS, quit";
			}
		}

		// The player's window closes: the game hears OnApplicationQuit.
		public void End()
		{
			if (!Engine.QuitRequested)
				Engine.Quit();
		}

		private static void Frames(int count)
		{
			for (var i = 0; i < count && !Engine.QuitRequested; i++)
				Engine.Step();
		}

		private static bool TryFloat(string s, out float value)
		{
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		#region Objects on screen

		private static IEnumerable<GameObject> Active()
		{
			var stack = new Stack<Transform>(Engine.RootObjects.Where(o => o != null && o.activeSelf).Select(o => o.transform).Reverse());
			while (stack.Count > 0)
			{
				var t = stack.Pop();
				yield return t.gameObject;
				for (var i = t.childCount - 1; i >= 0; i--)
				{
					var child = t.GetChild(i);
					if (child.gameObject.activeSelf)
						stack.Push(child);
				}
			}
		}

		// The object's path of names from the root; a name that active siblings share gets its number among them: Name[2].
		public static string PathOf(GameObject go)
		{
			var names = new List<string>();
			for (var t = go.transform; t != null; t = t.parent)
			{
				var same = Same(t);
				names.Insert(0, same.Count > 1 ? t.name + "[" + (same.IndexOf(t) + 1) + "]" : t.name);
			}
			return string.Join("/", names);
		}

		// The active objects beside t (t's parent's children, or the roots) that have its name, t among them.
		private static List<Transform> Same(Transform t)
		{
			var siblings = t.parent != null
				? Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild)
				: Engine.RootObjects.Where(o => o != null).Select(o => o.transform);
			return siblings.Where(s => s == t || (s.gameObject.activeSelf && s.name == t.name)).ToList();
		}

		// Whether the path's names are those of t and its parents (up to the root if fromRoot); a name may end in [N],
		// the Nth of the active siblings of that name.
		private static bool Fits(Transform t, string[] names, bool fromRoot)
		{
			for (var i = names.Length - 1; i >= 0; i--, t = t.parent)
			{
				if (t == null)
					return false;
				var name = names[i];
				var open = name.LastIndexOf('[');
				if (name.EndsWith("]") && open > 0 && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out var n))
				{
					if (t.name != name.Substring(0, open) || Same(t).IndexOf(t) + 1 != n)
						return false;
				}
				else if (t.name != name)
					return false;
			}
			return !fromRoot || t == null;
		}

		// An object's name, or its path of names from the root joined by '/'; Name[N] picks the Nth of same-named siblings.
		public static GameObject Resolve(string path, out string error)
		{
			error = null;
			if (string.IsNullOrEmpty(path))
			{
				error = "no PATH given";
				return null;
			}
			var all = Active().ToList();
			var names = path.Split('/');
			var found = all.Where(o => Fits(o.transform, names, true)).ToList();
			if (found.Count == 0)
				found = all.Where(o => Fits(o.transform, names, false)).ToList();
			if (found.Count == 1)
				return found[0];
			error = found.Count == 0
				? "nothing on screen is called " + path
				: path + " fits several objects:\n" + string.Join("\n", found.Select(o => "  " + PathOf(o)));
			return null;
		}

		// The active objects (or those under PATH) as an indented tree, each with its world position and its text.
		public static string Screen(string path)
		{
			var sb = new StringBuilder();
			IEnumerable<GameObject> roots;
			if (path == null)
				roots = Engine.RootObjects.Where(o => o != null && o.activeSelf);
			else
			{
				var root = Resolve(path, out var error);
				if (root == null)
					return error;
				roots = new[] { root };
			}
			foreach (var root in roots.ToList())
				Describe(root.transform, 0, sb);
			return sb.ToString().TrimEnd('\n');
		}

		private static void Describe(Transform t, int depth, StringBuilder sb)
		{
			var p = t.position;
			sb.Append(' ', depth * 2).Append(t.name)
				.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.#}, {1:0.#}, {2:0.#})", p.x, p.y, p.z));
			var kinds = t.GetComponents<Component>()
				.Where(c => c != null && c.GetType().Assembly.GetName().Name == "Assembly-CSharp")
				.Select(c => c.GetType().Name).Distinct().ToList();
			if (kinds.Count > 0)
				sb.Append(" [").Append(string.Join(", ", kinds)).Append(']');
			var text = TextOf(t.gameObject);
			if (!string.IsNullOrEmpty(text))
				sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
			sb.Append('\n');
			for (var i = 0; i < t.childCount; i++)
			{
				var child = t.GetChild(i);
				if (child.gameObject.activeSelf)
					Describe(child, depth + 1, sb);
			}
		}

		// What a person reads on the object: the text of its label (TextLabel, TextLabelEx), text mesh or GUI text.
		private static string TextOf(GameObject go)
		{
			foreach (var c in go.GetComponents<Component>())
			{
				if (c == null)
					continue;
				if (!IsText(c.GetType()))
					continue;
				var property = c.GetType().GetProperty("Text") ?? c.GetType().GetProperty("text");
				if (property != null && property.PropertyType == typeof(string))
					return (string)property.GetValue(c);
			}
			return null;
		}

		private static bool IsText(Type type)
		{
			for (; type != null; type = type.BaseType)
				if (type.Name == "TextLabel" || type.Name == "tk2dTextMesh" || type.Name == "GUIText")
					return true;
			return false;
		}

		#endregion
	}
}
