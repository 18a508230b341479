// The settings panel's buttons (the town's and the board's) and the item card (the town's and the board's), each button under
// the panel it belongs to, so that a closed panel hides it and a popup's backdrop covers it; the item icons' taps.
using UnityEngine;

public static partial class Scenes
{
	static readonly string[] settingsLanguages = { "English", "German", "France", "Spanish", "Polish", "Brazil", "Japan", "Korea", "China", "Russia" };

	/// The settings' toggles (sound, music, the camera's centring: T06, B3) and close button on the panel, and in its ButtonsContainer
	/// the scene's buttons: on the Board the level's restart, the map preview and the way to town (B11, B21); in the town the
	/// languages list (which hides the ButtonsContainer while open, T29), the credits (TownRooms), achievements (T44), the intro
	/// (T43) and the whole game's restart with its question (T30).
	static void SettingsButtons(SettingsContainer settings, bool board)
	{
		settings.soundToggle = SettingsToggle(settings, "ToggleSound", settings.OnSound);
		settings.musicToggle = SettingsToggle(settings, "ToggleMusic", settings.OnMusic);
		settings.centerCamToggle = SettingsToggle(settings, "centerCamToggle", settings.OnCenterCamToggle);
		FlowButton(settings, "btnClose", settings.OnClose);
		var buttons = (settings.buttonsContainer = Child(settings.transform, "ButtonsContainer")).transform;
		if (board)
		{
			FlowButton(buttons, "btnRestartLevel", settings.OnRestartLevel);
			FlowButton(buttons, "btnMapPreview", settings.ClickMapPreview);
			FlowButton(buttons, "btnExitToMenu", settings.OnExitToMenu);
			return;
		}
		FlowButton(buttons, "btnLanguages", settings.OnLanguages);
		FlowButton(buttons, "btnCredits", settings.OnCredits);
		FlowButton(buttons, "btnGameCenter", settings.OnGameCenter);
		FlowButton(buttons, "btnReset", settings.OnReset);
		FlowButton(buttons, "btnPlayIntro", settings.OnPlayIntro);
		FlowButton(buttons, "btnRestartGame", settings.OnRestartGame);
		settings.containerLanguages = Child(settings.transform, "ContainerLanguages");
		foreach (var language in settingsLanguages)
			FlowButton(settings.containerLanguages.transform, "btn" + language, null).onClick.Add(new EventDelegate(settings, "Click" + language));
		settings.containerLanguages.SetActive(false);
		var question = settings.RestartGameQuestion = Child<RestartGameQuestion>(settings.transform, "RestartGameQuestion");
		OverSettings(question);
		FlowButton(question, "btnYes", question.ClickYes);
		FlowButton(question, "btnNo", question.ClickNo);
		question.gameObject.SetActive(false);
	}

	static UIToggle SettingsToggle(SettingsContainer settings, string name, EventDelegate.Callback onChange)
	{
		var toggle = Child<UIToggle>(settings.transform, name);
		toggle.gameObject.AddComponent<BoxCollider>();
		toggle.onChange.Add(new EventDelegate(onChange));
		return toggle;
	}

	/// A popup over the settings (the credits, the restart question), drawn above them, its full-screen collider taking the taps beside its own buttons.
	static void OverSettings(Component popup)
	{
		popup.gameObject.AddComponent<UIPanel>().depth = 1;
		popup.gameObject.AddComponent<BoxCollider>().size = new Vector3(10000, 10000, 1);
	}

	/// An item's icon (a backpack or slot item, a mage's spell): its tap opens the item's card, a chest's timer or popup
	/// (GameItem.GameItemOnClick, through the icon's button; an item cloned from it calls its own).
	static void ItemButton(GameObject icon)
	{
		var button = icon.GetComponent<UIButton>() ?? icon.AddComponent<UIButton>();
		if (icon.GetComponent<BoxCollider>() == null) icon.AddComponent<BoxCollider>();
		button.onClick.Add(new EventDelegate(icon.GetComponent<GameItem>().GameItemOnClick));
	}

	/// The item card (a tap on an item; the town's and the board's): above the screen behind its black backdrop, its close button,
	/// action buttons and arrows under "frame", and its stat rows each with its own value label, so that the rows PopupItem.Show
	/// hides (a sword's armour, a cap's damage, the other kind's element icons) take their values with them.
	static PopupItem ItemCard(Transform parent, string name)
	{
		var card = Child<PopupItem>(parent, name);
		card.blackBg = Backdrop(card, 1, card.ClickBtn);
		var frame = Child(card.transform, "frame").transform;
		card.btnCloseGo = FlowButton(frame, "btnClose", card.ClickBtn).gameObject;
		ItemPopupButtons(card, frame); // Tutorial_Equipment points at its rank button
		card.nextItemArrows = new[] { FlowButton(frame, "ArrowPrev", card.OnPrevItemClicked).gameObject, FlowButton(frame, "ArrowNext", card.OnNextItemClicked).gameObject };
		card.itemFrame = Child<UI2DSprite>(frame, "itemFrame").gameObject;
		card.apMp = Child<UIGrid>(frame, "apMp").gameObject;
		(card.ap, card.labelApValue, card.compareAp) = CardRow(card.apMp.transform, "ap", "labelApValue");
		(card.mp, card.labelMpValue, card.compareMp) = CardRow(card.apMp.transform, "mp", "labelMpValue");
		(card.damage, card.labelDamageValue, _) = CardRow(frame, "damage", "labelDamageValue");
		card.labelDamage = Child<UILabel>(card.damage.transform, "labelDamage");
		(card.armor, card.labelArmorValue, _) = CardRow(frame, "armor", "labelArmorValue");
		card.labelArmor = Child<UILabel>(card.armor.transform, "labelArmor");
		card.compareDmgArm = Child<CompareStatsElem>(frame, "compareDmgArm");
		card.damageTypes = Child(frame, "damageTypes");
		var types = card.damageTypes.transform;
		(card.fireElem, card.labelFireValue, card.compareFire) = CardRow(types, "fireElem", "labelFireValue");
		(card.iceElem, card.labelIceValue, card.compareIce) = CardRow(types, "iceElem", "labelIceValue");
		(card.lighElem, card.labelLighValue, card.compareLigh) = CardRow(types, "lighElem", "labelLighValue");
		(card.poisElem, card.labelPoisValue, card.comparePois) = CardRow(types, "poisElem", "labelPoisValue");
		// an element's row shows its damage icon on a weapon's card, its resistance icon on an armour's
		(card.dmgFire, card.resFire) = (Child(card.fireElem.transform, "dmgFire"), Child(card.fireElem.transform, "resFire"));
		(card.dmgIce, card.resIce) = (Child(card.iceElem.transform, "dmgIce"), Child(card.iceElem.transform, "resIce"));
		(card.dmgLigh, card.resLigh) = (Child(card.lighElem.transform, "dmgLigh"), Child(card.lighElem.transform, "resLigh"));
		(card.dmgPois, card.resPois) = (Child(card.poisElem.transform, "dmgPois"), Child(card.poisElem.transform, "resPois"));
		return card;
	}

	/// A stat row of the item card: its value label and the comparison with the worn item, under it.
	static (GameObject, UILabel, CompareStatsElem) CardRow(Transform parent, string row, string value)
	{
		var go = Child<UIWidget>(parent, row).gameObject;
		return (go, Child<UILabel>(go.transform, value), Child<CompareStatsElem>(go.transform, "compare"));
	}
}
