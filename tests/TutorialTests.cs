using System.Linq;
using UnityEngine;
using Xunit;

// The in-level tutorials (B128–B134) from a fresh save: started by the game's own triggers, followed as a player would
// (taps on the buttons they point at, drags over the cells they draw), completion read back from the save.
public class TutorialTests
{
	static PersistenceData Save => MonoBehaviourSingleton<PersistenceData>.Instance;
	static Holder Holder => MonoBehaviourSingleton<Holder>.Instance;
	static T Tut<T>() where T : TutorialBase => Holder.tutorials.OfType<T>().First();
	static FrameInfoText Frame => Engine.Components<FrameInfoText>().LastOrDefault();
	static void Click(GameObject button) { button.SendMessage("OnClick"); Engine.RunSeconds(0.3f); }

	/// A fresh save entering the first dungeon's first floor (dungeon 0, whose tutorials are GameplayStart and GameplayPlay).
	static void EnterFirstDungeon()
	{
		Play.Start();
		var d = Resources.Load<DungeonsManager>("DungeonsManager").GetDungeon(0);
		d.GenerateDungeon();
		Floor.Enter(d);
		Engine.RunSeconds(1);
	}

	[Fact] // B128 + B129: the first floor starts GameplayStart; the player equips the weapon as it shows; completion is saved
	public void GameplayStartRunsAsThePlayerFollowsItAndIsSaved()
	{
		EnterFirstDungeon();
		var tut = Tut<Tutorial_GameplayStart>();
		Assert.True(tut.IsWorking());
		Assert.All(Enumerable.Range(2, 4), x => Assert.Equal(Cell.TYPE.T_ATTACK, Floor.At(x, 6).Type)); // red gems right of the hero
		Assert.Equal(19, Floor.Logic.EnemyMan.GetEnemies().Single(e => e.cell.X == 9 && e.cell.Y == 6).id);
		Assert.False(MonoBehaviourSingleton<MainGUI>.Instance.btnMap.gameObject.activeSelf);
		var bp = Holder.backpackLogic;
		Assert.Null(bp.GetInventoryItem(0));
		Click(Frame.btnAccept.gameObject); // "open the backpack"
		Click(tut.btnBackpack);
		Assert.True(bp.gameObject.activeSelf);
		var weapon = bp.GetBackpackItem(0);
		weapon.GameItemOnClick(); Engine.RunSeconds(0.3f); // "look at your weapon"
		var popup = MonoBehaviourSingleton<MainGUI>.Instance.PopupItem;
		Assert.True(popup.gameObject.activeSelf);
		Click(Frame.btnAccept.gameObject);
		Click(popup.btnCloseGo); // "close it"
		Assert.False(popup.gameObject.activeSelf);
		UICamera.Drag(weapon.gameObject, bp.GetInventoryWeaponCloseSlot().gameObject, new Vector2(-200, 300)); // "drag it to your hand"
		Engine.RunSeconds(0.3f);
		Assert.Equal(weapon.item, bp.GetInventoryItem(0)?.item);
		Assert.Empty(Engine.Exceptions);
		Click(tut.btnCloseBackpack); // "close the backpack": done
		Engine.RunSeconds(1);
		Assert.True(Save.GetTutorial(tut.id));
		// it then starts Holder.tutorials[1] (GameplayPlay), whose Initialize needs MagicManager.skillButtons (B4, not on the Board yet)
	}
}
