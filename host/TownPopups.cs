// The popups' buttons and backdrops: the Holder's popups that the town builds (gold for diamonds, the diamond shop, the VIP
// pack), the shop's offers, the message, the push question and the note popup (the town's and the Board's); called from
// the scene builders beside the popups they finish.
using UnityEngine;

public static partial class Scenes
{
	/// A popup in its own panel above the screen (depth: above the popups that open it) with a full-screen black backdrop: a tap
	/// beside its buttons falls on the backdrop, which closes it as its close button does.
	static GameObject Backdrop(Component popup, int depth, EventDelegate.Callback close)
	{
		popup.gameObject.AddComponent<UIPanel>().depth = depth;
		var black = Child<OnClickNGUI>(popup, "BLACK");
		black.gameObject.AddComponent<BoxCollider>().size = new Vector3(10000, 10000, 1);
		black.onClick.Add(new EventDelegate(close));
		return black.gameObject;
	}

	/// The Holder's popups of those fields (the town's and the Board's), each with its buttons; they start closed, the code
	/// that needs one opens it.
	static void HolderPopups(Holder holder, params string[] fields)
	{
		foreach (var f in fields)
		{
			var field = typeof(Holder).GetField(f);
			var popup = Child(holder.transform, f);
			field.SetValue(holder, popup.AddComponent(field.FieldType));
			HolderPopup(popup.GetComponent(field.FieldType));
			popup.SetActive(false);
		}
	}

	/// The buttons of a Holder popup built bare: gold for diamonds (T17), the diamond shop (above the popups that open it) and
	/// the VIP pack (T35).
	static void HolderPopup(Component popup)
	{
		switch (popup)
		{
			case NoMoneyPopup noMoney:
				Backdrop(noMoney, 1, noMoney.OnClose);
				noMoney.btnRank = FlowButton(noMoney, "btnRank", noMoney.OnClickRank).gameObject;
				FlowButton(noMoney, "btnClose", noMoney.OnClose);
				break;
			case ShopDiamondsPopup shop:
				Backdrop(shop, 2, shop.OnClose);
				FlowButton(shop, "btnBuy_1", shop.OnClickBuy_1);
				FlowButton(shop, "btnBuy_2", shop.OnClickBuy_2);
				FlowButton(shop, "btnBuy_3", shop.OnClickBuy_3);
				FlowButton(shop, "btnClose", shop.OnClose);
				break;
			case VipPackPopup vip:
				FlowButton(vip, "btnBuy", vip.BuyClick);
				FlowButton(vip, "btnClose", vip.Close);
				break;
		}
	}

	/// The shop's three timed offers (T17), in its items panel that ShopShowShop opens: each one's buy button (RefreshBought
	/// hides it once bought).
	static void ShopOffers(ShopContainer shop)
	{
		for (int i = 0; i < 3; i++)
		{
			var offer = Child<ItemShopTime>(shop.containerShopItems.transform, "ItemShopTime" + i);
			offer.btnBuyGo = FlowButton(offer, "btnBuyGo", offer.OnBuy).gameObject;
			shop.itemsShopTimeSlots.Add(offer);
		}
	}

	/// The message popup (T41), above the diamond shop that says "no internet" through it.
	static PopupMsg MessagePopup(Component holder)
	{
		var msg = Child<PopupMsg>(holder, "PopupMsg");
		msg.TxtMsg = Child<UILabel>(msg, "TxtMsg");
		Backdrop(msg, 3, msg.Close);
		FlowButton(msg, "btnClose", msg.Close);
		msg.gameObject.SetActive(false);
		return msg;
	}

	/// The push question (T39), the town's and the Board's: yes or no, above the mage's popup and the backpack that ask it.
	static void PushQuestion(Component holder)
	{
		var popup = Child<PushQuestionPopup>(holder, "PushQuestionPanel");
		popup.gameObject.AddComponent<UIPanel>().depth = 2;
		FlowButton(popup, "btnYes", popup.OnClickYes);
		FlowButton(popup, "btnNo", popup.OnClickNo);
		popup.gameObject.SetActive(false);
	}

	/// The note popup's close button and black backdrop (its scene blanks on the Board): OpenPupupNote shows them on the Board
	/// only; in the town the tavern's notes list closes it.
	static void NoteButtons(PopupNote popup)
	{
		if (!popup.close) popup.close = Child(popup.transform, "close");
		popup.close.AddComponent<BoxCollider>();
		popup.close.AddComponent<UIButton>().onClick.Add(new EventDelegate(popup.ClosePopup));
		if (!popup.bg) popup.bg = Child(popup.transform, "bg");
		popup.bg.AddComponent<BoxCollider>().size = new Vector3(10000, 10000, 1);
		popup.bg.AddComponent<OnClickNGUI>().onClick.Add(new EventDelegate(popup.ClosePopup));
	}
}
