// The start's commands: tap, drag, hold, key, tilt, wait, show, quit (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Commands
{
	readonly TextWriter output;
	public Commands(TextWriter output) { this.output = output; }

	/// Runs one command line; false on quit.
	public bool Run(string line)
	{
		var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
		output.WriteLine("> " + line.Trim());
		switch (parts[0])
		{
			case "quit": return false;
			case "wait": Engine.RunSeconds(float.Parse(parts[1], CultureInfo.InvariantCulture)); break;
			case "show": Show.Print(output); break;
			case "tap": output.WriteLine(Tap(parts[1], parts.Length > 2 ? string.Join(" ", parts.Skip(2)) : null)); break;
			case "hold" when parts.Length < 2 || !parts[1].Contains(','): output.WriteLine(HoldScreen(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1.2f)); break;
			case "hold": output.WriteLine(OffBoard(new[] { ParseCell(parts[1]) }) ?? BoardHud.Hold(ParseCell(parts[1]), parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : 1.2f)); break;
			case "drag" when parts.Skip(1).All(p => p.Contains(',')): output.WriteLine(Drag(parts.Skip(1).Select(ParseCell).ToList())); break;
			case "drag" when parts.Length == 3: output.WriteLine(DragOnto(parts[1], parts[2])); break;
			case "key": Input.SimulateKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true)); Engine.Step(); output.WriteLine("pressed " + parts[1]); break;
			case "tilt": output.WriteLine(Tilt(ParseVector(parts[1]))); break;
			default: output.WriteLine("unknown command: " + parts[0]); break;
		}
		return true;
	}

	static (int x, int y) ParseCell(string s)
	{
		var xy = s.Split(',');
		return (int.Parse(xy[0]), int.Parse(xy[1]));
	}

	static Vector3 ParseVector(string s)
	{
		var v = s.Split(',').Select(f => float.Parse(f, CultureInfo.InvariantCulture)).Concat(new[] { 0f, 0f }).ToArray();
		return new Vector3(v[0], v[1], v[2]);
	}

	/// A tap on the button wired to Component.Method, through UICamera at that button's place (Press); a handler that no
	/// scene button calls is called as an NGUI EventDelegate would, on the first active component of that type
	/// (`Object/Component.Method`: the first one on or under the object of that name, e.g. one dungeon pin of the map), and
	/// said so: only a handler that the game calls itself, or the host's own (BoardHud, SkillBar), is reached that way.
	public static string Tap(string target, string arg)
	{
		int dot = target.LastIndexOf('.'), slash = target.IndexOf('/');
		string typeName = target.Substring(slash + 1, dot - slash - 1), method = target.Substring(dot + 1), scope = slash < 0 ? null : target.Substring(0, slash);
		var type = FindType(typeName);
		if (type == null) return "no such component: " + typeName;
		var button = arg == null ? WiredButton(type, method, scope) : null;
		if (button != null) return Press(button) ?? "tapped " + target;
		var comp = Engine.Components<Component>().FirstOrDefault(c => type.IsInstanceOfType(c) && (scope == null || Under(c.transform, scope)));
		if (comp == null) return "nothing on screen has " + typeName;
		// NGUI sends OnClick to the object whose collider the touch hits (a button, a map pin's LevelSelect)
		if (method == "OnClick" && (comp is UIButton || comp is UIToggle || comp is OnClickNGUI || comp.GetComponent<Collider>() != null))
			return Press(comp.gameObject) ?? "tapped " + target;
		var m = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
			.Where(x => x.Name == method && x.GetParameters().Length <= (arg == null ? 0 : 1)).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
		if (m == null) return "no such handler: " + target;
		if (Developer(m.Name) && !ASingleton<GameManager>.Instance.cheatsEnabled) return "no developer buttons: cheats are off (--cheats)";
		var ps = m.GetParameters();
		object[] values = ps.Length == 0 ? new object[0] : new[] { Convert(arg, ps[0].ParameterType) };
		if (ps.Length == 1 && values[0] == null) return "nothing on screen named " + arg;
		object said;
		try { said = m.Invoke(comp, values); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return "tap " + target + " failed: " + e.InnerException.Message; }
		if (m.ReturnType == typeof(string)) return (string)said ?? "tapped " + target; // the HUD's and the skill bar's buttons, pressed through Press
		Engine.Step();
		return "called " + target + " (no button on screen calls it)";
	}

	/// The scene's button (UIButton, OnClickNGUI, UIToggle, shown or not) whose click calls that handler of a component of
	/// that type (on or under `scope`); the shown one first.
	static GameObject WiredButton(Type type, string method, string scope)
	{
		bool Calls(List<EventDelegate> list) => list.Any(d => d != null && d.methodName == method && type.IsInstanceOfType(d.target) && (scope == null || Under(d.target.transform, scope)));
		var buttons = Engine.Components<UIButton>(true).Where(b => Calls(b.onClick)).Select(b => b.gameObject)
			.Concat(Engine.Components<OnClickNGUI>(true).Where(b => Calls(b.onClick)).Select(b => b.gameObject))
			.Concat(Engine.Components<UIToggle>(true).Where(t => Calls(t.onChange)).Select(t => t.gameObject)).ToList();
		return buttons.FirstOrDefault(b => b.activeInHierarchy) ?? buttons.FirstOrDefault();
	}

	/// A finger's tap on the button, as NGUI's UICamera delivers it: a hidden button or a disabled one (isEnabled off, its
	/// collider off) does nothing, and what lies on top at its place (a lock, a full-screen block, a popup's backdrop)
	/// takes the touch; else the button gets its click and a frame runs. Null when it reached the button, else the refusal.
	public static string Press(GameObject button)
	{
		if (!button.activeInHierarchy) return "refused: " + button.name + " is hidden (not on screen)";
		var b = button.GetComponent<UIButton>();
		var click = button.GetComponent<OnClickNGUI>();
		if ((b != null && (!b.isEnabled || !b.enabled)) || (click != null && (!click.isEnabled || !click.enabled)))
			return "refused: " + button.name + " is disabled";
		var col = button.GetComponent<Collider>();
		if (col == null || !col.enabled) return "refused: " + button.name + " is disabled (its collider is off)";
		var took = UICamera.Touch(button);
		if (took != button) return "refused: the touch on " + button.name + " went to " + (took == null ? "nothing" : Path(took));
		button.SendMessage("OnClick");
		Engine.Step();
		return null;
	}

	static string Path(GameObject go) => go.transform.parent == null ? go.name : go.transform.parent.name + "/" + go.name;

	/// A developer handler (HAX_/Hax_/Hack_, the settings' diamonds) that no button calls: refused without cheats, as the
	/// game shows its developer buttons only with GameManager.cheatsEnabled (GameManager.SetCheats).
	static bool Developer(string m) =>
		m.StartsWith("hax_", StringComparison.OrdinalIgnoreCase) || m.StartsWith("Hack_") || m == nameof(SettingsContainer.OnAddMoney);

	static bool Under(Transform t, string name)
	{
		for (; t != null; t = t.parent) if (t.name == name) return true;
		return false;
	}

	static object Convert(string arg, Type t)
	{
		if (t == typeof(string)) return arg;
		if (t.IsEnum) return Enum.Parse(t, arg);
		if (typeof(Component).IsAssignableFrom(t)) return Engine.Components<Component>().FirstOrDefault(c => t.IsInstanceOfType(c) && c.name == arg);
		if (t == typeof(GameObject)) return GameObject.Find(arg);
		return System.Convert.ChangeType(arg, t, CultureInfo.InvariantCulture);
	}

	public static Type FindType(string name) =>
		AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name is "Game" or "Stubs" or "Host")
			.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

	/// A cell that is not on the board on screen, said so (null when all are on it).
	static string OffBoard(IEnumerable<(int x, int y)> cells)
	{
		var board = UnityEngine.Object.FindObjectOfType<GameLogic>()?.BoardArr; // not the singleton's Instance: it would make one in the Town
		if (Board.CellToScreen == null || board == null) return "no board on screen";
		foreach (var (x, y) in cells)
			if (x < 0 || y < 0 || x >= board.GetLength(0) || y >= board.GetLength(1)) return "no cell " + x + "," + y + " on this board";
		return null;
	}

	/// A touch drag over board cells: each cell's world position through the camera to the screen, fed to Input
	/// (all taken before the touch, as a finger stays where it was when a spell destroys the cell under it).
	public static string Drag(List<(int x, int y)> cells)
	{
		string off = OffBoard(cells);
		if (off != null) return off;
		var points = cells.Select(Board.CellToScreen).ToList();
		for (int i = 0; i < points.Count; i++)
		{
			Input.SimulateTouch(points[i], i == 0 ? TouchPhase.Began : TouchPhase.Moved);
			Engine.Step();
		}
		Input.SimulateTouch(points[points.Count - 1], TouchPhase.Ended);
		Engine.Step();
		return "dragged " + string.Join(" ", cells.Select(c => c.x + "," + c.y));
	}

	/// Drag and drop in the UI, as NGUI's UICamera feeds it: the draggable on or under the object of that name (or the
	/// item of that id) is picked up and let go at the named surface's place, where what takes the touch gets the drop.
	public static string DragOnto(string item, string surface)
	{
		var go = Engine.Components<UIDragDropItem>().FirstOrDefault(d => Under(d.transform, item) || d.GetComponent<GameItem>()?.item?.Id.ToString() == item);
		var target = GameObject.Find(surface);
		if (go == null || target == null) return "nothing on screen named " + (go == null ? item : surface);
		var under = UICamera.Drag(go.gameObject, target, target.transform.position - go.transform.position);
		Engine.Step();
		if (under != target)
			return "refused: the drop on " + surface + " went to " + (under == null ? "nothing" : Path(under))
				+ (target.GetComponent<Collider>()?.enabled == true ? "" : " (" + surface + "'s collider is off)");
		var held = target.GetComponentInChildren<UIDragDropItem>();
		return "dragged " + item + " onto " + surface + ", which holds " + (held == null ? "nothing" : held.GetComponent<GameItem>()?.item?.Id.ToString() ?? held.name);
	}

	/// A finger held on a screen point for that long, then lifted; what takes the touch there in the UI (pressed) gets
	/// NGUI's OnPress(true), then OnPress(false) when it is lifted.
	public static void Hold(Vector2 point, float seconds, GameObject pressed = null)
	{
		pressed?.SendMessage("OnPress", true);
		Input.SimulateTouch(point, TouchPhase.Began);
		Engine.RunSeconds(seconds);
		pressed?.SendMessage("OnPress", false);
		Input.SimulateTouch(point, TouchPhase.Ended);
		Engine.Step();
	}

	/// A finger held on the middle of the screen (the intro's scenes are skipped so; the credits held still), through
	/// UICamera to what takes the touch there.
	static string HoldScreen(float seconds)
	{
		var point = new Vector2(Screen.width / 2, Screen.height / 2);
		var pressed = UICamera.TouchAt(point);
		Hold(point, seconds, pressed);
		return "held the screen " + seconds.ToString(CultureInfo.InvariantCulture) + " s" + (pressed == null ? "" : ", pressing " + Path(pressed));
	}

	/// Tilts the device: Input.acceleration, kept until the next tilt; a second of frames lets the town's layers follow.
	static string Tilt(Vector3 acceleration)
	{
		Input.acceleration = acceleration;
		Engine.RunSeconds(1f);
		var town = UnityEngine.Object.FindObjectOfType<TownLogic>();
		return "tilted " + acceleration + (town ? $", parallax layer 6 at ({town.Layer6.position.x:0.00}, {town.Layer6.position.y:0.00})" : "");
	}
}
