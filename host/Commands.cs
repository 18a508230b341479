// The start's commands: tap, drag, wait, show, quit (see README).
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
			case "hold": output.WriteLine(BoardHud.Hold(ParseCell(parts[1]), parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : 1.2f)); break;
			case "drag": output.WriteLine(Drag(parts.Skip(1).Select(ParseCell).ToList())); break;
			default: output.WriteLine("unknown command: " + parts[0]); break;
		}
		return true;
	}

	static (int x, int y) ParseCell(string s)
	{
		var xy = s.Split(',');
		return (int.Parse(xy[0]), int.Parse(xy[1]));
	}

	/// A button wired to Component.Method, as an NGUI EventDelegate calls it: the first active component of that type
	/// (`Object/Component.Method`: the first one on or under the object of that name, e.g. one dungeon pin of the map).
	public static string Tap(string target, string arg)
	{
		int dot = target.LastIndexOf('.'), slash = target.IndexOf('/');
		string typeName = target.Substring(slash + 1, dot - slash - 1), method = target.Substring(dot + 1), scope = slash < 0 ? null : target.Substring(0, slash);
		var type = FindType(typeName);
		if (type == null) return "no such component: " + typeName;
		var comp = Engine.Components<Component>().FirstOrDefault(c => type.IsInstanceOfType(c) && (scope == null || Under(c.transform, scope)));
		if (comp == null) return "nothing on screen has " + typeName;
		var m = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
			.Where(x => x.Name == method && x.GetParameters().Length <= (arg == null ? 0 : 1)).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
		if (m == null) return "no such handler: " + target;
		var ps = m.GetParameters();
		object[] values = ps.Length == 0 ? new object[0] : new[] { Convert(arg, ps[0].ParameterType) };
		try { m.Invoke(comp, values); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return "tap " + target + " failed: " + e.InnerException.Message; }
		Engine.Step();
		return "tapped " + target;
	}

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
		if (t == typeof(GameObject)) return Engine.AllObjects.FirstOrDefault(g => g.name == arg);
		return System.Convert.ChangeType(arg, t, CultureInfo.InvariantCulture);
	}

	public static Type FindType(string name) =>
		AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name is "Game" or "Stubs" or "Host")
			.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

	/// A touch drag over board cells: each cell's world position through the camera to the screen, fed to Input.
	public static string Drag(List<(int x, int y)> cells)
	{
		if (Board.CellToScreen == null) return "no board on screen";
		for (int i = 0; i < cells.Count; i++)
		{
			Input.SimulateTouch(Board.CellToScreen(cells[i]), i == 0 ? TouchPhase.Began : TouchPhase.Moved);
			Engine.Step();
		}
		Input.SimulateTouch(Board.CellToScreen(cells[cells.Count - 1]), TouchPhase.Ended);
		Engine.Step();
		return "dragged " + string.Join(" ", cells.Select(c => c.x + "," + c.y));
	}
}
