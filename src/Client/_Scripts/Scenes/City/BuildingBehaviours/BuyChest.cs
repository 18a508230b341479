/*
 * Shows a chest's diamond cost on a label and, on click, opens the shop chest popup with that same
 * id and cost.
 */
using UnityEngine;

public class BuyChest : MonoBehaviour {
	public UILabel labelCost;
	
	// chest id
	public int chestId = 70000;

	void Start () {
		// The label is optional; without it only the click handler works.
		if (labelCost) {
			labelCost.text = Helpers.GetChestDiamCost(chestId).ToString();
		}
	}

	public void OnClickChest () {
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

		MonoBehaviourSingleton<Holder>.Instance.openChestPopup.OpenPupupInShop(chestId, Helpers.GetChestDiamCost(chestId));
	}
}
