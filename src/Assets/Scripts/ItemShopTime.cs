/*
 * Shows one shop offer (icon, rarity frame, name and price) and buys it for gold. The price is
 * worked out from the item's required level each time it is needed, so the label and the purchase
 * use the same formula. Once the offer is bought, its buy button is hidden and the sold-out marker
 * is shown.
 */
using UnityEngine;

public class ItemShopTime : MonoBehaviour
{
	public UI2DSprite itemIcon;
	public UI2DSprite itemFrame;
	public UILabel labelName;
	public UILabel labelPrice;
	public GameObject btnBuyGo;
	public GameObject soldOutGo;

	private ItemShopTimeData data;

	public void LoadItem(ItemShopTimeData data)
	{
		this.data = data;
		ItemPreset preset = ASingleton<GameManager>.Instance.itemsPresetsManager.GetPreset(data.itemId);

		itemIcon.sprite2D = preset.icon;
		itemFrame.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSpriteByRarity(Helpers.GetItemRarity(preset));
		labelName.text = preset.GetLocalizeName();
		labelPrice.text = GetPrice().ToString();

		RefreshBought();
	}

	int GetPrice()
	{
		return Helpers.GetItemBaseShopPrice(ASingleton<GameManager>.Instance.itemsPresetsManager.GetPreset(data.itemId).levelReq);
	}

	void RefreshBought()
	{
		btnBuyGo.SetActive(!data.bought);
		soldOutGo.SetActive(data.bought);
	}

	public void OnItemClick()
	{
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		MonoBehaviourSingleton<ContainerMapMenuLogic>.Instance.popupItem.Show(data.itemId, false);
	}

	public void OnBuy()
	{
		if (data == null || data.bought)
		{
			return;
		}

		PlayerStats stats = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats;
		int price = GetPrice();
		// Too little money opens the refill popup with the missing amount and OnBuy as the retry;
		// for example, a price of 120 with 80 held asks for 40.
		if (stats.StatsMoney < price)
		{
			MonoBehaviourSingleton<Holder>.Instance.noMoneyPopup.OpenFill(price - stats.StatsMoney, OnBuy, "ItemBuyOne");
			return;
		}

		stats.StatsMoney -= price;
		MonoBehaviourSingleton<Holder>.Instance.backpackLogic.AddItemToBackpack(data.itemId, 0);
		// The flag is stored on the data object, so any view that loads this offer later also
		// shows it as sold out.
		data.bought = true;
		RefreshBought();

		MonoBehaviourSingleton<SndManager>.Instance.PlayMoneySnd();
		PersistenceData.saveOnNextFrame = true;
	}
}
