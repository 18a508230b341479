// The skill bar as the start taps it. MagicManager's five SkillButtons are NGUI buttons (0 close weapon, 1 range
// weapon, 2-4 the magic slots); `tap` picks the first component of a type, so the bar names the slot:
//   tap SkillBar.Select 2    clicks skill button 2 (its UIButton calls SkillButton.OnSelectSkill)
//   tap SkillBar.Confirm 2   clicks the confirm panel the button slid out ("BtnActive"; SkillButton.UpdateState wires
//                            it to the skill's OnClickSelect)
//   tap SkillBar.Colour mana clicks a colour of the Philosopher's Stone panel (MainGUI.uiMagicChangeColor)
using UnityEngine;
using UnityEngine.SceneManagement;

public class SkillBar : MonoBehaviour
{
	public string Select(int slot) => Click(MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[slot].gameObject);

	public string Confirm(int slot) => Click(MonoBehaviourSingleton<MagicManager>.Instance.skillButtons[slot].transform.Find("BtnActive").GetChild(0).gameObject);

	public string Colour(string colour) => Click(MonoBehaviourSingleton<MainGUI>.Instance.uiMagicChangeColor.transform.Find("grid/" + colour).gameObject);

	static string Click(GameObject go) => Commands.Press(go);
}

public static partial class Scenes
{
	/// The skills' own board UI: the skill bar and the Philosopher's Stone colour panel (its buttons are wired by
	/// PlayerSkill_ColorChange.Initialize).
	static void BuildBoardSkills(MagicManager magic, MainGUI gui)
	{
		magic.gameObject.AddComponent<SkillBar>();
		if (magic.skillButtons.Count == 0) SkillButtons(magic, gui);
		SceneManager.sceneLoaded -= EmptySkillSlots;
		SceneManager.sceneLoaded += EmptySkillSlots;
		var panel = new GameObject("uiMagicChangeColor");
		panel.transform.SetParent(gui.transform, false);
		var grid = new GameObject("grid");
		grid.transform.SetParent(panel.transform, false);
		foreach (var name in new[] { "attack", "money", "health", "mana" })
			Child<UIButton>(grid.transform, name);
		Child<UIButton>(panel.transform, "Close");
		panel.SetActive(false);
		gui.uiMagicChangeColor = panel;
	}

	static void EmptySkillSlots(Scene s, LoadSceneMode m)
	{
		SceneManager.sceneLoaded -= EmptySkillSlots;
		foreach (var b in MonoBehaviourSingleton<MagicManager>.Instance.skillButtons)
		{
			var none = b.transform.Find("none");
			if (none == null) continue;
			b.gameItem = null; b.slotContainer = null;
			Object.Destroy(none.gameObject);
		}
	}

	/// MagicManager's five buttons (0 close weapon, 1 range weapon, 2-4 magic) with the children SkillButton and the
	/// skills read: mana/attack cost labels, state marks, the lock, and the slid-out confirm panel "BtnActive".
	static void SkillButtons(MagicManager magic, MainGUI gui)
	{
		// the buttons are in the player's HUD, which the game shows once the hero has entered the floor
		if (gui.playerHUD == null) { gui.playerHUD = new GameObject("PlayerHUD"); gui.playerHUD.transform.SetParent(gui.transform, false); }
		gui.playerHUD.SetActive(false);
		var types = new[] { Item.TYPE.WEAPON_CLOSE, Item.TYPE.WEAPON_RANGE, Item.TYPE.MAGIC, Item.TYPE.MAGIC, Item.TYPE.MAGIC };
		for (int i = 0; i < 5; i++)
		{
			var b = Child<SkillButton>(gui.playerHUD.transform, "SkillButton" + i);
			b.type = types[i];
			b.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(b.OnSelectSkill));
			b.icon = Child<UI2DSprite>(b, "icon");
			b.mana = Child<UI2DSprite>(b, "mana").gameObject; Child<UILabel>(b.mana.transform, "value");
			b.attack = Child<UI2DSprite>(b, "attack").gameObject; Child<UILabel>(b.attack.transform, "value");
			b.tweenBtnActive = Child<TweenPosition>(b, "BtnActive"); b.tweenBtnActive.enabled = false;
			Child<UIButton>(b.tweenBtnActive, "Btn");
			b.glow = Child<Transform>(b, "glow").gameObject;
			b.StateBg = Child<Transform>(b, "StateBg").gameObject;
			b.StateOn = Child<Transform>(b, "StateOn").gameObject;
			b.StateOff = Child<Transform>(b, "StateOff").gameObject;
			b.StateTour = Child<Transform>(b, "StateTour").gameObject;
			b.StateTourTxt = Child<UILabel>(b, "StateTourTxt");
			b.lockGo = Child<Transform>(b, "lock").gameObject;
			// no item in the slot until the game puts one there: inactive placeholders keep the scene fill off
			var none = new GameObject("none"); none.SetActive(false); none.transform.SetParent(b.transform, false);
			b.gameItem = none.AddComponent<GameItem>(); b.slotContainer = none.AddComponent<BackpackDragAndDropContainer>();
			magic.skillButtons.Add(b);
		}
	}
}
