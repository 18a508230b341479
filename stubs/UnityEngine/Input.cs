// Stands in for Unity's engine API: Input, fed by the start and tests instead of a device.
//
// Simulation (static methods the start calls before Engine.Step):
//   Input.SimulateTouch(Vector2 pos, TouchPhase phase, int fingerId = 0)  adds a touch to the next frame's Input.touches.
//       Finger 0 also drives the mouse as Unity does on phones: mousePosition follows it, Began presses button 0
//       (GetMouseButtonDown/GetButtonDown("Fire1") for that frame), Ended/Canceled releases it.
//   Input.SimulateMouse(Vector2 pos, bool pressed)  moves the mouse; a press gives Down for the next frame.
//   Input.SimulateKey(KeyCode key)  GetKeyDown(key) is true for the next frame.
//   Input.acceleration  settable (zero by default).
//   Input.ClearSimulated()  forgets all of it.
// Touches, Down edges and key presses last for exactly one Engine.Step (cleared at its end); the mouse position
// and the held button last until changed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27, Space = 32, P = 112, Z = 122 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float pressure;
	}

	public static class Input
	{
		static readonly List<Touch> frameTouches = new List<Touch>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseHeld, mouseDown;
		public static bool touchPressureSupported = false;
		public static Vector3 acceleration { get; set; }
		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches => frameTouches.ToArray();

		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		/// "Fire1" is mouse button 0.
		public static bool GetButton(string buttonName) => buttonName == "Fire1" && mouseHeld;
		public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && mouseDown;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

		public static void SimulateTouch(Vector2 pos, TouchPhase phase, int fingerId = 0)
		{
			var last = frameTouches.Where(t => t.fingerId == fingerId).Select(t => (Vector2?)t.position).LastOrDefault();
			frameTouches.RemoveAll(t => t.fingerId == fingerId);
			frameTouches.Add(new Touch { fingerId = fingerId, phase = phase, position = pos, deltaPosition = last.HasValue ? pos - last.Value : Vector2.zero, pressure = 1f });
			if (fingerId == 0) SimulateMouse(pos, phase != TouchPhase.Ended && phase != TouchPhase.Canceled);
		}
		public static void SimulateMouse(Vector2 pos, bool pressed)
		{
			mousePosition = pos;
			if (pressed && !mouseHeld) mouseDown = true;
			mouseHeld = pressed;
		}
		public static void SimulateKey(KeyCode key) => keysDown.Add(key);
		public static void ClearSimulated()
		{
			frameTouches.Clear(); keysDown.Clear();
			mouseHeld = mouseDown = false;
			mousePosition = Vector3.zero; acceleration = Vector3.zero;
		}
		internal static void EndFrame() { frameTouches.Clear(); keysDown.Clear(); mouseDown = false; }
	}
}
