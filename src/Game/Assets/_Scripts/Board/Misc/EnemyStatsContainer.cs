/*
 * Fills and shows a panel with one enemy's stats, either from a live EnemyBeh or from a bare
 * EnemyPreset. Live values come from the enemy's data, and preset values are used otherwise. PvP
 * opponents take their name, icon and level from the network game instead. Skill rows are rebuilt
 * on every open from prefabSkillElem into skillsGrid and kept in skillsElems, so the next open can
 * destroy them. In the "Board" scene the panel acts as a modal: it blocks full-screen input and
 * registers Close with HardwareButtonService, and Close undoes both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class EnemyStatsContainer : MonoBehaviour
{
	public UIScrollView scrollView;
	public UISlider enemySlider;
	public UI2DSprite enemyIcon;
	public UILabel labelName;
	public UILabel labelLevelValue;
	public UILabel labelHealthValue;
	public UILabel labelDamageValue;
	public UILabel labelArmorValue;
	public UILabel labelSpeedValue;
	public UILabel labelFDmgValue;
	public UILabel labelFDefValue;
	public UILabel labelIDmgValue;
	public UILabel labelIDefValue;
	public UILabel labelPDmgValue;
	public UILabel labelPDefValue;
	public UILabel labelLDmgValue;
	public UILabel labelLDefValue;
	public UILabel skillsLabel;
	public GameObject descGo;
	public UILabel labelEnemyDescInfo;
	public GameObject prefabSkillElem;
	public UIGrid skillsGrid;
	public GameObject lineSkills;
	public UI2DSprite bg;
	public GameObject btnClose;
	public UI2DSprite weaponIcon;
	/// <summary>
	/// While true, FillOpen returns at once and the panel stays as it is.
	/// </summary>
	public bool blockOpen;
	/// <summary>
	/// Rows created by the previous FillOpen, destroyed at the start of the next skill rebuild.
	/// </summary>
	private List<GameObject> skillsElems = new List<GameObject>();
	public EnemyStatsContainer()
	{
	}
	/// <summary>
	/// Uses the live enemy's own preset, so its level, health and skills come from the instance.
	/// </summary>
	public void FillOpen(EnemyBeh enemy, bool autoPosition = false)
	{
		this.FillOpen(enemy.enemyPreset, enemy, autoPosition);
	}
	public void FillOpen(EnemyPreset enemyPreset, EnemyBeh enemy = null, bool autoPosition = false)
	{
		if(this.blockOpen)
		{
			return;
		}
		// In the Board scene the panel is shown with its background and close button, and
		// AspectPosition is off. Elsewhere AspectPosition is switched on and re-run so the panel
		// places itself.
		AspectPosition component = base.gameObject.GetComponent<AspectPosition>();
		base.gameObject.SetActive(true);
		if(SceneManager.GetActiveScene().name.Equals("Board"))
		{
			MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(true);
			this.bg.enabled = true;
			component.enabled = false;
			this.btnClose.SetActive(true);
			// Close removes this same handler later. That works because two Action delegates built
			// from the same method and target compare equal.
			HardwareButtonService.AddListener(new Action(this.Close));
		}
		else
		{
			this.bg.enabled = false;
			component.enabled = true;
			component.UpdatePosition();
			this.btnClose.SetActive(false);
		}
		// num is the id used for the name and description texts. Ids 70 to 74 share the texts of
		// 70, and 75 uses those of 10. For example, preset id 72 reads "enemy_name_70" and
		// "enemy_desc_70".
		int num = enemyPreset.id;
		if(num >= 70 && num <= 74)
		{
			num = 70;
		}
		if(num == 75)
		{
			num = 10;
		}
		this.labelName.text = Localization.Get("enemy_name_" + num);
		if(enemyPreset.id == 75)
		{
			this.labelName.text = Localization.Get("enemy_name_10");
		}
		// A PvP opponent shows the network opponent's name instead of a localized enemy name, and
		// the slider is hidden.
		if(enemy && enemy.IsPvP)
		{
			this.labelName.text = MonoBehaviourSingleton<GameLogic>.Instance.networkGame.OpponentName;
			this.enemySlider.gameObject.SetActive(false);
		}
		if(enemy != null)
		{
			// The level is displayed one higher than the stored value. Without a live enemy the
			// panel shows level 1 and the preset's base health.
			this.labelLevelValue.text = (enemy.level + 1).ToString();
			this.labelHealthValue.text = enemy.live.ToString();
		}
		else
		{
			this.labelLevelValue.text = "1";
			this.labelHealthValue.text = enemyPreset.health.ToString();
		}
		// Runs after the health text is set, so for ids 75 and 10 it always replaces the number
		// with "???".
		if(enemyPreset.id == 75 || enemyPreset.id == 10)
		{
			this.labelHealthValue.text = "???";
		}
		if(enemy != null)
		{
			this.labelDamageValue.text = enemy.enemyData.Info.Damage.ToString();
			this.labelArmorValue.text = enemy.enemyData.Info.Armor.ToString();
			this.labelFDmgValue.text = enemy.enemyData.Info.DmgFire.ToString();
			this.labelFDefValue.text = enemy.enemyData.Info.DefFire.ToString();
			this.labelIDmgValue.text = enemy.enemyData.Info.DmgIce.ToString();
			this.labelIDefValue.text = enemy.enemyData.Info.DefIce.ToString();
			this.labelPDmgValue.text = enemy.enemyData.Info.DmgPoison.ToString();
			this.labelPDefValue.text = enemy.enemyData.Info.DefPoison.ToString();
			this.labelLDmgValue.text = enemy.enemyData.Info.DmgLighting.ToString();
			this.labelLDefValue.text = enemy.enemyData.Info.DefLighting.ToString();
		}
		else
		{
			this.labelDamageValue.text = enemyPreset.damage.ToString();
			this.labelArmorValue.text = enemyPreset.armor.ToString();
			this.labelFDmgValue.text = enemyPreset.fireDmg.ToString();
			this.labelFDefValue.text = enemyPreset.fireRes.ToString();
			this.labelIDmgValue.text = enemyPreset.iceDmg.ToString();
			this.labelIDefValue.text = enemyPreset.iceRes.ToString();
			this.labelPDmgValue.text = enemyPreset.poisonDmg.ToString();
			this.labelPDefValue.text = enemyPreset.poisonRes.ToString();
			this.labelLDmgValue.text = enemyPreset.lightingDmg.ToString();
			this.labelLDefValue.text = enemyPreset.lightingRes.ToString();
		}
		string text = string.Empty;
		// Speed text buckets by moves: 5 or more is fast, at least 3 is medium, above 0 is slow,
		// and anything else is none. For example, moves 4 gives "enemy_stats_medium".
		if(enemyPreset.moves >= 5)
		{
			text = Localization.Get("enemy_stats_fast");
		}
		else if(enemyPreset.moves >= 3)
		{
			text = Localization.Get("enemy_stats_medium");
		}
		else if(enemyPreset.moves > 0)
		{
			text = Localization.Get("enemy_stats_slow");
		}
		else
		{
			text = Localization.Get("enemy_stats_none");
		}
		this.labelSpeedValue.text = text;
		// For PvP the speed reads "-" and the level comes from the network game, again shown one
		// higher.
		if(enemy && enemy.IsPvP)
		{
			this.labelSpeedValue.text = "-";
			this.labelLevelValue.text = (MonoBehaviourSingleton<GameLogic>.Instance.networkGame.GetEnemyLevel() + 1).ToString();
		}
		this.enemyIcon.sprite2D = enemyPreset.icon;
		// Ranged attackers get the "stats_damage2" frame sprite, and every other attack type gets
		// "stats_damage".
		if(enemyPreset.attackType == EnemyBeh.E_TYPE.RANGE)
		{
			this.weaponIcon.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite("stats_damage2");
		}
		else
		{
			this.weaponIcon.sprite2D = MonoBehaviourSingleton<SpriteKeeper>.Instance.GetItemFrameSprite("stats_damage");
		}
		if(enemy && enemy.IsPvP)
		{
			PlayerProfileSet playerProfileSet = Resources.Load<PlayerProfileSet>("SpriteSets/PlayerProfileSet");
			this.enemyIcon.sprite2D = playerProfileSet.GetSpriteId(MonoBehaviourSingleton<GameLogic>.Instance.networkGame.OpponentPhotoId, 0);
		}
		// Walks backwards so RemoveAt doesn't shift entries still to be visited. DestroyImmediate
		// takes the old rows out of the hierarchy right away, before the grid is repositioned
		// below.
		for(int i = this.skillsElems.Count - 1; i >= 0; i--)
		{
			GameObject gameObject = this.skillsElems[i];
			if(gameObject)
			{
				UnityEngine.Object.DestroyImmediate(gameObject);
			}
			this.skillsElems.RemoveAt(i);
		}
		EnemySkillsPresets enemySkillsPresets = ASingleton<GameManager>.Instance.enemySkillsPresets;
		BossSkillsPresets bossSkillsPresets = ASingleton<GameManager>.Instance.bossSkillsPresets;
		// Boss skills come from the live boss logic list, or are looked up in bossSkillsPresets by
		// the preset's picked ids. Their texts use the "b_skill_" keys.
		if(enemyPreset.attackType == EnemyBeh.E_TYPE.BOSS)
		{
			List<BossLogicBase> list = new List<BossLogicBase>();
			if(enemy != null)
			{
				for(int j = 0; j < enemy.bossBeh.skillsLogics.Count; j++)
				{
					BossLogicBase bossLogicBase = enemy.bossBeh.skillsLogics[j];
					list.Add(bossLogicBase);
				}
			}
			else
			{
				for(int k = 0; k < enemyPreset.skillsPicks.Count; k++)
				{
					BossLogicBase skill = bossSkillsPresets.GetSkill(enemyPreset.skillsPicks[k].id);
					list.Add(skill);
				}
			}
			for(int l = 0; l < list.Count; l++)
			{
				BossLogicBase bossLogicBase2 = list[l];
				// Each row is a copy of prefabSkillElem, which must have children named Icon,
				// LabelName and LabelInfo.
				GameObject gameObject2 = NGUITools.AddChild(this.skillsGrid.gameObject, this.prefabSkillElem);
				gameObject2.transform.Find("Icon").GetComponent<UI2DSprite>().sprite2D = bossLogicBase2.icon;
				gameObject2.transform.Find("LabelName").GetComponent<UILabel>().text = Localization.Get("b_skill_name_" + bossLogicBase2.id);
				gameObject2.transform.Find("LabelInfo").GetComponent<UILabel>().text = Localization.Get("b_skill_desc_" + bossLogicBase2.id);
				this.skillsElems.Add(gameObject2);
				gameObject2.SetActive(true);
			}
		}
		else
		{
			// Other enemies use the ids in skillsInUse, or the preset's picks, resolved through
			// enemySkillsPresets. Their texts use the "e_skill_" keys.
			List<EnemySkillBase> list2 = new List<EnemySkillBase>();
			if(enemy != null)
			{
				for(int m = 0; m < enemy.skillsInUse.Count; m++)
				{
					EnemySkillBase skill2 = enemySkillsPresets.GetSkill(enemy.skillsInUse[m].id);
					list2.Add(skill2);
				}
			}
			else
			{
				for(int n = 0; n < enemyPreset.skillsPicks.Count; n++)
				{
					EnemySkillBase skill3 = enemySkillsPresets.GetSkill(enemyPreset.skillsPicks[n].id);
					list2.Add(skill3);
				}
			}
			for(int num2 = 0; num2 < list2.Count; num2++)
			{
				EnemySkillBase enemySkillBase = list2[num2];
				GameObject gameObject3 = NGUITools.AddChild(this.skillsGrid.gameObject, this.prefabSkillElem);
				gameObject3.transform.Find("Icon").GetComponent<UI2DSprite>().sprite2D = enemySkillBase.icon;
				gameObject3.transform.Find("LabelName").GetComponent<UILabel>().text = Localization.Get("e_skill_name_" + enemySkillBase.id);
				gameObject3.transform.Find("LabelInfo").GetComponent<UILabel>().text = Localization.Get("e_skill_desc_" + enemySkillBase.id);
				this.skillsElems.Add(gameObject3);
				gameObject3.SetActive(true);
			}
		}
		// Keeps the template itself hidden, so only the copies show in the grid.
		this.prefabSkillElem.SetActive(false);
		this.skillsGrid.Reposition();
		// The description block goes below the last skill row. The row's world position is turned
		// into scroll-view local space and lowered by half the row's height plus 10. For example,
		// a row 60 high puts it 40 below the row's center. With no skills it takes lineSkills'
		// local position.
		Vector3 localPosition = this.lineSkills.transform.localPosition;
		if(this.skillsElems.Count > 0)
		{
			this.skillsLabel.gameObject.SetActive(true);
			UIWidget component2 = this.skillsElems[this.skillsElems.Count - 1].GetComponent<UIWidget>();
			localPosition = this.scrollView.gameObject.transform.InverseTransformPoint(component2.cachedTransform.position);
			localPosition.y -= component2.height / 2 + 10;
		}
		else
		{
			this.skillsLabel.gameObject.SetActive(false);
		}
		this.descGo.transform.localPosition = localPosition;
		this.labelEnemyDescInfo.text = Localization.Get("enemy_desc_" + num);
		// PvP opponents have no description, so the label's parent block is hidden.
		if(enemy && enemy.IsPvP)
		{
			this.labelEnemyDescInfo.text = string.Empty;
			this.labelEnemyDescInfo.transform.parent.gameObject.SetActive(false);
		}
		// Moves the scroll view back to its start now that the content size has changed.
		this.scrollView.ResetPosition();
	}
	/// <summary>
	/// Hides the panel. In the Board scene it also releases the input block and unregisters the
	/// handler added by FillOpen.
	/// </summary>
	public void Close()
	{
		base.gameObject.SetActive(false);
		if(SceneManager.GetActiveScene().name.Equals("Board"))
		{
			MonoBehaviourSingleton<InputController>.Instance.SetBlockFullScreen(false);
			HardwareButtonService.RemoveListener(new Action(this.Close));
		}
	}
	private void Update()
	{
	}
	/// <summary>
	/// Open means the panel's own active flag is set, whatever its parents' state.
	/// </summary>
	public bool IsOpen()
	{
		return base.gameObject.activeSelf;
	}
}
