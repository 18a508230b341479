/*
 * Moves a fixed pool of sprite renderers onto the given world points to show a selection
 * highlight, clearing every renderer first.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectorManager : MonoBehaviourSingleton<SelectorManager> {

	public Sprite SpriteSelect;
	public List<SpriteRenderer> spriteArry = new List<SpriteRenderer>();

	public void Unselect() {
		for(int i=0; i<spriteArry.Count; i++) {
			spriteArry[i].sprite = null;
		}
	}

	/// <summary>
	/// Points beyond the pool size are ignored, and renderers beyond the point count stay cleared.
	/// </summary>
	public void Select (List<Vector3> arry) {
		Unselect();

		for(int i=0; i<arry.Count && i<spriteArry.Count; i++) {
			spriteArry[i].transform.position = arry[i];
			spriteArry[i].sprite = SpriteSelect;
		}
	}
}
