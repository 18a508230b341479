/*
 * Keeps the backpack screen's slot widgets and the saved PlayerBackpack arrays in step. Awake
 * builds the equipment, chest and backpack slot lists and makes the backpack cells. Start wipes or
 * seeds the saved data and then loads each saved item into a cell through AddItemPrefab.
 * SaveBackpack later writes the cells' contents back into those arrays. Item widgets live as
 * children of slot cells, so most lookups search a cell's children for a GameItem. A category
 * filter, cycled in a fixed order, decides which grid cells show and drives the custom grid sort,
 * while ToggleBackpack and OnClose open and close the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;


public class BackpackLogic : MonoBehaviour
{
	
	/// <summary>
	/// Backpack cells in grid order; an index here is the backpack slot id that SaveBackpack writes
	/// into playerBackpack.Backpack and into each item's data.
	/// </summary>
	private List<BackpackDragAndDropContainer> BackpackSlots = new List<BackpackDragAndDropContainer>();
	
    /// <summary>
    /// Current filter category; LoadBackpackInventory sets it to ALL and changeGroup advances it.
    /// </summary>
    GROUP_TYPE groupType;
	
	public UILabel TxtGroupItem;
	
	public GameObject BackpackPrefab;
	
	public GameObject prefabFrameItemSlot;
	public GameObject chestGlowsPrefab;
	public GameObject chestSliderPrefab;
	public GameObject chestCompletePrefab;
	public UILabel chestLabelOpenPrefab;
	public GameObject diamondPrefab;
	public GameObject chestTimerPrefab;
	public GameObject chestStartPrefab;
    public GameObject chestParticlePrefab;
    public GameObject chestAdPrefab;

	public GameObject backpackRowsChestsContainer;
	public GameObject backpackRowsItemsContainer;
	
	public UI2DSprite SpriteIcon;

	[HideInInspector]
	public UIGrid backpackSlotsGrid = null;
	
	public UISlider BackpackSlider;
	
	/// <summary>
	/// Minimum number of backpack cells; CreateAllSlots raises it when more non-chest items are
	/// saved.
	/// </summary>
	public int backpackItemCount= 20;
	
	public GameObject BackpackSlotsContainer;
	public GameObject InventorySlotsContainer;

	/// <summary>
	/// Equipment cells; most lookups match a cell's own slotId rather than its array index, because
	/// SaveBackpack uses slotId as the index into the saved inventory array.
	/// </summary>
	BackpackDragAndDropContainer[] InventorySlots;
	
	public GameObject ChestSlotsContainer;
	/// <summary>
	/// Chest cells; here the array index is the chest slot id.
	/// </summary>
	BackpackDragAndDropContainer[] ChestSlots;
	
	/// <summary>
	/// Saved backpack data taken from PersistenceData in Awake; its arrays and item data lists are
	/// read and written throughout.
	/// </summary>
	PlayerBackpack playerBackpack;

	/// <summary>
	/// Static, so one list is shared by every BackpackLogic, and disabling any instance destroys
	/// everything queued here.
	/// </summary>
	public static List< GameObject > objectsToDestroyOnClose = new List<GameObject>();
	
	[NonSerialized]
	public bool wasInit = false;
	
	void Awake()
	{
		// Setup runs again on any call made before wasInit is set, including calls from
		// SaveBackpack; once it is set, Awake does nothing.
		if( ! wasInit )
		{
			playerBackpack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
			
			// Containers not wired in the inspector are found by scene object name.
			if( InventorySlotsContainer == null )
			{
				InventorySlotsContainer = GameObject.Find("InventoryElementsContainer");
			}
			
			if( ChestSlotsContainer == null )
			{
				ChestSlotsContainer = GameObject.Find("ChestElementsContainer");
			}
			
			
			if( backpackSlotsGrid == null )
			{
				this.SetBackpackGrid();
			}
			
			if( InventorySlots == null )
			{
				InventorySlots = InventorySlotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>(true);
			}
			
			if( ChestSlots == null )
			{
				ChestSlots = ChestSlotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>(true);
			}
			
			// Every cell needs logicParent so its drag and drop handling can call back into this
			// component.
			for (int i = 0; i < InventorySlots.Length; i++) 
			{
				InventorySlots[i].logicParent = this;
			}
			
			for (int i = 0; i < ChestSlots.Length; i++) 
			{
				ChestSlots[i].logicParent = this;
			}
			
			// Existing cells under the item rows are destroyed before new ones are made, so a
			// repeated setup does not leave duplicate cells.
			ClearSlots();
			
			CreateAllSlots();
			
			UpdateAllBackpackInventoryFrames();
		}
	}

	void OnEnable()
	{
		UpdateItemsCount();
	}

	void OnDisable()
	{
		DestroyObjectsToDestroyOnClose();
	}
   
	public void UpdateItemsCount()
	{
		ItemsPresetsManager manager = GameManager.Instance.itemsPresetsManager;
		int currentItemsCount = manager.weaponPresets.Count;
			  currentItemsCount += manager.armorPresets.Count;
	}

	public void UpdateAllBackpackInventoryFrames()
	{
		for (int i = 0; i < BackpackSlots.Count; i++) 
		{
			BackpackSlots[i].UpdateFrame();
        }

		for (int i = 0; i < InventorySlots.Length; i++) 
		{
			InventorySlots[i].UpdateFrame();
		}
	}
	
	/// <summary>
	/// Children are destroyed from the last index down, so removing one does not shift the indexes
	/// still to be visited; DestroyImmediate removes them at once rather than at frame end.
	/// </summary>
	private void ClearSlots()
	{
		BackpackSlots.Clear();
		
		int itemChildCount = backpackRowsItemsContainer.transform.childCount;
		
		for (int i = itemChildCount - 1; i >= 0; i--)
		{
			DestroyImmediate (backpackRowsItemsContainer.transform.GetChild (i).gameObject);		
		}
	}
	
	/// <summary>
	/// Instantiates one backpack cell under the item rows, wires it to this component and to the
	/// drag reparent transform, and appends it to BackpackSlots. Passing resetGrid true reruns the
	/// filter and grid layout after adding; the Contains check keeps a cell from being listed
	/// twice.
	/// </summary>
	public BackpackDragAndDropContainer AddNewSlot( bool resetGrid )
	{
		GameObject obj = NGUITools.AddChild( backpackRowsItemsContainer, prefabFrameItemSlot ); 
		
		BackpackDragAndDropContainer sc = obj.GetComponent<BackpackDragAndDropContainer>();
		
		sc.logicParent = this;
		
		sc.reparentOnDrag = reparetnItemsInDrag;		
		
		if( resetGrid )
		{
			RepositionItems();
		}
		
		if( ! BackpackSlots.Contains( sc ) )
		{
			BackpackSlots.Add( sc );
		}
		
		return (sc);
	}

	/// <summary>
	/// Counts saved backpack entries that are positive and not chests, then makes
	/// max(backpackItemCount, that count) cells. Example: a minimum of 20 and 23 saved items gives
	/// 23 cells, and backpackItemCount becomes 23.
	/// </summary>
	private void CreateAllSlots()
	{
		int backpackItemsCount = 0;
		
		for (int i = 0; i < playerBackpack.Backpack.Length; i++) 
		{
			int currentBackpackItemId = playerBackpack.Backpack[i];
			if( currentBackpackItemId > 0 && !Helpers.IsChest( currentBackpackItemId) )
			{
				backpackItemsCount++;
			}
		}
		
		int finalBackpackItemCount = (backpackItemCount > backpackItemsCount ) ? backpackItemCount : backpackItemsCount;

		backpackItemCount = finalBackpackItemCount;
		
		for (int i = 0; i < finalBackpackItemCount; i++) 
		{
			AddNewSlot(false);
		}
		
		RepositionItems();
		
		UIScrollView scrollView = backpackRowsItemsContainer.GetComponent<UIScrollView>();
		
		scrollView.ResetPosition();
		
		// The list is then rebuilt from every BackpackDragAndDropContainer under
		// BackpackSlotsContainer, inactive ones included, so its order follows the hierarchy. The
		// loop below re-wires each cell and sets reparentOnDrag only where it is still null.
		BackpackSlots = new List<BackpackDragAndDropContainer>( BackpackSlotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>(true) );
		
		for (int i = 0; i < BackpackSlots.Count; i++) 
		{
			BackpackSlots[i].logicParent = this;
			if( BackpackSlots[i].reparentOnDrag == null )
			{
				BackpackSlots[i].reparentOnDrag = reparetnItemsInDrag;
			}
		}
	}
	
	[ContextMenu("Sort")]
	public void SortItems()
	{
		
	}
	
	/// <summary>
	/// Transform handed to each backpack cell as its reparentOnDrag target.
	/// </summary>
	public Transform reparetnItemsInDrag;
	
	/// <summary>
	/// Inspector switch: turning it on runs SortItems once on the next Update and turns itself off
	/// again.
	/// </summary>
	public bool test;
	
	void Update()
	{
		if( test )
		{
			test = false;
			SortItems();
		}
	}

	/// <summary>
	/// BackpackLogic Initialize  function
	/// </summary>
	public void Initialize()
	{
		// Calls Awake and Start directly, so setup can happen before Unity would call them, for
		// example when AddItemPrefab is reached first. Start already sets wasInit on its first
		// run.
		Awake();
		Start ();	 
		wasInit = true;
	}
	
	/// <summary>
	/// BackpackLogic Start function
	/// </summary>
	void Start ()
	{
		// wasInit is set before loading, so the AddItemPrefab calls inside LoadBackpackInventory
		// do not call Initialize again.
		if( ! wasInit )
		{
			wasInit = true;
			
			LoadBackpackUnlockRows();
			
			bool forceSave = false;
			PlayerStatsSO statsSO = MonoBehaviourSingleton<PlayerLogic>.Instance.playerStatsSO;

			// A flag on the player stats asset wipes the backpack, chests and inventory, which
			// makes the seeding below run.
			if( statsSO.forceLoadNewItems )
			{
				playerBackpack.CleanBackpack();
				playerBackpack.CleanChests();
				playerBackpack.CleanInventory();
			}
			
			// With no items saved, the slot and item lists on the stats asset seed the chests,
			// backpack, magic and inventory. The result is then saved at once rather than on the
			// next frame.
			if( playerBackpack.GetItemAmount() == 0 )
			{
				playerBackpack.InitBackpackItemsTEMPChest( statsSO.chest_slotId_ItemId);
				playerBackpack.InitBackpackItemsTEMPBackpack( statsSO.backpack_slotId_ItemId);
				playerBackpack.InitBackpackItemsTEMPMagic( statsSO.magic_slotId_ItemId );
				playerBackpack.InitBackpackItemsTEMPInventory( statsSO.inventory_slotId_ItemId );
				forceSave = true;
			}
			
			LoadBackpackInventory();		

			if( forceSave )
			{
				MonoBehaviourSingleton<PersistenceData>.Instance.Save();
			}
		}
	}
	
	
	/// <summary>
	/// Indexes BackpackSlots directly; gives null when that cell is empty.
	/// </summary>
	public GameItem GetBackpackItem( int itemSlot )
	{
		GameItem gi = BackpackSlots[itemSlot].GetComponentInChildren<GameItem>(true);
		return gi;
	}
	
	/// <summary>
	/// Returns the item in the first backpack cell, in list order, whose id matches, or null if
	/// none does.
	/// </summary>
	public GameItem GetBackpackItemById( int itemId )
	{
		GameItem gi = null;
		
		for (int i = 0; i < BackpackSlots.Count; i++) 
		{
			BackpackDragAndDropContainer slot = BackpackSlots[i];
			GameItem slotItem = slot.GetComponentInChildren<GameItem>(true);
			if( slotItem && slotItem.item.Id == itemId )
			{
				gi = slotItem;
				break;
			}		
		}
		
		return gi;
	}

	/// <summary>
	/// Searches backpack cells, then equipment cells; chest cells are not searched.
	/// </summary>
	public GameItem GetItemById(int itemId)
	{
		GameItem gi = GetBackpackItemById(itemId);
		if(gi != null)
			return gi;

		gi = GetInventoryItemById(itemId);
		if(gi != null)
			return gi;
		
		return null;
	}
	
	/// <summary>
	/// The chest slot id is the array index; gives null when that chest cell is empty.
	/// </summary>
	public GameItem GetChestItem( int itemSlot )
	{
		GameItem gi = ChestSlots[itemSlot].GetComponentInChildren<GameItem>(true);
		return gi;
	}
	
	public List< GameItem > GetChestsGameItems()
	{
		List< GameItem > list = new List<GameItem>();
		
		for (int i = 0; i < ChestSlots.Length; i++) 
		{
			GameItem gi = ChestSlots[i].GetComponentInChildren<GameItem>(true);
			if( gi )
			{
				list.Add( gi );
			}
		}
		
		return list;		
	}

	/// <summary>
	/// Matches the cell's slotId first; if no cell matches, it treats itemSlot as an array index
	/// instead.
	/// </summary>
	public GameItem GetInventoryItem( int itemSlot )
	{
		for (int i = 0; i < InventorySlots.Length; i++) 
		{
			if( InventorySlots[i].slotId == itemSlot )
			{
				return InventorySlots[i].GetComponentInChildren<GameItem>(true);
			}
		}
		
		GameItem gi = InventorySlots[itemSlot].GetComponentInChildren<GameItem>(true);
		return gi;
	}
	
	public GameItem GetInventoryItemById( int itemId )
	{
		for (int i = 0; i < InventorySlots.Length; i++) 
		{
			GameItem gi = InventorySlots[i].GetComponentInChildren<GameItem>(true);
			if ( gi != null && gi.item.Id == itemId)
			{
				return gi;
			}			
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the child item of the first equipment cell whose accepted type matches, which is
	/// null if that cell is empty; returns null if no cell accepts the type.
	/// </summary>
	public GameItem GetInventoryItem( Item.TYPE itemSlotType )
	{		
		for (int i = 0; i < InventorySlots.Length; i++) 
		{
			if( InventorySlots[i].ValidItemType == itemSlotType )
			{
				return InventorySlots[i].GetComponentInChildren<GameItem>(true);
			}			
		}
		return null;
	}
	
	/// <summary>
	/// Maps a cell to the slot id used in the saved arrays: its own slotId for equipment, and its
	/// list or array index for backpack and chest cells. A cell that is not found, or has another
	/// container type, logs an error and returns -1.
	/// </summary>
	public int GetSlotId( BackpackDragAndDropContainer slot )
	{
		if( slot.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY )
		{
			return slot.slotId;			
		}
		else if( slot.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK )
		{
			for (int i = 0; i < BackpackSlots.Count; i++) 
			{
				if( BackpackSlots[i] == slot )
				{
					return i;
				}
			}
		}
		else if( slot.ContainerType == BackpackDragAndDropContainer.CONTAINER_TYPE.CHESTS )
		{
			for (int i = 0; i < ChestSlots.Length; i++) 
			{
				if( ChestSlots[i] == slot )
				{
					return i;
				}
			}
		}
		
		
		
		Debug.LogError("wrong slot");
		return -1;
	}

	
	/// <summary>
	/// Reads the saved chest array, not the cells, and returns the first index holding 0 or less,
	/// or -1 when every entry is taken.
	/// </summary>
	public int GetBackbackFreeSlotId_Chest()
	{
		PlayerBackpack backpack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
		
		int freeSlotId = -1;
		for (int i = 0; i < backpack.ChestSlots.Length; i++) 
		{
			if( backpack.ChestSlots[i] <= 0 )
			{
				freeSlotId = i;
				break;
			}
		}
		
		return freeSlotId;
	}
	
	/// <summary>
	/// Same search over the saved backpack array; returns -1 when it is full.
	/// </summary>
	public int GetBackbackFreeSlotId_Item()
	{
		PlayerBackpack backpack = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyPack;
		
		int freeSlotId = -1;
		for (int i = 0; i < backpack.Backpack.Length; i++) 
		{
			if( backpack.Backpack[i] <= 0 )
			{
				freeSlotId = i;
				break;
			}
		}
		
		return freeSlotId;
		
	}
	
	/// <summary>
	/// Editor context menu helper that logs the first two magic slot references.
	/// </summary>
	[ContextMenu("Check Slot")]
	void CheckSlot()
	{
		Debug.Log( GetInventoryMagicSlot_1() );
		Debug.Log( GetInventoryMagicSlot_2() );
	}
	
	/// <summary>
	/// Only an item currently in a backpack cell can be equipped. It is dropped onto the equipment
	/// cell whose slotId fits its type: close weapon 0, ranged 1, helmet 5, ring 6, armor 7, boots
	/// 8. Any other type, MAGIC among them, returns false and nothing moves.
	/// </summary>
	public bool TryEquipBackpackItem( GameItem backpackGameItem )
	{
		if( backpackGameItem == null )
		{
			return false;
		}
		
		if( GetBackpackItemById( backpackGameItem.item.Id ) == null )
		{
			return false;
		}
		
		switch (backpackGameItem.item.Type)
		{
			case Item.TYPE.WEAPON_CLOSE:
			backpackGameItem.GetComponent<BackpackDragAndDropItem>().DropOnSlot( GetInventorySlot(0).gameObject );
			return true;
			case Item.TYPE.WEAPON_RANGE:
			backpackGameItem.GetComponent<BackpackDragAndDropItem>().DropOnSlot( GetInventorySlot(1).gameObject );
			return true;
		case Item.TYPE.HELMET:
			backpackGameItem.GetComponent<BackpackDragAndDropItem>().DropOnSlot( GetInventorySlot(5).gameObject );
			return true;
		case Item.TYPE.RING:
			backpackGameItem.GetComponent<BackpackDragAndDropItem>().DropOnSlot( GetInventorySlot(6).gameObject );
			return true;
		case Item.TYPE.ARMOR:
			backpackGameItem.GetComponent<BackpackDragAndDropItem>().DropOnSlot( GetInventorySlot(7).gameObject );
			return true;
		case Item.TYPE.BOOTS:
			backpackGameItem.GetComponent<BackpackDragAndDropItem>().DropOnSlot( GetInventorySlot(8).gameObject );
			return true;

		default:
			return false;
		}
	}
	
	/// <summary>
	/// Always returns true, since GetEmptyBackpackSlot adds room when no cell is free.
	/// </summary>
	public bool TryUnEquipItem( GameItem backpackGameItem )
	{
		BackpackDragAndDropContainer empty = GetEmptyBackpackSlot();
		backpackGameItem.GetComponent<BackpackDragAndDropItem>().DropOnSlot( empty.gameObject );
		return true;
	}
	
	/// <summary>
	/// Returns the first backpack cell with no GameItem child. When all cells are full, it grows
	/// the saved array to max(array length, cell count) + 4 and adds cells until their number
	/// matches the array, then returns the last one added. Example: 20 full cells and a 20-long
	/// array become 24 entries and 24 cells, and cell 23 is returned.
	/// </summary>
	public BackpackDragAndDropContainer GetEmptyBackpackSlot()
	{
		BackpackDragAndDropContainer emptySlot = null;
		
		for (int i = 0; i < BackpackSlots.Count; i++) 
		{
			GameItem slotItem = BackpackSlots[i].GetComponentInChildren<GameItem>(true);
			if( slotItem == null )
			{
				emptySlot = BackpackSlots[i];
				break;
			}		
		}

		if( emptySlot == null )
		{
			Debug.LogError("NO EMPTY ITEMS FOUND: BackpackDragAndDropContainer ON UNEQUIP CREATING NEW ITEM ");
			
			Array.Resize(ref playerBackpack.Backpack, Math.Max(playerBackpack.Backpack.Length, BackpackSlots.Count) + 4);
			
			while( playerBackpack.Backpack.Length > BackpackSlots.Count)
			{
				emptySlot = AddNewSlot(true);
			}
		}
		
		return emptySlot;
	}
	
	/// <summary>
	/// Finds an equipment cell by its slotId, not its position; returns null if no cell has that
	/// id.
	/// </summary>
	public BackpackDragAndDropContainer GetInventorySlot( int slotId )
	{
		for (int i = 0; i < InventorySlots.Length; i++) 
		{
			if( InventorySlots[i].slotId == slotId )
			{
				return InventorySlots[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Inspector-assigned reference, separate from the slotId lookup in GetInventorySlot.
	/// </summary>
	public BackpackDragAndDropContainer inventoryWeaponCloseSlot;

	public BackpackDragAndDropContainer GetInventoryWeaponCloseSlot()
	{
		return (inventoryWeaponCloseSlot);
	}
	
	public BackpackDragAndDropContainer inventoryWeaponRangeSlot;

	public BackpackDragAndDropContainer GetInventoryWeaponRangeSlot()
	{
		return (inventoryWeaponRangeSlot);
	}
	
	public BackpackDragAndDropContainer inventoryMagicSlot_1;
	
	public BackpackDragAndDropContainer GetInventoryMagicSlot_1()
	{
		return (inventoryMagicSlot_1);
	}
	
	public BackpackDragAndDropContainer inventoryMagicSlot_2;
	
	public BackpackDragAndDropContainer GetInventoryMagicSlot_2()
	{
		return (inventoryMagicSlot_2);
	}

	public BackpackDragAndDropContainer inventoryMagicSlot_3;
	
	public BackpackDragAndDropContainer GetInventoryMagicSlot_3()
	{
		return (inventoryMagicSlot_3);
	}

	/// <summary>
	/// Hides the panel. On the Board scene it also hides the currency bar and lifts the full-screen
	/// input block. It then clears new-item marks on backpack cells, schedules a save for the next
	/// frame and stops listening for the hardware back button. Deactivating an active object also
	/// runs OnDisable, which destroys the objects queued in objectsToDestroyOnClose.
	/// </summary>
	public void OnClose()
	{
		this.gameObject.SetActive(false);

		if (SceneManager.GetActiveScene().name == "Board")
		{
			MonoBehaviourSingleton<MainGUI>.Instance.DaimondMoneyBread.SetActive(false);

			MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(false);
		}
		
		ClearNewMarkOnItems();

		PersistenceData.saveOnNextFrame = true;
		
		HardwareButtonService.RemoveListener(OnClose);
	}

	/// <summary>
	/// Opens the panel when it is inactive and closes it through OnClose otherwise. On the Board
	/// scene, opening is refused in an online game when it is not this player's turn. It is also
	/// refused in any game state other than selecting or doing nothing, unless forceOpen is set.
	/// Otherwise it closes the enemy stats panel, blocks full-screen input and shows the currency
	/// bar.
	/// </summary>
	public void ToggleBackpack(bool forceOpen = false)
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

		if (!gameObject.activeSelf)
		{
			if (SceneManager.GetActiveScene().name == "Board")
			{
				if (MonoBehaviourSingleton<GameLogic>.Instance.IsOnlineGame() && !MonoBehaviourSingleton<GameLogic>.Instance.IsMyTurn())
				{
					return;
				}

				if ((MonoBehaviourSingleton<GameLogic>.Instance.State != GameLogic.STATE.ST_SELECTING &&
				     MonoBehaviourSingleton<GameLogic>.Instance.State != GameLogic.STATE.ST_DONOTHING) && !forceOpen)
				{
					return;
				}


				this.SetBackpackGrid();
				if (MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.IsOpen())
				{
					MonoBehaviourSingleton<Holder>.Instance.enemyStatsContainer.Close();
				}

				MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(true);

				MonoBehaviourSingleton<MainGUI>.Instance.DaimondMoneyBread.SetActive(true);


				var player = MonoBehaviourSingleton<MainGUI>.Instance.playerHUD.GetComponent<ContainerPlayer>();
			}

			// After activation, RepositionItems reapplies the current filter and grid layout.
			// While the panel is open, the hardware back button is routed to OnClose.
			this.refreshText();
			gameObject.SetActive(true);
			RepositionItems();
			
			HardwareButtonService.AddListener(OnClose);
		}
		else
		{
			OnClose();
		}
	}
	
	/// <summary>
	/// Filter categories; changeGroup steps through them in declared order and wraps from
	/// AMULET_RING back to ALL.
	/// </summary>
	public enum GROUP_TYPE
	{
        ALL = 0, WEAPON, ARMOR, AMULET_RING
	}
	
	/// <summary>
	/// Sets the category label from localization keys, one per category.
	/// </summary>
	public void refreshText()
	{
        if (this.groupType == GROUP_TYPE.ALL)
			TxtGroupItem.text = Localization.Get("inventory_cat_all");
		else if (this.groupType == GROUP_TYPE.WEAPON)
			TxtGroupItem.text = Localization.Get("weapon");
		else if (this.groupType == GROUP_TYPE.ARMOR)
			TxtGroupItem.text = Localization.Get("armor");
		else if (this.groupType == GROUP_TYPE.AMULET_RING)
			TxtGroupItem.text = Localization.Get("inventory_cat_jewelry");
	}

	public void ExitToTown()
	{
		SceneManager.LoadScene("Town");
	}

	/// <summary>
	/// BackpackLogic AddItemPrefab function
	/// </summary>
	public void AddItemPrefab( int itemId, int backpackSlotId, int level, bool toInventory = false)
	{
		// Creates the widget for one item and attaches its saved data. With toInventory, the
		// parent is the equipment cell whose slotId equals backpackSlotId, the last match if there
		// are several. A chest goes into ChestSlots at that index, and any other item goes into
		// BackpackSlots at that index.
		if( ! wasInit )
		{
			Initialize();
		}
		
		string icon = string.Empty;
		Item i = MonoBehaviourSingleton<ItemsLogic>.Instance.GetItem( itemId );
		
		if( i != null )
		{
			icon = i.IconName;
		}

		SpriteIcon.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemSprite( icon );
		bool isItemChest = false;

		if( i is ItemChest )
		{
			isItemChest = true;
		}

		GameObject parentGo = null;
		
		if( toInventory )
		{
			for (int lp = 0; lp < InventorySlots.Length; lp++) 
			{
				if( InventorySlots[lp].slotId == backpackSlotId )
				{
					parentGo = InventorySlots[lp].gameObject.transform.gameObject;
				}
			}
		}
		else
		{
			if( isItemChest )
			{
				parentGo = ChestSlots[backpackSlotId].gameObject;
			}
			else
			{
				bool addedSlot = false;
				
				// Adds cells until a cell exists at backpackSlotId and the total is a multiple of
				// 4. Example: with 20 cells and slot id 21, cells are added up to 24.
				while( BackpackSlots.Count < (backpackSlotId + 1) || (( BackpackSlots.Count % 4 ) != 0 ) )
				{
					AddNewSlot(true);
					addedSlot = true;
				}
				
				if( addedSlot )
				{					
				}
				
				parentGo = BackpackSlots[backpackSlotId].gameObject;				
			}
		}		

		GameObject itemGO = NGUITools.AddChild( parentGo, BackpackPrefab );
		
		GameItem gameItem = itemGO.GetComponent<GameItem>();
		
		// Negative levels are stored as 0.
		level = ( level <= 0 ) ? 0 : level;
		
		if( gameItem != null )
		{
			gameItem.SetItem(itemId);
			gameItem.SetIsInInventory( toInventory );
			
			// Container type recorded with the item's data: INVENTORY or BACKPACK according to
			// toInventory, overridden to CHESTS for a chest.
			BackpackDragAndDropContainer.CONTAINER_TYPE containerType 
			                        = toInventory ? BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY 
												   : BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK;
			
			if( isItemChest )
			{
				containerType = BackpackDragAndDropContainer.CONTAINER_TYPE.CHESTS;
			}
			
			
			// Chest widgets are not draggable. The item's box collider takes the cell's center and
			// size, with sprite auto-resize turned off so the sprite does not resize it. Slider,
			// complete mark, glow, label, diamond, timer, start and ad children are then added at
			// fixed local offsets.
			ItemChest ic = gameItem.item as ItemChest;
			if( ic != null )
			{
				BackpackDragAndDropItem dragItem = gameItem.GetComponent<BackpackDragAndDropItem>();
				dragItem.enabled = false;
				
				UI2DSprite gameItemSprite = gameItem.GetComponent<UI2DSprite>();
				gameItemSprite.autoResizeBoxCollider = false;
				
				BoxCollider bc = gameItem.GetComponent<BoxCollider>();
				BoxCollider bcEmpty = parentGo.GetComponent<BoxCollider>();
				bc.center = bcEmpty.center;
				bc.size = bcEmpty.size;
				
				gameItem.chestSlider = NGUITools.AddChild( itemGO, chestSliderPrefab).GetComponent<UISlider>();
				gameItem.chestSlider.cachedTransform.localPosition = new Vector3( 0.0f, 13.0f, 0.0f );

				// Complete mark
				gameItem.completeIcon = NGUITools.AddChild( itemGO, chestCompletePrefab );
				gameItem.completeIcon.transform.localPosition = new Vector3( 0.0f, -14.0f, 0.0f );


                gameItem.chestGlow = NGUITools.AddChild(itemGO, chestGlowsPrefab);
	        	gameItem.chestGlow.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f);
	        	gameItem.chestGlow.transform.localScale = new Vector3( 0.45f, 0.45f, 1.0f);
	        	gameItem.chestGlow.SetActive(true);

				//OPEN label
				gameItem.chestLabelOpen = NGUITools.AddChild( itemGO, chestLabelOpenPrefab.gameObject ).GetComponent<UILabel>();
				gameItem.chestLabelOpen.cachedTransform.localPosition = new Vector3(0.0f, -29.0f, 0.0f);
                
				// Diamonds Start
				gameItem.diamond = NGUITools.AddChild( itemGO, diamondPrefab);
				gameItem.diamond.transform.localPosition = new Vector3(0.0f, -16.0f, 0.0f);
	        	
				// Digits Start
				gameItem.chestTimer = NGUITools.AddChild( itemGO, chestTimerPrefab);
				gameItem.chestTimer.transform.localPosition = new Vector3(0.0f, 20.0f, 0.0f);

                gameItem.chestStart = NGUITools.AddChild(itemGO, chestStartPrefab);
				gameItem.chestStart.transform.localPosition = new Vector3(0.0f, -28.0f, 0.0f);

	        	// Ad sign
                gameItem.chestAd = NGUITools.AddChild(itemGO, chestAdPrefab);
				gameItem.chestAd.transform.localPosition = new Vector3(0.0f, 0.5f, 0.0f);

				
				// Saved chest data is matched by slot id and container type. If none exists, a new
				// record with the chest's seconds is added, marked new with count 1, and the chest
				// is put in the starting state. Otherwise the chest resumes the countdown state if
				// its countdown had begun, or the starting state if not.
				gameItem.itemData = playerBackpack.chestsData.Find( c => c.slotId == backpackSlotId && c.containerType == containerType );
				
				if( gameItem.itemData == null )
				{
					ChestData cd = new ChestData( itemId, backpackSlotId, level, ic.seconds, containerType );
					cd.isNew = true;
					cd.itemCount = 1;
					
					playerBackpack.chestsData.Add(cd);
					
					gameItem.itemData = cd;
					
					gameItem.SetChestState_Starting();
				}
				else
				{
					ChestData cd = gameItem.itemData as ChestData;
					if( cd.wasCountdownStarted )
					{
						gameItem.SetChestState_Countdown();
					}
					else
					{
						gameItem.SetChestState_Starting();
					}
				}
			}
			else
			{
                // Other items match saved data the same way, by slot id and container type. A
                // missing record is created, marked new with count 1, and added to itemsData.
                gameItem.itemData = playerBackpack.itemsData.Find(it => it.slotId == backpackSlotId &&
                it.containerType == containerType);
                
                if (gameItem.itemData == null)
                {
                    ItemData dt = new ItemData(itemId, backpackSlotId, level, containerType);
                    dt.isNew = true;
                    dt.itemCount = 1;
                    gameItem.itemData = dt;
                    playerBackpack.itemsData.Add(dt);
                }
			}
		}

		// The parent cell redraws its frame for its new content.
		parentGo.GetComponent<BackpackDragAndDropContainer>().UpdateFrame();
	}
	
	/// <summary>
	/// BackpackLogic SaveItems function
	/// </summary>
	public void SaveBackpack(bool makeReposition = true)
	{
        // Writes the cells' contents back into the saved arrays, each entry holding the item id or
        // 0 when the cell is empty. Each item's data takes the container type and slot id of the
        // cell it now sits in, so moved items are recorded in their new place. Awake runs first so
        // the slot lists exist even if setup has not happened yet.
        Debug.Log("SaveBackpack");
        Awake();
        for (int i = 0; i < ChestSlots.Length; i++)
        {
            GameItem item = ChestSlots[i].GetComponentInChildren<GameItem>(true);

            if (item != null)
            {
                playerBackpack.ChestSlots[i] = item.item.Id;

                if (item.itemData != null)
                {
                    item.itemData.containerType = BackpackDragAndDropContainer.CONTAINER_TYPE.CHESTS;
                    item.itemData.slotId = i;
                }
            }
            else
            {
                playerBackpack.ChestSlots[i] = 0;
            }
        }

        for (int z = 0; z < BackpackSlots.Count - 0; z++)
        {
            GameItem item = BackpackSlots[z].GetComponentInChildren<GameItem>(true);

            if (item != null)
            {
                // An item in a cell beyond the end of the saved array grows the array to the cell
                // count, while empty cells beyond the end are skipped. Example: a 20-long array
                // and an item in cell 22 of 24 grow the array to 24.
                if (playerBackpack.Backpack.Length - 1 < z)
                {


                    Array.Resize(ref playerBackpack.Backpack, BackpackSlots.Count);


                }
                playerBackpack.Backpack[z] = item.item.Id;

                if (item.itemData != null)
                {
                    item.itemData.containerType = BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK;
                    item.itemData.slotId = z;
                }
            }
            else if (z < playerBackpack.Backpack.Length)
            {
                playerBackpack.Backpack[z] = 0;
            }
        }

        for (int i = 0; i < InventorySlots.Length; i++)
        {
            GameItem item = InventorySlots[i].GetComponentInChildren<GameItem>(true);
            // Equipment is stored at the cell's slotId, not at the loop index.
            int idSlot = InventorySlots[i].slotId;
            if (item != null)
            {
                playerBackpack.InventorySlots[idSlot] = item.item.Id;

                if (item.itemData != null)
                {
                    item.itemData.containerType = BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY;
                    item.itemData.slotId = InventorySlots[i].slotId;
                }
            }
            else
            {
                playerBackpack.InventorySlots[idSlot] = 0;
            }
        }

        if (makeReposition)
        {
            RepositionItems();
        }

        // The write to disk is deferred to the next frame through PersistenceData.
        PersistenceData.saveOnNextFrame = true;
	}
	
	/// <summary>
	/// Marks every saved backpack row as unlocked.
	/// </summary>
	public void LoadBackpackUnlockRows()
	{
		for (int i = 0; i < playerBackpack.BackpackRows.Length; i++) 
		{
			playerBackpack.BackpackRows[i] = true;
		}
	}
	
	
	/// <summary>
	/// Custom grid sort. Cells with items come before empty cells, and items in the active filter
	/// come before the others. Then the higher GetComparePoints value comes first, with ties broken
	/// by the higher ItemID. Example: items scoring 50 and 30 put the 50 first. Each compared
	/// cell's container also refreshes its sort frame.
	/// </summary>
	static int CompareItems( Transform a, Transform b )
	{
		GameItem aa = a.GetComponentInChildren<GameItem>();
		GameItem bb = b.GetComponentInChildren<GameItem>();
		
		BackpackDragAndDropContainer cc = a.GetComponent<BackpackDragAndDropContainer>();
		BackpackDragAndDropContainer dd = b.GetComponent<BackpackDragAndDropContainer>();

		if( cc != null )
		{
			cc.UpdateFrameSort();
		}
		
		if( dd != null )
		{
			dd.UpdateFrameSort();
		}

		if( aa == null && bb == null ) { return 0; }
		if( aa == null && bb != null ) { return 1; }
		if( aa != null && bb == null ) { return -1; }
		
		if( aa.ActiveSort && ! bb.ActiveSort )
		{
			return -1;
		}
		
		if( ! aa.ActiveSort && bb.ActiveSort )
		{
			return 1;
		}
		
		int bbPoints = bb.GetComparePoints();
		int aaPoints = aa.GetComparePoints();
		
		if( bbPoints == aaPoints )
		{
			return bb.ItemID.CompareTo(aa.ItemID);
		}
		else
		{
			return bbPoints.CompareTo(aaPoints);
		}
	}
	
	/// <summary>
	/// Clears the new marks on backpack cells only; chest and equipment cells keep theirs.
	/// </summary>
	public void ClearNewMarkOnItems()
	{
		for (int i = 0; i < BackpackSlots.Count; i++) 
		{
			BackpackSlots[i].CearNew();
		}
	}
	
	/// <summary>
	/// Only the first call configures the grid: custom sorting through CompareItems, and the
	/// component left disabled until groupItems enables it and calls Reposition.
	/// </summary>
	public void SetBackpackGrid()
	{
		if( backpackSlotsGrid == null )
		{	
			this.backpackSlotsGrid = this.backpackRowsItemsContainer.GetComponent< UIGrid >();
			this.backpackSlotsGrid.sorting = UIGrid.Sorting.Custom;
			this.backpackSlotsGrid.onCustomSort  = CompareItems;
			this.backpackSlotsGrid.enabled = false;
		}
	}
		
	/// <summary>
	/// Reapplies the filter and the layout through RefreshGroupType.
	/// </summary>
	public void RepositionItems()
	{
		this.RefreshGroupType();
		
		if( this.backpackSlotsGrid == null )
		{
			SetBackpackGrid();
		}
	}
	
	/// <summary>
	/// Lays out the grid without reapplying the filter or resetting the slider.
	/// </summary>
	public void ForceReposition()
	{
		backpackSlotsGrid.Reposition();
	}
	
	/// <summary>
	/// BackpackLogic LoadBackpack function
	/// </summary>
	private void LoadBackpackInventory()
	{
        // Loading always starts on the ALL filter. Chests are placed at their index in the saved
        // chest array. Equipment uses its index in the saved inventory array, which AddItemPrefab
        // matches against the cells' slotIds.
        groupType = GROUP_TYPE.ALL;

		for (int i = 0; i < playerBackpack.Backpack.Length; i++) 
		{
			if( playerBackpack.Backpack[i] > 0 )
				AddItemPrefab( playerBackpack.Backpack[i], i, 0, false );
		}
		
		for (int i = 0; i < playerBackpack.ChestSlots.Length; i++) 
		{
			if( playerBackpack.ChestSlots[i] > 0 )
				AddItemPrefab( playerBackpack.ChestSlots[i], i, 0, false );
		}
		
		for (int i = 0; i < playerBackpack.InventorySlots.Length; i++) 
		{
			if( playerBackpack.InventorySlots[i] > 0 )
				AddItemPrefab( playerBackpack.InventorySlots[i], i, 0, true);
		}
		
		for (int i = 0; i < BackpackSlots.Count; i++) 
		{
			BackpackSlots[i].UpdateFrame();
        }
		
		LoadBackpackUnlockRows();
	}
	
	/// <summary>
	/// Counts grid cells holding an item of the category. WEAPON means close and ranged weapons,
	/// ARMOR means helmet, armor and boots, and AMULET_RING means rings and magic; ALL counts every
	/// item.
	/// </summary>
	private int getGroupItems( GROUP_TYPE type )
	{
		int childCount = backpackSlotsGrid.transform.childCount;
		int itemsOnFilter = 0;
		for(int i = 0 ; i < childCount ; i++ )
		{
			GameItem gameItem = backpackSlotsGrid.transform.GetChild(i).GetComponentInChildren<GameItem>(true);
			if(gameItem == null)
			{
				continue;
			}
			if(type == BackpackLogic.GROUP_TYPE.ALL)
			{
				itemsOnFilter++;
			}
			else if(type == BackpackLogic.GROUP_TYPE.WEAPON)
			{			
				if(gameItem.item.Type == Item.TYPE.WEAPON_CLOSE || gameItem.item.Type == Item.TYPE.WEAPON_RANGE)
				{					
					itemsOnFilter++;
				}				
			}
			else if(type == BackpackLogic.GROUP_TYPE.ARMOR)
			{				
				if(gameItem.item.Type == Item.TYPE.HELMET || gameItem.item.Type == Item.TYPE.ARMOR || gameItem.item.Type == Item.TYPE.BOOTS)
				{					
					itemsOnFilter++;
				}				
			}
			else if(type == BackpackLogic.GROUP_TYPE.AMULET_RING)
			{
				if(gameItem.item.Type == Item.TYPE.RING || gameItem.item.Type == Item.TYPE.MAGIC)
				{				
					itemsOnFilter++;
				}				
			}
		}		
		return itemsOnFilter;
		
	}
	
	/// <summary>
	/// Activates every cell and marks which ones the filter shows. Under ALL every cell is shown;
	/// under any other category only cells whose item type matches are shown, so empty cells are
	/// hidden. The grid is then enabled and repositioned through CompareItems, and the slider value
	/// is reset to 0.
	/// </summary>
	private void groupItems()
	{
		int childCount = backpackSlotsGrid.transform.childCount;
		for(int i = 0 ; i < childCount ; i++ )
		{
			backpackSlotsGrid.transform.GetChild(i).gameObject.SetActive(true);
			BackpackDragAndDropContainer container = backpackSlotsGrid.transform.GetChild(i).GetComponent<BackpackDragAndDropContainer>();
			if(groupType == BackpackLogic.GROUP_TYPE.ALL)
			{
				container.ShowSortItem(true);
			}
			else if(groupType == BackpackLogic.GROUP_TYPE.WEAPON)
			{
				container.ShowSortItem(false);
				GameItem gameItem = backpackSlotsGrid.transform.GetChild(i).GetComponentInChildren<GameItem>(true);
				if(gameItem != null)
				{
					Item item = gameItem.item;
					if(item.Type == Item.TYPE.WEAPON_CLOSE || item.Type == Item.TYPE.WEAPON_RANGE)
					{
						container.ShowSortItem(true);
					}
				}
			}
			else if(groupType == BackpackLogic.GROUP_TYPE.ARMOR)
			{
				container.ShowSortItem(false);
				GameItem gameItem = backpackSlotsGrid.transform.GetChild(i).GetComponentInChildren<GameItem>(true);
				if(gameItem != null)
				{
					Item item = gameItem.item;
					
					if(item.Type == Item.TYPE.HELMET || item.Type == Item.TYPE.ARMOR || item.Type == Item.TYPE.BOOTS)
					{
						container.ShowSortItem(true);
					}
				}				
			}
			else if(groupType == BackpackLogic.GROUP_TYPE.AMULET_RING)
			{
				container.ShowSortItem(false);
				GameItem gameItem = backpackSlotsGrid.transform.GetChild(i).GetComponentInChildren<GameItem>(true);
				if(gameItem != null)
				{
					Item item = gameItem.item;
					
					if(item.Type == Item.TYPE.RING || item.Type == Item.TYPE.MAGIC)
                    {
                        
                        container.ShowSortItem(true);
					}
				}				
			}
		}
		int itemsCountInCat = 0;
		for(int i = 0 ; i < childCount ; i++ )
		{
			GameItem gameItem = backpackSlotsGrid.transform.GetChild(i).GetComponentInChildren<GameItem>();
			if(gameItem == null)
			{
				continue;
			}
			if(gameItem.ActiveSort)
			{
				itemsCountInCat++;
			}
		}
		int emptySpaces = 0;
		if(itemsCountInCat > 16)
		{
			int margin = 4 - (itemsCountInCat & 4);			
			int totalSpaces = itemsCountInCat + margin;
			emptySpaces = totalSpaces - itemsCountInCat;
		}
		else
		{
			emptySpaces = (childCount - 16);
		}
		int limit = emptySpaces;

	

		for(int i = 0 ; i < childCount ; i++ )
		{
			GameItem gameItem = backpackSlotsGrid.transform.GetChild(i).GetComponentInChildren<GameItem>();
			if(gameItem == null)
			{
				limit--;
			}
			else if(!gameItem.enabled)
			{
				limit--;
			}
			else if(!gameItem.ActiveSort)
			{
				limit--;
			}
			
			if(limit <= 0)
			{
				break;
			}
		}
		
		backpackSlotsGrid.enabled = true;
		backpackSlotsGrid.Reposition();
		BackpackSlider.value = 0;
	}

	void again()
	{
	}
	
	/// <summary>
	/// Advances the filter and keeps advancing while the new category has no items, up to four
	/// steps, so a full cycle ends back on ALL. Example: from ALL with only armor items, WEAPON
	/// counts 0 and the filter lands on ARMOR.
	/// </summary>
	public void ClickGroupType()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		
		this.changeGroup();
		
		if(groupType != GROUP_TYPE.ALL)
		{		
			int needChange = getGroupItems(groupType);
			if(needChange == 0)
			{
				this.changeGroup();
				needChange = getGroupItems(groupType);
				if(needChange == 0)
				{
					this.changeGroup();
					needChange = getGroupItems(groupType);
					if(needChange == 0)
					{
						this.changeGroup();
						needChange = getGroupItems(groupType);
					}
				}
			}
		}
		
		RefreshGroupType();
	}
	
	public void RefreshGroupType()
	{
		this.refreshText();				
		this.groupItems();
	}
	
	/// <summary>
	/// BackpackLogic SetGroupType function
	/// </summary>
	public void SetGroupType(GROUP_TYPE newGroup = GROUP_TYPE.ALL )
	{
		// Sets the filter directly and reapplies it, without the empty-category skipping that
		// ClickGroupType does.
		groupType = newGroup;
		
		RefreshGroupType();
	}
	
	private void changeGroup()
	{
		// Without a label nothing changes, which also leaves ClickGroupType on the current
		// category.
		if(TxtGroupItem == null)
		{
			return;
		}		
		if(groupType == GROUP_TYPE.ALL)
		{
			groupType = GROUP_TYPE.WEAPON;
		}
		else if(groupType == GROUP_TYPE.WEAPON)
		{
			groupType = GROUP_TYPE.ARMOR;
		}
		else if(groupType == GROUP_TYPE.ARMOR)
		{
			groupType = GROUP_TYPE.AMULET_RING;
		}
		else if(groupType == GROUP_TYPE.AMULET_RING)
		{
			groupType = GROUP_TYPE.ALL;
		}
	}
 	
	/// <summary>
	/// Debug helper: when the saved chest array has a free entry, it adds one of four fixed chest
	/// ids, picked at random, at level 0.
	/// </summary>
	public void Hack_AddChestToSlot()
	{
		int slotId = GetBackbackFreeSlotId_Chest();
		
		if( slotId >= 0 )
		{
            int[] chestIds = {70000,70001,70002,70003};
			
			AddItemToBackpack( chestIds[UnityEngine.Random.Range(0,4)], 0 );
			
			Debug.Log("Hack added chest");
		}
	}

	/// <summary>
	/// BackpackLogic AddItemToBackpack function
	/// </summary>
	public bool AddItemToBackpack(int itemId, int level)
	{
		// A chest takes the first free saved chest entry, and the method returns false when none
		// is free. Any other item first looks for saved data with the same item id. If such data
		// exists, only its count rises and the cell showing it is refreshed, so no new widget is
		// made. Otherwise the item takes the first free backpack entry.
		bool isItemChest = Helpers.IsChest(itemId);

		if( isItemChest )
		{
			for (int i = 0; i < playerBackpack.ChestSlots.Length; i++) 
			{
				if( playerBackpack.ChestSlots[i] <= 0 )
				{
					playerBackpack.ChestSlots[i] = itemId;
					AddItemPrefab( itemId, i, level );
					PersistenceData.saveOnNextFrame = true;
					return true;
				}
			}
		}
		else
		{

            ItemData itemD = playerBackpack.itemsData.Find(it => it.itemId == itemId);
			
			if( itemD != null )
			{
				itemD.itemCount++;
				
				if( itemD.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK )
				{
					
					for (int i = 0; i < BackpackSlots.Count; i++) 
					{
						GameItem gameItem = BackpackSlots[i].GetComponentInChildren<GameItem>();
						if( gameItem && gameItem.itemData == itemD)
						{
							BackpackSlots[i].UpdateFrame( gameItem );
							break;
						}
					}
				}
				else if( itemD.containerType == BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY )
				{
					
					for (int i = 0; i < InventorySlots.Length; i++) 
					{
						GameItem gameItem = InventorySlots[i].GetComponentInChildren<GameItem>();
						if( gameItem && gameItem.itemData == itemD)
						{
							InventorySlots[i].UpdateFrame( gameItem );
						}
					}
				}
				
				PersistenceData.saveOnNextFrame = true;
				return true;
			}
			
            
			for (int i = 0; i < playerBackpack.Backpack.Length; i++) 	
			{
				if( playerBackpack.Backpack[i] <= 0 )
				{
					playerBackpack.Backpack[i] = itemId;
					AddItemPrefab( itemId, i, level );
					PersistenceData.saveOnNextFrame = true;
					
					UpdateItemsCount();

                    return true;
				}
			}

            // When no entry is free, the saved array grows by 4 and the call repeats. The new
            // entries are 0, so the retry finds a free entry and places the item there.
            Array.Resize(ref playerBackpack.Backpack, playerBackpack.Backpack.Length + 4);
            AddItemToBackpack(itemId, level);

            return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Turns every collider under the backpack container on or off, inactive children included;
	/// SetInventoryColliders does the same for the equipment cells.
	/// </summary>
	public void SetBackpackColliders( bool value )
	{
		Collider[] cols = BackpackSlotsContainer.GetComponentsInChildren<Collider>(true);
		for (int lp = 0; lp < cols.Length; lp++) {
			cols[lp].enabled = value; 
		}
	} 
	
	public void SetInventoryColliders( bool value )
	{
		Collider[] cols = InventorySlotsContainer.GetComponentsInChildren<Collider>(true);
		for (int lp = 0; lp < cols.Length; lp++) {
			cols[lp].enabled = value; 			
		}
	} 
	
	/// <summary>
	/// An object already in the list is not added again.
	/// </summary>
	public static void AddObjectToDestroyOnClose( GameObject go )
	{
		if( ! objectsToDestroyOnClose.Contains( go ) )
		{
			objectsToDestroyOnClose.Add( go );
		}
	}
	
	/// <summary>
	/// Walks the list from the end, skips entries Unity has already destroyed, and empties the list
	/// afterwards.
	/// </summary>
	public void DestroyObjectsToDestroyOnClose()
	{
		for (int lp = objectsToDestroyOnClose.Count - 1; lp >= 0; lp--) 
		{
			GameObject go = objectsToDestroyOnClose[lp];
			if( go )
			{
				DestroyImmediate( go );
			}
		}
		
		objectsToDestroyOnClose.Clear();
	}
}
