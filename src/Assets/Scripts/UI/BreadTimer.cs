/*
 * Regenerates bread over real time using the count and last-bread timestamp kept in
 * PersistenceData. Once per second, while below MAX_BREAD_COUNT and autoAddBreads is set, it adds
 * one bread per full BREAD_WAIT_TIME seconds elapsed since that timestamp.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BreadTimer : MonoBehaviour {
	public int timeGrow;
	public TimeSpan span;
	public TimeSpan spanMax;
	public bool autoAddBreads = true;
	public List<EventDelegate> onBreadAdded = new List<EventDelegate>();

	#region MonoBeh

	void Awake () {
		// BREAD_WAIT_TIME is in seconds; spanMax is the full wait for one bread.
		spanMax = new TimeSpan(0, 0, Declarations.BREAD_WAIT_TIME);
	}

	void Start () {
		StartCoroutine("Do_CheckBreadsTime");
	}

	IEnumerator Do_CheckBreadsTime () {
		int breadCount = MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount();
		int breadsToAdd = 0;

		DateTime lastTimeBred = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.timeSinceLastBread;
		span = DateTime.Now.Subtract(lastTimeBred);
		timeGrow = ((int)span.TotalSeconds);
		breadsToAdd = timeGrow / Declarations.BREAD_WAIT_TIME;

		if (breadCount < Declarations.MAX_BREAD_COUNT) {
			if (breadsToAdd > 0) {
				if (autoAddBreads) {
					breadCount = Mathf.Min(Declarations.MAX_BREAD_COUNT, breadCount + breadsToAdd);
					lastTimeBred = DateTime.Now;
					span = DateTime.Now.Subtract(lastTimeBred);
					timeGrow = ((int)span.TotalSeconds);
					breadsToAdd = timeGrow / Declarations.BREAD_WAIT_TIME;

					MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(breadsToAdd, false);
					EventDelegate.Execute(onBreadAdded);
				}
			}
		}

		// Rereads the count and timestamp every tick so changes made elsewhere, such as spending
		// bread, are picked up. Integer division means 2.5 elapsed wait periods add 2 breads.
		while (true) {
			breadCount = MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount();
			lastTimeBred = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.timeSinceLastBread;

			if (breadCount < Declarations.MAX_BREAD_COUNT) {
				span = DateTime.Now.Subtract(lastTimeBred);
				timeGrow = ((int)span.TotalSeconds);
				breadsToAdd = timeGrow / Declarations.BREAD_WAIT_TIME;
				if (breadsToAdd > 0) {
					if (autoAddBreads) {
						MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(breadsToAdd, false);
						breadCount = MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount();
						lastTimeBred = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.timeSinceLastBread;

						span = DateTime.Now.Subtract(lastTimeBred);
						timeGrow = ((int)span.TotalSeconds);
						breadsToAdd = timeGrow / Declarations.BREAD_WAIT_TIME;
					}
				}
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	#endregion

	/// <summary>
	/// Remaining wait is the full wait minus time elapsed since the stored timestamp. With a
	/// 300-second wait and 120 seconds elapsed, 180 seconds remain. It goes negative once overdue.
	/// </summary>
	public TimeSpan GetSpanLeft() {
		return spanMax.Subtract(DateTime.Now.Subtract(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.timeSinceLastBread));
	}

	#region DEBUG

	/// <summary>
	/// Inspector context-menu helpers to log the count or change it by one bread.
	/// </summary>
	[ContextMenu("Check Breads")]
	void CheckBreadCount() {
		Debug.Log("Breads: " + MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount());
	}

	[ContextMenu("Bread Remove")]
	void TestBreadRemove() {
		MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(-1, false);
	}

	[ContextMenu("Bread Add")]
	void TestBreadAdd() {
		MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(1, false);
	}

	#endregion
}
