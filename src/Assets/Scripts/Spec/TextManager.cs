/*
 * Builds a pool of Size TextAnim labels under the "Anchor" child. PlaceText merges new numbers
 * into a recent label at the same spot or starts a free label.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextManager : MonoBehaviourSingleton<TextManager>  {

	public GameObject ItemPrefab;
	private Transform anchor;
	public int Size = 20;
	private List<TextAnim> textArry = new List<TextAnim>();

	void Awake () {
		anchor = transform.Find("Anchor");
		
		// Size-1 clones are made because the prefab instance itself becomes the last pool member:
		// with Size 20, 19 clones plus the prefab give 20.
		for(int i=0; i<Size-1; i++) {
			GameObject go = (GameObject)GameObject.Instantiate(ItemPrefab);
			go.name = ItemPrefab.name;
			go.transform.position = Declarations.TRASH;
			go.transform.parent = anchor;
			
			textArry.Add(go.GetComponent<TextAnim>());
		}
		
		ItemPrefab.transform.parent = anchor;
		ItemPrefab.transform.position = Declarations.TRASH;

		textArry.Add(ItemPrefab.GetComponent<TextAnim>());
	}

	/// <summary>
	/// If every label is in use and none can merge, the number is not shown.
	/// </summary>
	public void PlaceText(int text, Vector3 position, Color color) {
		for (int i=0; i<textArry.Count; i++) {
			if(textArry[i].IsInUse() && textArry[i].CanRelaunch(position)) {
				textArry[i].transform.position = position;
				textArry[i].ReLaunch(text, color);
				return;
			}
		}

		for (int i=0; i<textArry.Count; i++) {
			if(!textArry[i].IsInUse()) {
				textArry[i].transform.position = position;
				textArry[i].Lunch(text, color);
				return;
			}
		}
	}

	void Update () {
		// Pressing P shows a test value of -30 at the origin.
		if(Input.GetKeyDown(KeyCode.P)) {
			PlaceText(-30, Vector3.zero, Color.red);
		}
	}
}
