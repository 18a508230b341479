/*
 * Exercises the town rooms' inner panels as a player would: taps routed through the start's
 * command layer, drags of item icons onto named surfaces, and time advanced with Engine.RunSeconds
 * or Engine.Step. Every test begins from a veteran save through EnterTown, most then open a room
 * with Go, and they check both the live components and the values persisted in Save.SaveData.
 * Held, SlotOf and DragTo find the exact icon and slot objects that a drag must use. Every test
 * ends by asserting that the engine raised no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// The rooms' inner panels that host/TownRooms.cs builds: blacksmith, backpack drags, catalogue, bestiary, level-up, credits, rate-us.
public partial class TownTests
{
	/// <summary>
	/// First throws when no icon with this id is on screen, so a missing item fails at this lookup
	/// rather than inside a later drag.
	/// </summary>
	static GameItem Held(int itemId) => Engine.Components<GameItem>().First(g => g.item != null && g.item.Id == itemId);

	/// <summary>
	/// Slot i is the i-th child of the container, so slot numbering follows the hierarchy order.
	/// </summary>
	static GameObject SlotOf(BlacksmithSlotsLogic logic, int i) => logic.slotsContainer.transform.GetChild(i).gameObject;

	/// The start's `drag ITEM SURFACE`: the item is picked up, moved, and let go over the surface (the first on screen by its name).
	static void DragTo(GameItem item, GameObject surface)
	{
		// The drag command looks the surface up by name, so this must resolve to this very object;
		// a same-named object found first would make the drop land elsewhere.
		Assert.Same(surface, GameObject.Find(surface.name));
		// The item id doubles as its name in the command line, and the printout must confirm the
		// drop.
		Assert.Contains("dragged " + item.item.Id + " onto " + surface.name, Run("drag " + item.item.Id + " " + surface.name));
	}

	[Fact]
	public void T20_BlacksmithKeepsADraggedItemAcrossRestartsAndUpgradesItOneLevel()
	{
		// The returned data folder is kept so the restart below reads the same save.
		string dir = EnterTown(veteran: true);
		Go("OnTownBlacksmithBtnClick");
		Tap("BlacksmithContainer.OnStoprageOpen");
		var holder = Engine.Components<Holder>().Single();
		DragTo(Held(10047), SlotOf(holder.blacksmithLogic, 0));
		// The save records the drop at once, in the blacksmith slot list and the item's container
		// type, before any restart.
		Assert.Equal(10047, Save.SaveData.PlyPack.Blacksmith[0]);
		Assert.Equal(BackpackDragAndDropContainer.CONTAINER_TYPE.BLACKSMITH, Data(10047).containerType);

		Program.Start(dir);
		ThroughIntro();
		Go("OnTownBlacksmithBtnClick");
		Tap("BlacksmithContainer.OnStoprageOpen");
		// The Holder is fetched again from the restarted scene, and slot 0 must show the item
		// rebuilt from the saved data.
		holder = Engine.Components<Holder>().Single();
		Assert.Equal(10047, SlotOf(holder.blacksmithLogic, 0).GetComponentInChildren<GameItem>().item.Id);
		// The first backpack slot with no item icon under it is the drop target.
		var free = holder.backpackLogic.BackpackSlotsContainer.GetComponentsInChildren<BackpackDragAndDropContainer>().First(c => c.GetComponentInChildren<GameItem>() == null);
		DragTo(Held(10047), free.gameObject); // back to the backpack
		Assert.Equal(0, Save.SaveData.PlyPack.Blacksmith[0]);
		Assert.Equal(BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK, Data(10047).containerType);
		Tap("BlacksmithContainer.OnStoprageHide");
		Tap("BlacksmithContainer.OnUpgradeOpen");
		DragTo(Held(10047), SlotOf(holder.blacksmithUpgradeLogic, 0));
		Assert.Equal(10047, Save.SaveData.PlyPack.BlacksmithUpgrade[0]);
		Tap("BlacksmithContainer.OnUpgrade");
		// One frame passes before the upgrade slot is read back empty, the item at level 1 and
		// back in the backpack.
		Engine.Step();
		Assert.Equal(0, Save.SaveData.PlyPack.BlacksmithUpgrade[0]);
		Assert.Equal(1, Data(10047).level);
		Assert.Equal(BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK, Data(10047).containerType);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T22_DraggingEquipsAnItemOnlyOnItsOwnSlot()
	{
		EnterTown(veteran: true);
		Go("OnHeroBtnClick");
		var pack = Engine.Components<BackpackLogic>().Single();
		DragTo(Held(10047), pack.inventoryWeaponRangeSlot.gameObject); // a sword is not a bow
		Assert.Equal(BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK, Data(10047).containerType);
		// The melee slot takes the sword; after a frame its slotId is 0, the index that
		// GetInventoryItem(0) reads.
		DragTo(Held(10047), pack.inventoryWeaponCloseSlot.gameObject);
		Engine.Step();
		Assert.Equal(BackpackDragAndDropContainer.CONTAINER_TYPE.INVENTORY, Data(10047).containerType);
		Assert.Equal(0, Data(10047).slotId);
		Assert.Equal(10047, pack.GetInventoryItem(0).item.Id);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T23_CatalogueBuildsEachPresetsItemAndScalesItByLevel()
	{
		EnterTown(veteran: true);
		var presets = Resources.Load<ItemsPresetsManager>("ItemsPresetsManager");
		var items = MonoBehaviourSingleton<ItemsLogic>.Instance;
		// Each preset list is paired with the item class GetItem must build for every id in it.
		foreach (var (list, type) in new[] { (presets.weaponPresets, typeof(ItemWeapon)), (presets.armorPresets, typeof(ItemArmor)),
			(presets.magicPresets, typeof(ItemMagic)), (presets.chestPresets, typeof(ItemChest)) })
			foreach (var p in list)
			{
				Assert.IsType(type, items.GetItem(p.id));
				Assert.Equal(p.id, items.GetItem(p.id).Id);
			}
		Assert.Equal(-1, items.GetItem(99999).Id); // no such preset: an empty item
		var sword = items.GetItem(10047);
		// The two records differ only in their third argument, so the damage reads below compare
		// the sword with everything else equal.
		var level0 = new ItemData(10047, 0, 0, BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		var level1 = new ItemData(10047, 0, 1, BackpackDragAndDropContainer.CONTAINER_TYPE.BACKPACK);
		Assert.Equal(presets.GetPreset(10047).damage, sword.GetDamage(level0));
		Assert.True(sword.GetDamage(level1) > sword.GetDamage(level0));
		Go("OnHeroBtnClick");
		Assert.Same(sword, Held(10047).item); // the backpack shows the catalogue's items
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T27_BestiaryListsTheMonstersAndShowsOnlyMetOnesStats()
	{
		EnterTown(veteran: true);
		Save.SetMonsterUnlocked(14, true); // a grass monster met on a board (EnemyBeh unlocks by id; the list asks by index == id)
		Go("OnTownTawernBtnClick");
		Tap("TavernContainer.TavernShowMonsters");
		var monsters = Engine.Components<MonsterSelectMenu>().ToList();
		Assert.Equal(Resources.Load<EnemyPresetsManager>("EnemyPresetsManager").enemyPresets.Count - 7, monsters.Count); // 7 ids skipped
		// Only monster 14 was unlocked, so exactly one list entry reports itself unlocked, and it
		// carries id 14.
		Assert.Equal(new[] { 14 }, monsters.Where(m => m.GetUnlocked()).Select(m => m.monsterId));
		var card = Engine.Components<EnemyStatsContainer>().Single(); // the first met grass monster is selected
		Assert.Equal(Localization.Get("enemy_name_14"), card.labelName.text);
		Assert.Equal("55", card.labelHealthValue.text);
		// Commands.Press returns null when the press reached its handler and a refusal string
		// otherwise.
		Assert.Null(Commands.Press(monsters.First(m => !m.GetUnlocked()).gameObject)); // an unmet one: no card
		Assert.False(Open<EnemyStatsContainer>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T28_HeroSpendsLevelPointsAndBuysAResetWithDiamonds()
	{
		EnterTown(veteran: true);
		(Stats.Level, Stats.PointsToSpend, Stats.StatsDiamonds) = (2, 2, 1000);
		// Base attack and health are read before spending, so the later checks are relative to
		// them.
		float attack = Stats.MaxAttack, health = Stats.MaxHealth;
		Go("OnHeroBtnClick");
		Tap("LevelUpContainer.OnOpen");
		// With two points: two adds raise attack by 2 and use both, the third add finds none, the
		// minus takes one back (attack +1, one point left), and the drag below spends it on
		// health, giving attack +1, health +1, zero points.
		foreach (var b in new[] { "OnAddAttack", "OnAddAttack", "OnAddAttack", "OnMinusAttack" })
			Tap("LevelUpContainer." + b); // the third point isn't there
		Assert.Contains("dragged DragLevelItem onto DropHealth", Run("drag DragLevelItem DropHealth")); // the orb dropped on health
		Assert.Equal(attack, Stats.MaxAttack); // nothing is kept before Accept
		Tap("LevelUpContainer.OnAccept");
		Assert.Equal((attack + 1, health + 1, 0), (Stats.MaxAttack, Stats.MaxHealth, Stats.PointsToSpend));
		var so = MonoBehaviourSingleton<PlayerLogic>.Instance.playerStatsSO;
		Tap("LevelUpContainer.OnNoAccept");
		// At level 2 the reset costs 2 × baseResetCostPerLevel diamonds, restores base attack and
		// health, and returns two levels' worth of points.
		Assert.Equal(1000 - 2 * so.baseResetCostPerLevel, Stats.StatsDiamonds);
		Assert.Equal((so.baseAttack, so.baseHealth, 2 * so.PointsPerLevel), ((int)Stats.MaxAttack, (int)Stats.MaxHealth, Stats.PointsToSpend));
		Stats.StatsDiamonds = 0;
		Tap("LevelUpContainer.OnNoAccept"); // no diamonds: the diamond shop instead
		Assert.True(Open<ShopDiamondsPopup>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T31_CreditsScrollUpUntilHeld()
	{
		EnterTown(veteran: true);
		Go("OnTownSettingsBtnClick");
		Tap("SettingsContainer.OnCredits");
		// This is the scroll view's transform; its local y measures how far the credits have
		// moved.
		var scroll = Engine.Components<ScrollCreditsAnim>().Single().scrollView.transform;
		Assert.StartsWith("Darkest Hunters\n", scroll.GetComponentInChildren<UILabel>().text); // the credits row
		Assert.StartsWith("refused: the touch on btnLanguages went to", Commands.Tap("SettingsContainer.OnLanguages", null)); // the credits cover the settings
		Tap("SettingsContainer.OnHideCredits");
		// Switching to Polish and reopening the credits shows their text is rebuilt in the current
		// language.
		Tap("SettingsContainer.OnLanguages");
		Tap("SettingsContainer.ClickPolish");
		Tap("SettingsContainer.OnCredits");
		Assert.EndsWith("Dziękujemy za grę, łowco!", scroll.GetComponentInChildren<UILabel>().text);
		float y = scroll.localPosition.y;
		Engine.RunSeconds(2f);
		Assert.True(scroll.localPosition.y > y);
		// free is the distance covered in two unheld seconds, the yardstick for the held check
		// below.
		float free = scroll.localPosition.y - y;
		y = scroll.localPosition.y;
		Assert.Contains("pressing SettingsContainer/PopupCredits", Play.Run("hold 2")); // a finger on them (NGUI's OnPress)
		Assert.True(scroll.localPosition.y - y < free / 4); // still while held (one frame's move once lifted)
		Tap("SettingsContainer.OnHideCredits");
		Assert.False(Open<ScrollCreditsAnim>());
		Assert.Empty(Engine.Exceptions);
	}

	/// Back in town after a won dungeon (WinGameScreen sets GameManager.lastDungeonState).
	static void BackFromVictory()
	{
		GameManager.Instance.lastDungeonState = (int)Declarations.DungeonState.Victory;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Town");
		// Two seconds let the town load and any popup it raises appear before the caller checks.
		Engine.RunSeconds(2f);
	}

	[Fact]
	public void T38_EveryFifthVictoryAsksForARatingThenForALikeWorth50Diamonds()
	{
		EnterTown(veteran: true);
		iOSBasicPlugin.Internet = true;
		// With the counter at 3, the next return is the fourth victory and shows nothing; the one
		// after is the fifth.
		Stats.RateFBCounter = 3;
		Save.Save();
		BackFromVictory();
		Assert.False(Open<RateFacebookPopup>());
		BackFromVictory(); // the fifth
		Assert.True(Engine.Components<RateFacebookPopup>().Single().MenuRateus.activeSelf);
		Tap("RateFacebookPopup.ClickYes");
		// Agreeing to rate sets RateStatus to 1 and closes the popup.
		Assert.Equal(1, Stats.RateStatus);
		Assert.False(Open<RateFacebookPopup>());
		// Counter 4 makes the very next victory the fifth; with the rating already done, the popup
		// shows its like menu instead.
		Stats.RateFBCounter = 4;
		Save.Save();
		BackFromVictory();
		Assert.True(Engine.Components<RateFacebookPopup>().Single().MenuFacebook.activeSelf);
		int diamonds = Stats.StatsDiamonds;
		Tap("RateFacebookPopup.ClickFacebook");
		Assert.Equal(diamonds + Declarations.FB_PRICE, Stats.StatsDiamonds);
		Assert.True(Stats.FBPrize);
		iOSBasicPlugin.Internet = false;
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T21_T22_FilterKeepsOneCategoryAndTheItemPopupsArrowsStepThroughTheBackpack()
	{
		EnterTown(veteran: true);
		Go("OnHeroBtnClick");
		var pack = Engine.Components<BackpackLogic>().Single();
		int armour = pack.GetInventoryItem(7).item.Id; // worn: taken off, the backpack holds a weapon and an armour
		TapItem(armour);
		Tap("PopupItem.OnUnEquip");
		// One tap on the group button sets the filter to weapons, so only the sword stays sorted
		// in.
		Tap("BackpackLogic.ClickGroupType");
		Assert.Equal(Localization.Get("weapon"), pack.TxtGroupItem.text);
		Assert.Equal(new[] { 10047 }, pack.backpackSlotsGrid.GetComponentsInChildren<GameItem>().Where(g => g.ActiveSort).Select(g => g.item.Id));
		TapItem(10047);
		// Next steps from the sword to the taken-off armour, and a second press wraps back to the
		// sword: the arrows cycle through the two backpack items.
		Tap("PopupItem.OnNextItemClicked");
		Assert.Equal(Localization.Get("item_name_" + armour), Engine.Components<PopupItem>().Single().labelName.text);
		Tap("PopupItem.OnNextItemClicked"); // round again
		Assert.Equal(Localization.Get("item_name_10047"), Engine.Components<PopupItem>().Single().labelName.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // T21: the item card shows only its item's rows (PopupItem.Show hides the others, their values with them)
	public void T21_TheItemCardShowsASwordsDamageWithoutArmourAndAnArmoursArmourWithoutDamage()
	{
		EnterTown(veteran: true);
		Go("OnHeroBtnClick");
		// The card is the hero screen's own PopupItem, held across both taps so the same rows are
		// checked for each item.
		var card = Engine.Components<ContainerMapMenuLogic>().Single().popupItem;
		TapItem(10047);
		Assert.True(card.labelDamageValue.gameObject.activeInHierarchy);
		Assert.False(card.labelArmorValue.gameObject.activeInHierarchy);
		Tap("PopupItem.ClickBtn");
		TapItem(Engine.Components<BackpackLogic>().Single().GetInventoryItem(7)); // the worn armour
		Assert.True(card.labelArmorValue.gameObject.activeInHierarchy);
		Assert.False(card.labelDamageValue.gameObject.activeInHierarchy);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T19_T28_AChestSpedUpInTownGrantsItsRewardsAndTheHeroScreenShowsStatistics()
	{
		EnterTown(veteran: true);
		// Ten diamonds: the balance checked later is 10 minus the price of 300 seconds, the
		// chest's five minutes.
		Stats.StatsDiamonds = 10;
		Go("OnHeroBtnClick");
		var chest = Engine.Components<BackpackLogic>().Single().GetChestItem(0); // the new player's old chest (5 minutes)
		TapItem(chest); // its timer starts; the first chest started after the tutorials asks for notifications
		Tap("PushQuestionPopup.OnClickNo");
		TapItem(chest);
		Tap("OpenChestPopup.OnOpenChest"); // sped up
		Engine.RunSeconds(5f);
		Assert.True(Open<ChestRewardWindow>());
		Assert.Equal(10 - Helpers.GetDiamondPriceByTime(300), Stats.StatsDiamonds);
		Assert.True(Stats.StatsMoney > 0);
		// Once opened, the chest is gone from the saved chest list.
		Assert.Empty(Save.SaveData.PlyPack.chestsData);
		Tap("ChestRewardWindow.CloseWindow");
		Tap("BtnGameStatistics/UIButton.OnClick");
		var statistics = Engine.Components<GameStatisticsContainer>().Single();
		Assert.Equal(Localization.Get("hero_name_1"), statistics.labelHeroName.text);
		// The statistics panel holds one row per GameStatsType value.
		Assert.Equal(System.Enum.GetValues(typeof(GameStatsType)).Length, statistics.parentContainer.GetComponentsInChildren<GameStatsItem>().Length);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T32_TrophyRoomOpensItsFriendsAchievementsAndQuestsPanels()
	{
		EnterTown(veteran: true);
		Go("OnTownTrophyBtnClick");
		var trophy = Engine.Components<TrophyContainer>().Single();
		// Each panel is opened and closed in turn; opening must hide the room's buttons, and
		// closing must bring them back.
		foreach (var (panel, open, close) in new[] { (trophy.containerFriends, "ShowFriends", "HideFriends"),
			(trophy.containerAchivs, "ShowAchiev", "HideAchiev"), (trophy.containerQuests, "ShowQuests", "HideQuests") })
		{
			Tap("TrophyContainer." + open);
			Assert.True(panel.activeSelf && !trophy.buttonsContainer.activeSelf);
			Tap("TrophyContainer." + close);
			Assert.True(!panel.activeSelf && trophy.buttonsContainer.activeSelf);
		}
		// The flag is read first so the check holds either way: 0 becomes 1 and 1 becomes 0.
		int login = PlayerPrefs.GetInt("GP_LOGIN", 0);
		Tap("ContainerMapMenuLogic.OnGooglePlayClick"); // the sign-in toggle flips
		Assert.Equal(1 - login, PlayerPrefs.GetInt("GP_LOGIN"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void T33_MultiplayerIsRefusedBelowItsLevel()
	{
		EnterTown(veteran: true);
		// One level short of the minimum, the button's collider is off and the block overlay
		// shows; no popup or panel opens.
		Stats.Level = Declarations.MULTI_MIN_LVL - 1;
		Go("OnTownTrophyBtnClick");
		var trophy = Engine.Components<TrophyContainer>().Single();
		Assert.Equal("refused: BtnMulti is disabled (its collider is off)", Commands.Tap("TrophyContainer.ShowMultiPlayer", null));
		Assert.True(trophy.BtnBlock.activeSelf);
		Assert.False(Open<PopupMsg>() || trophy.containerPvPInfo.activeSelf || trophy.containerMultiplayer.activeSelf);
		// At exactly the minimum, reopening the room lets the same tap reach its handler.
		Stats.Level = Declarations.MULTI_MIN_LVL;
		Go("OnTownTrophyBtnClick");
		Tap("TrophyContainer.ShowMultiPlayer");
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Quest ids in the list's child order, so the equality checks below compare order as well as
	/// content.
	/// </summary>
	static int[] QuestsListed() => Engine.Components<QuestListContainer>().Single().QuestsParent.GetComponentsInChildren<QuestItemContainer>().Select(q => q.questId).ToArray();

	[Fact]
	public void T14_QuestsListShowsTheCurrentDungeonsQuestsInTownAndOnTheBoard()
	{
		EnterTown(veteran: true);
		Go("OnMapBtnClick");
		Tap("LevelSelect.OnClick"); // the first dungeon becomes the current one
		Tap("LevelSelectContainer.CloseWindow");
		// The current dungeon's quest ids are the expected list both in town and on the board.
		var quests = GameManager.Instance.currentDungeon.questIds;
		Go("OnHeroBtnClick");
		Tap("btnQuests/UIButton.OnClick");
		Assert.Equal(quests, QuestsListed());
		// The quest list replaces the backpack panel, and OnBack brings the backpack back.
		Assert.False(Open<BackpackLogic>());
		Tap("QuestListContainer.OnBack");
		Assert.True(Open<BackpackLogic>() && !Open<QuestListContainer>());
		Go("OnMapBtnClick");
		Tap("LevelSelect.OnClick");
		Tap("LevelSelectContainer.OnLevelStartCliked");
		Engine.RunSeconds(3f);
		// Three seconds load the board, then Settle must report it waiting for input.
		Assert.True(Floor.Settle());
		Tap("BoardHud.Press", "btnBackpack");
		Tap("btnQuests/UIButton.OnClick");
		Assert.Equal(quests, QuestsListed());
		// While the quest list is open on the board, the board's input controller is off; closing
		// the list turns it back on.
		Assert.False(InputController.Instance.enabled);
		Tap("QuestListContainer.OnClose");
		Assert.True(InputController.Instance.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact] // each town character talks its own lines (its room's CharacterDialogs), not one set shared by every room
	public void TwoRoomsTalksSayTheirOwnCharactersLines()
	{
		EnterTown(veteran: true);
		// Opens a room, starts its talk, reads the first line, then taps Next twice to close the
		// dialog so the next room starts clean.
		string Talk(string button, string room)
		{
			Go(button);
			Tap(room + ".OnShowTalk");
			var line = Engine.Components<DialogBox>().Single().labelText.text;
			Tap("DialogBox.OnNext");
			Tap("DialogBox.OnNext");
			return line;
		}
		Assert.Equal(Localization.Get("dialog_baker_1_1"), Talk("OnTownBakerBtnClick", "BakerContainer"));
		Assert.Equal(Localization.Get("dialog_blacksmith_1_1"), Talk("OnTownBlacksmithBtnClick", "BlacksmithContainer"));
		Assert.Empty(Engine.Exceptions);
	}
}
