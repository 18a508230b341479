// Stands in for NGUI's EventDelegate: a target component and the name of its method (what a callback to a component's own
// method becomes, so that Instantiate points it at the clone), or any other callback; run by buttons, tweens and toggles.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	Callback mCall;
	MethodInfo mMethod;

	public EventDelegate(Callback call)
	{
		if (call.Target is MonoBehaviour mb && !call.Method.IsDefined(typeof(CompilerGeneratedAttribute), false))
		{
			target = mb;
			methodName = call.Method.Name;
			mMethod = call.Method;
		}
		else mCall = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
		mMethod = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
	}

	public bool Execute()
	{
		if (mCall != null)
		{
			mCall();
			return true;
		}
		if (target == null || mMethod == null) return false;
		try { mMethod.Invoke(target, null); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	/// Runs every delegate still in the list (a handler may change the list); one-shot delegates are removed first.
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || !list.Contains(del)) continue;
			if (del.oneShot) list.Remove(del);
			del.Execute();
		}
	}
}
