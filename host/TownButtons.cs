// The Town rooms' buttons, each under what shows it: a room's row (its buttonsContainer, shown by OpenContainer and hidden
// by its panels and its talk), each panel's own buttons, the talk box's next; the out-of-bread popup's (the town's and the
// board's). Called once from BuildTown, after the rooms and their panels are built.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static void TownButtons(ContainerMapMenuLogic menu)
	{
		var smith = menu.containerBlacksmith.GetComponent<BlacksmithContainer>();
		menu.blacksmithButtonsContainer = RoomButtons(smith, ("BtnStorage", smith.OnStoprageOpen), ("BtnUpgrade", smith.OnUpgradeOpen));
		FlowButton(smith.blacksmithItems.transform, "BtnClose", smith.OnStoprageHide);
		FlowButton(smith.blacksmithUpgrade.transform, "BtnClose", smith.OnUpgradeHide);
		FlowButton(smith.blacksmithUpgrade.transform, "BtnUpgrade", smith.OnUpgrade);

		var shop = menu.containerShop.GetComponent<ShopContainer>();
		menu.shopButtonsContainer = RoomButtons(shop, ("BtnShop", shop.ShopShowShop));
		FlowButton(shop.containerShopItems.transform, "BtnClose", shop.ShopHideShop);
		FlowButton(shop.containerShopItems.transform, "BtnRefresh", shop.RefreshShopItems); // new offers now: for diamonds, or for an ad
		FlowButton(shop.containerShopItems.transform, "BtnRefreshAd", shop.OnRefreshAd);

		var mage = menu.containerMage.GetComponent<MageContainer>();
		menu.mageButtonsContainer = RoomButtons(mage, ("btnShopGo", mage.MageShowShop));
		mage.btnCloseItemsGo = FlowButton(mage.containerMageItems.transform, "btnCloseItemsGo", mage.MageHideShop).gameObject; // Tutorial_Mage hides it

		var baker = menu.containerBaker.GetComponent<BakerContainer>();
		RoomButtons(baker, ("BtnBake", baker.OnShowBake), ("BtnVip", baker.OnVipPack)); // OpenContainer hides both for a VIP
		FlowButton(baker.loafContainer.transform, "BtnClose", baker.OnHideBake);

		// the tavern: its heroes (buy or choose the one selected), the bestiary and the notes, each with its way back
		var tavern = menu.containerTawern.GetComponent<TavernContainer>();
		menu.tavernButtonsContainer = RoomButtons(tavern, ("btnCharactersGo", tavern.TavernShowShop), ("BtnMonsters", tavern.TavernShowMonsters),
			("BtnNotes", tavern.TavernShowNotes));
		var heroes = tavern.containerCharacters.transform;
		tavern.btnBuyGo = FlowButton(heroes, "btnBuyGo", tavern.OnClickBuy).gameObject;
		tavern.btnChooseGo = FlowButton(heroes, "btnChooseGo", tavern.OnClickChoose).gameObject;
		tavern.btnCharactersCloseGo = FlowButton(heroes, "btnCharactersCloseGo", tavern.TavernShopExit).gameObject;
		FlowButton(menu.monstersContainer.transform, "BtnBack", tavern.TavernMonstersExit);
		FlowButton(menu.notesContainer.transform, "BtnBack", tavern.TavernNotesExit);

		// the king's trophy room: below Declarations.MULTI_MIN_LVL OpenContainer switches the multiplayer button's collider off
		// and shows its block
		var trophy = menu.containerTrophy.GetComponent<TrophyContainer>();
		RoomButtons(trophy, ("BtnFriends", trophy.ShowFriends), ("BtnAchiev", trophy.ShowAchiev), ("BtnQuests", trophy.ShowQuests));
		var multi = FlowButton(trophy.buttonsContainer.transform, "BtnMulti", trophy.ShowMultiPlayer);
		trophy.BtnMultiCollider = multi.GetComponent<BoxCollider>();
		trophy.BtnBlock = Child<UI2DSprite>(multi.transform, "BtnBlock").gameObject;
		FlowButton(trophy.containerFriends.transform, "BtnClose", trophy.HideFriends);
		FlowButton(trophy.containerAchivs.transform, "BtnClose", trophy.HideAchiev);
		FlowButton(trophy.containerQuests.transform, "BtnClose", trophy.HideQuests);

		// the talk box: its next line (the last one closes it)
		var talk = menu.containerTalk.GetComponent<DialogBox>();
		FlowButton(talk.transform.Find("Frame"), "BtnNext", talk.OnNext);
	}

	/// A room's row of buttons (its buttonsContainer), the talk first; a button named as a field of the room is set in it.
	static GameObject RoomButtons(TownRoomBaseContainer room, params (string name, EventDelegate.Callback onClick)[] buttons)
	{
		room.buttonsContainer = Child(room.transform, "ButtonsContainer");
		foreach (var (name, onClick) in new[] { ("btnTalkGo", (EventDelegate.Callback)room.OnShowTalk) }.Concat(buttons))
		{
			var b = FlowButton(room.buttonsContainer.transform, name, onClick);
			room.GetType().GetField(name)?.SetValue(room, b.gameObject);
		}
		return room.buttonsContainer;
	}

	/// The out-of-bread popup's buttons (the town's and the board's): an ad, diamonds, close.
	static NoLoafsPopup NoLoafsButtons(NoLoafsPopup popup)
	{
		FlowButton(popup, "BtnWatchAd", popup.OnWatchAd);
		FlowButton(popup, "BtnDiamonds", popup.OnUseDiamonds);
		FlowButton(popup, "BtnClose", popup.Close);
		return popup;
	}
}
