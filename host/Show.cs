// What `show` prints: the scene, the open panels, the labels' texts, and what each scene view adds (the board, the hero).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Show
{
	static readonly string[] panelSuffixes = { "Container", "Popup", "Screen", "Window", "Menu", "Logic" };
	/// Extra views of the scene (the board, the hero's stats), added by the scene builders.
	public static readonly List<Action<TextWriter>> Views = new List<Action<TextWriter>>();

	public static void Print(TextWriter o)
	{
		o.WriteLine("scene: " + SceneManager.GetActiveScene().name + "   time: " + Time.time.ToString("0.00") + "s");
		var panels = Engine.Components<MonoBehaviour>().Select(c => c.GetType().Name)
			.Where(n => panelSuffixes.Any(n.EndsWith)).Distinct().OrderBy(n => n);
		o.WriteLine("open: " + string.Join(", ", panels));
		foreach (var label in Engine.Components<UILabel>().Where(l => !string.IsNullOrEmpty(l.text)))
			o.WriteLine("  " + label.name + ": " + label.text.Replace("\n", " | "));
		foreach (var view in Views) view(o);
	}
}
