/*
 * Runs a spell research panel: a grid of spell slots that shows which spells are locked, owned or
 * equipped, plus a countdown for the one spell being unlocked. Awake collects the slots and links
 * each back to this component, and Start sets wasStarted so that OnEnable can refresh the slots
 * and restart the timer coroutine on every later enable. RefreshItems draws each slot from its
 * preset and the saved pack, and RefreshActiveItems then sets the equipped frames, so its result
 * wins. The coroutine polls the saved unlock id and start time each second and finishes the unlock
 * when the time runs out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MageLogic : MonoBehaviour {

	public ItemsPresetsManager itemsPresetsManager;
	public GameObject ItemPrefab;							// prafab for item
	public BackpackDragAndDropContainer[] ItemSlots;		// slots for items
	public GameObject container;							// container for items
	public UILabel timeLabel;								//label to show researching time

	public Transform reparentOnDrag;						// reparent onDrag to this. drag over all ui.

	/// <summary>
	/// Taken from the GameManager instance in play mode, or from the first GameManager found in the
	/// scene in the editor, the first time it is needed.
	/// </summary>
	PlayerSkillsPresets playerSkillsPresets;

	[HideInInspector]
	public string researchTimerStr;
	[HideInInspector]
	public int researchTimeLeft;


	/// <summary>
	/// Set only in Start; it keeps the first OnEnable, which Unity calls before Start, from
	/// refreshing before Start has run.
	/// </summary>
	bool wasStarted;

	void Awake(){
		// Slots assigned in the inspector are kept; otherwise every container under the container
		// object is collected, inactive ones included.
		if(ItemSlots == null){
			ItemSlots = container.GetComponentsInChildren<BackpackDragAndDropContainer>(true);
			var list = new List<BackpackDragAndDropContainer>(ItemSlots);

			// Walks backwards so that RemoveAt does not shift unvisited entries; it drops slots
			// whose parent object is inactive or is the prefab itself.
			for(var j = list.Count - 1; j >= 0; --j){
				GameObject itemGO = list[j].transform.parent.gameObject;
				if(!itemGO.activeSelf || itemGO == ItemPrefab){
					list.RemoveAt(j);
				}
			}
			ItemSlots = list.ToArray();
		}
		for(int i = 0; i < ItemSlots.Length; i++){
			ItemSlots[i].logicParent = this;
			if(reparentOnDrag){
				ItemSlots[i].reparentOnDrag = reparentOnDrag;
			}
		}
	}

	void Start(){

		//if spell was unlocked outside of this - we need to parse it
		PersistenceData.Instance.FixCurrentUnlockSpell();
		
		timeLabel.gameObject.SetActive(false);
		wasStarted = true;
		// Calls OnEnable by hand once, since the first real OnEnable was skipped while wasStarted
		// was false.
		OnEnable();
	}

	void OnEnable()
	{
		if(wasStarted){
			RefreshItems();
			RefreshActiveItems();
			// Stopping by name first keeps a single timer loop running when the panel is enabled
			// again.
			StopCoroutine("Do_ResearchTimeItems");
			StartCoroutine("Do_ResearchTimeItems");

			// With no spell under research, the saved start time is reset to DateTime.MinValue and
			// saved.
			if(PersistenceData.Instance.SaveData.currentMagicUnlockId == -1){
				PersistenceData.Instance.SaveData.currentMagicUnlockTime = DateTime.MinValue;
				PersistenceData.Instance.Save();
			}
		}
	}

	/// <summary>
	/// searches item slot from container
	/// </summary>
	/// <returns>slot object</returns>
	/// <param name="itemId">Item identifier.</param>
	public BackpackDragAndDropContainer GetSlotById(int itemId){
		// Returns the first slot whose GameItem holds a loaded item with this Id, or null when
		// none matches.
		for(int i = 0; i < ItemSlots.Length; i++){
			BackpackDragAndDropContainer dnd = ItemSlots[i];
			GameItem gi = dnd.GetComponentInChildren<GameItem>(true);
			//only gameItem
			if(gi && gi.item != null){
				if(gi.item.Id == itemId){
					return dnd;
				}				
			}
		}
		return null;
	}

	

	[ContextMenu("REBUILD ITEMS")]
	void RebuildItems(){
		// Clearing the array makes Awake scan the container again instead of keeping the inspector
		// list.
		ItemSlots = null;
		Awake();

		//destoy
		for(int i = 0; i < ItemSlots.Length; i++) {
			// Destroys each slot's parent object, apart from the prefab, so that old entries are
			// gone before new ones are built.
			if(ItemSlots[i] != null && ItemSlots[i].gameObject != ItemPrefab && ItemSlots[i].transform.parent.gameObject != ItemPrefab) {
				DestroyImmediate(ItemSlots[i].transform.parent.gameObject);
			}
		}
		ItemSlots = null;
		

		if(itemsPresetsManager == null){
			itemsPresetsManager = Resources.Load<ItemsPresetsManager>("ItemsPresetsManager");		
		}
		var collection = new List<ItemPreset>(itemsPresetsManager.magicPresets);
		//ItemID <30036

		if (playerSkillsPresets == null)
		{
			if (Application.isPlaying)
			{
				playerSkillsPresets = GameManager.Instance.playerSkillsPresets;
			}
			else
			{
				playerSkillsPresets = FindObjectOfType<GameManager>().playerSkillsPresets;
			}
		}

		int minMagicId = 30000;
		int maxMagicId = 30036;
		// Keeps presets with ids from 30000 to 30035; 30036 is excluded both by the equality test
		// and by nothing above it passing.
		collection.RemoveAll(p => p.id < minMagicId || p.id > maxMagicId || p.id == 30036);
		// Builds slots in ascending price order; for example, prices 5, 20 and 10 give slot order
		// 5, 10, 20.
		collection.Sort((a, b) => a.price.CompareTo(b.price));
		for(int i = 0; i < collection.Count; i++){
			ItemPreset ip = collection[i];
			//create item prafab
			GameObject go = NGUITools.AddChild(container, ItemPrefab);
			GameItem gi = go.GetComponentInChildren<GameItem>(true);
			gi.ItemID = ip.id;
			gi.SetItem(ip.id);

			//DragDropContainer/BackpackItem image
			Transform iconT = go.transform.Find("DragDropContainer/BackpackItem_Spell");
			iconT.GetComponent<UIButton>().normalSprite2D = ip.icon;
			go.transform.Find("LabelName").GetComponent<UILabel>().text = Localization.Get("item_name_" + ip.id);
		}

		// Scans again so that the new children become the slot array and get logicParent set.
		Awake();
	}

	[ContextMenu("Refresh Items")]
	public void RefreshItems(){
	
		if(itemsPresetsManager == null){
			itemsPresetsManager = Resources.Load<ItemsPresetsManager>("ItemsPresetsManager");		
		}
		List<ItemData> magicItemDataList = new List<ItemData>(); 
		if(Application.isPlaying){
			// Outside play mode the list stays empty, so no frame is switched on from it.
			magicItemDataList = PersistenceData.Instance.SaveData.PlyPack.itemsData.FindAll(it => Helpers.IsMagic(it.itemId));
		}

		if (playerSkillsPresets == null)
		{
			if (Application.isPlaying)
			{
				playerSkillsPresets = GameManager.Instance.playerSkillsPresets;
			}
			else
			{
				playerSkillsPresets = FindObjectOfType<GameManager>().playerSkillsPresets;
			}
		}

		for(int i = 0; i < ItemSlots.Length; i++){
			GameItem gi = ItemSlots[i].GetComponentInChildren<GameItem>(true);
			GameObject go = ItemSlots[i].transform.parent.gameObject;

			ItemPreset ip = itemsPresetsManager.GetPreset(gi.ItemID);
			// Each slot gets a new ItemData tagged as SHOP, replacing any it held before.
			gi.itemData = new ItemData();
			gi.itemData.containerType = BackpackDragAndDropContainer.CONTAINER_TYPE.SHOP;
			if(ip != null){
				//DragDropContainer/BackpackItem image
				Transform iconT = go.transform.Find("DragDropContainer/BackpackItem_Spell");
				iconT.GetComponent<UIButton>().normalSprite2D = ip.icon;

				UILabel label = go.transform.Find("SpellLabelName").GetComponent<UILabel>();
				label.text = Localization.Get("item_name_" + ip.id);

				//active
				GameObject goActive = go.transform.Find("FrameActive").gameObject;
				//Assign lock to Icons
				if(Application.isPlaying && ItemPrefab != go){
					//check unlock

					bool unlocked = PersistenceData.Instance.IsMagicUnlocked(ip.id);
					if(!unlocked){
						iconT.GetComponent<UIButton>().normalSprite2D = ip.iconLocked;
					}
				}

				//check is in inventory
				if( Application.isPlaying){
					if(magicItemDataList.Find(it => it.itemId == gi.ItemID) != null){
						goActive.SetActive(true);
					}
					else{
						goActive.SetActive(false);
					}
				}
			}

		}
	}

	[ContextMenu("Refresh Active Items")]
	public void RefreshActiveItems(){

		if(Application.isPlaying){
			//set frame actove
			List<int> magicItemIds = new List<int>();
			// Collects the ids held in inventory slots 2, 3 and 4; empty slots add nothing.
			GameItem gi = Holder.Instance.backpackLogic.GetInventoryItem(2);
			if(gi){
				magicItemIds.Add(gi.item.Id);
			}

			gi = Holder.Instance.backpackLogic.GetInventoryItem(3);
			if(gi){
				magicItemIds.Add(gi.item.Id);
			}

			gi = Holder.Instance.backpackLogic.GetInventoryItem(4);
			if(gi){
				magicItemIds.Add(gi.item.Id);
			}


			for(int i = 0; i < ItemSlots.Length; i++){
				GameObject goActive = ItemSlots[i].transform.parent.Find("FrameActive").gameObject;
				GameItem gi1 = ItemSlots[i].GetComponentInChildren<GameItem>(true);
				//set active
				if(magicItemIds.Contains(gi1.ItemID)){
					goActive.SetActive(true);
				}
				else{
					goActive.SetActive(false);
				}

				//check for timer if item is unlocking
				

				if(gi1.ItemID == PersistenceData.Instance.SaveData.currentMagicUnlockId){
					// Moves the countdown label onto the slot under research, then raises it 30
					// local units.
					timeLabel.gameObject.transform.position = gi1.transform.position;
					timeLabel.gameObject.transform.localPosition += new Vector3(0,30,0);
					timeLabel.gameObject.SetActive(true);
				}

			}
		}
	}

	public void RestartCorutine()
	{
		StopCoroutine("Do_ResearchTimeItems");
		StartCoroutine("Do_ResearchTimeItems");
	}

	IEnumerator Do_ResearchTimeItems()
	{
		

		Debug.LogWarning(" IEnumerator Do_ResearchTimeItems() : start corutine");

		string hours = "00";
		string minutes = "00";
		string seconds = "00";

		researchTimerStr = hours + ":" + minutes + ":" + seconds;		

		


		while (true)
		{
			int spellId = PersistenceData.Instance.SaveData.currentMagicUnlockId;
			// Unlock ids of -1 or 0 count as no research, and the label is hidden.
			if (spellId > 0)
			{
				ItemPreset ip = itemsPresetsManager.GetPreset(spellId);

				
				// Preset price is used as minutes of research time. Example: started at 12:00 with
				// price 90, so the unlock is due at 13:30; at 13:00 the label shows 00:30:00.
				DateTime dtToUnlock = PersistenceData.Instance.SaveData.currentMagicUnlockTime.AddMinutes(ip.price);
				TimeSpan timeleft = dtToUnlock - DateTime.Now;

				researchTimeLeft = (int)timeleft.TotalSeconds;
				
				// Pads each component to two digits; only the Hours, Minutes and Seconds
				// components of the TimeSpan are shown.
				hours = (timeleft.Hours < 10 ? "0" + timeleft.Hours.ToString() : timeleft.Hours.ToString());
				minutes = (timeleft.Minutes < 10 ? "0" + timeleft.Minutes.ToString() : timeleft.Minutes.ToString());
				seconds = (timeleft.Seconds < 10 ? "0" + timeleft.Seconds.ToString() : timeleft.Seconds.ToString());

				researchTimerStr = hours + ":" + minutes + ":" + seconds;
				timeLabel.text = researchTimerStr;
				if (researchTimeLeft <= 0)
				{
					// The unlock is written and saved and the id is cleared before the refresh, so
					// the next tick sees no research in progress.
					PersistenceData.Instance.SetMagicUnlocked(spellId, true, true);
					PersistenceData.Instance.SaveData.currentMagicUnlockId = -1;
					PersistenceData.Instance.Save();
					RefreshItems();

					timeLabel.gameObject.SetActive(false);

					if (PersistenceData.Instance.GetMagicUnlockedCount ( ) >= 33)
					{
						AchievementsManager.TriggerAchievement ( AchivementType.UnlockAllMagicSpells );
					}
				}
			} else {
				timeLabel.gameObject.SetActive(false);
			}
			yield return new WaitForSeconds(1);
		}
		
	}
}
