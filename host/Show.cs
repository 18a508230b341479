// What `show` prints: the scene and language, the open panels, the main camera, the sounds playing, the labels' texts, and what each scene view adds (the board, the hero).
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
		o.WriteLine("scene: " + SceneManager.GetActiveScene().name + "   time: " + Time.time.ToString("0.00") + "s   language: " + Localization.language);
		var panels = Engine.Components<MonoBehaviour>().Select(c => c.GetType().Name)
			.Where(n => panelSuffixes.Any(n.EndsWith)).Distinct().OrderBy(n => n);
		o.WriteLine("open: " + string.Join(", ", panels));
		var cam = Camera.main;
		if (cam != null) o.WriteLine($"camera: ({cam.transform.position.x:0.00}, {cam.transform.position.y:0.00})  size {cam.orthographicSize:0.00}");
		o.WriteLine("sounds: " + string.Join(", ", Engine.Components<AudioSource>().Where(a => a.isPlaying).Select(a => a.name)));
		foreach (var label in Engine.Components<UILabel>().Where(l => !string.IsNullOrEmpty(l.text)))
			o.WriteLine("  " + label.name + ": " + label.text.Replace("\n", " | "));
		if (Engine.Components<SettingsContainer>().Count > 0) // the settings' camera toggle, kept in PlayerPrefs
			o.WriteLine("settings: centercam " + (PlayerPrefs.HasKey("centercam") ? PlayerPrefs.GetInt("centercam").ToString() : "not saved"));
		foreach (var credits in Engine.Components<ScrollCreditsAnim>()) // the credits' scroll, up by itself unless a finger holds it
			o.WriteLine($"credits: scrolled {credits.scrollView.transform.localPosition.y:0}");
		foreach (var view in Views) view(o);
	}
}
