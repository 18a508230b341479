// The Board scene's in-level tutorials (B128–B134): the Holder's overlay layer and tutorial prefabs (text frame,
// pointers, overlay), each tutorial's feather line, the HUD/backpack buttons the tutorials point at and lock.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static void BuildBoardTutorials(Holder holder)
	{
		HolderPrefabs(holder);
		holder.prefabPointerHand.AddComponent<Animator>(); holder.prefabPointerHand3.AddComponent<Animator>();
		holder.overlayLayer = Part(holder.gameObject, "OverlayLayer");
		var bp = holder.backpackLogic;
		// the HUD's backpack button and the backpack's own buttons
		var hud = Part(holder.gameObject, "TutorialButtons");
		UIButton Button(GameObject parent, string name, EventDelegate.Callback onClick = null)
		{
			var b = Child<UIButton>(parent.transform, name);
			b.gameObject.AddComponent<BoxCollider>();
			if (onClick != null) b.onClick.Add(new EventDelegate(onClick));
			return b;
		}
		var btnBackpack = Button(hud, "btnBackpack", () => bp.ToggleBackpack()).gameObject;
		var btnClose = Button(bp.gameObject, "btnCloseBackpack", bp.OnClose).gameObject;
		var btnQuests = Button(bp.gameObject, "btnQuests").gameObject;
		var btnStatistics = Button(bp.gameObject, "btnStatistics").gameObject;
		var btnLevelUp = Button(hud, "btnLevelUp").gameObject;
		var dragArea = Part(bp.gameObject, "DragItemsArea"); dragArea.AddComponent<BoxCollider>();
		// the equipment slots as in the town's backpack: typed, with colliders, the named ones the code asks for
		var inv = bp.InventorySlotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>(true);
		for (int i = 0; i < inv.Length; i++) { inv[i].gameObject.AddComponent<BoxCollider>(); inv[i].ValidItemType = inventorySlotTypes[i]; }
		(bp.inventoryWeaponCloseSlot, bp.inventoryWeaponRangeSlot) = (inv[0], inv[1]);
		(bp.inventoryMagicSlot_1, bp.inventoryMagicSlot_2, bp.inventoryMagicSlot_3) = (inv[2], inv[3], inv[4]);
		bp.prefabFrameItemSlot.AddComponent<BoxCollider>();
		ItemPopup(MonoBehaviourSingleton<MainGUI>.Instance);
		var chestSlots = bp.ChestSlotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>(true).Select(s => s.gameObject).ToArray();
		foreach (var t in holder.tutorials)
		{
			var line = Child<LineDrawer>(t, "LineDrawer");
			line.trail = Child<TrailRenderer>(line, "Trail");
			line.trail.sharedMaterial = new Material { name = "trail" };
			line.lineTransf = line.trail.transform;
			line.featherSptite = Child<UI2DSprite>(line, "Feather");
			line.featherTransf = line.featherSptite.transform;
			line.ps = Child<ParticleSystem>(line, "ps");
			line.cam = line.camUI = Camera.main;
			t.lineDrawer = line;
		}
		var start = holder.tutorials.OfType<Tutorial_GameplayStart>().First();
		start.btnBackpack = btnBackpack; start.btnCloseBackpack = btnClose; start.btnQuests = btnQuests;
		start.btnStatistics = btnStatistics; start.btnLevelUp = btnLevelUp; start.chestsSlots = chestSlots;
		start.frameItems = bp.backpackRowsItemsContainer; start.dragItemsArea = dragArea;
		start.itemsScrollView = bp.backpackRowsItemsContainer.GetComponent<UIScrollView>();
		var play = holder.tutorials.OfType<Tutorial_GameplayPlay>().First();
		play.btnBackpack = btnBackpack; play.btnCloseBackpack = btnClose; play.btnQuests = btnQuests;
		play.btnStatistics = btnStatistics; play.btnLevelUp = btnLevelUp;
		play.inventoryContainer = bp.InventorySlotsContainer; play.packContainer = bp.backpackRowsItemsContainer; play.chestContainer = bp.ChestSlotsContainer;
	}

	/// The item popup (a backpack item's tap): its close button under "frame", the black backdrop, action buttons, arrows.
	static void ItemPopup(MainGUI gui)
	{
		var popup = Child<PopupItem>(gui, "PopupItem");
		var frame = Part(popup.gameObject, "frame");
		var close = Child<UIButton>(frame.transform, "btnClose");
		close.gameObject.AddComponent<BoxCollider>();
		close.onClick.Add(new EventDelegate(() => popup.SetOpen(false)));
		popup.btnCloseGo = close.gameObject;
		var black = Child<OnClickNGUI>(popup, "BLACK");
		black.gameObject.AddComponent<BoxCollider>();
		black.onClick.Add(new EventDelegate(() => popup.SetOpen(false)));
		popup.blackBg = black.gameObject;
		foreach (var f in new[] { "btnRank", "btnSell", "btnSellConfirm", "btnSellCancel", "btnEquip", "btnUnEquip" })
			typeof(PopupItem).GetField(f).SetValue(popup, Child<UIButton>(frame.transform, f).gameObject);
		popup.nextItemArrows = new[] { Part(frame, "ArrowPrev"), Part(frame, "ArrowNext") };
		popup.itemFrame = Child<UI2DSprite>(frame.transform, "itemFrame").gameObject;
		popup.apMp = Child<UIGrid>(frame.transform, "apMp").gameObject;
		gui.PopupItem = popup;
	}
}
