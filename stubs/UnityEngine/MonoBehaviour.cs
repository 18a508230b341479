// Stands in for Unity's engine API: MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var r = Engine.Call(this, methodName, value, out bool found) as IEnumerator;
			if (!found) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return r == null ? null : Engine.StartCoroutine(this, r, methodName);
		}
		public void StopCoroutine(string methodName) { foreach (var c in Engine.coroutines.Where(c => c.owner == this && c.method == methodName)) c.done = true; }
		public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines.Where(c => c.owner == this && c.root == routine)) c.done = true; }
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
		public void StopAllCoroutines() { foreach (var c in Engine.coroutines.Where(c => c.owner == this)) c.done = true; }

		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, at = Time.time + time });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double resumeAt;
		internal int lastFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		/// <summary>
		/// The wait counts the simulated clock, which Time advances by one fixed frame step per
		/// Engine step, not the wall clock that Unity's WaitForSecondsRealtime reads; so a 2 s wait
		/// ends after as many steps as 2 s of frames, however fast the run goes.
		/// </summary>
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}

	/// A scene load from SceneManager.LoadSceneAsync: progress reaches 0.9 on the next frame; while
	/// allowSceneActivation is false it stays there; once allowed, the scene loads at the end of a later frame and isDone turns true.
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}
}
