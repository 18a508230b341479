/*
 * Doom effect. Each Use spends one turn and, if an enemy was on the cell at Init, deals dmgFactor
 * of that enemy's current life as a magic hit credited to the player's cell. The effect removes
 * itself when the turns reach zero. Setup overrides the turn count and the factor after Init.
 */
using UnityEngine;

public class CellEffectDoom : CellEffect {
	
	private EnemyBeh enemy = null;
	private int turns = 0;
	public int MAX_TURNS = 3;
	public float dmgFactor = 0.3f;
	
	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		addOn.doomEffect = this;
		effectType = CellEffectType.Doom;
		gameObject.SetActive(true);
		
		if (addOn.enemyBeh != null)
		{
			enemy = addOn.enemyBeh;
		}
		
		turns = MAX_TURNS;
	}
	
	public void Setup(int maxTurns, float dmgFactor)
	{
		MAX_TURNS = maxTurns;
		this.dmgFactor = dmgFactor;
		turns = MAX_TURNS;
	}
	
	public override void Use()
	{
		if (turns > 0)
		{
			turns--;
			
			if (enemy)
			{
				int currentHp = enemy.live;
				
				// Damage shrinks as life drops: 100 life at 0.3 deals 30, then 70 life deals 21.
				int dmg = Mathf.RoundToInt(currentHp*dmgFactor);
				HitInfo hit = new HitInfo(dmg, 0, 0, 0, 0, PlayerLogic.Instance.playerCell, Item.TYPE.MAGIC, 30030, Cell.SPECIALTYPE.NONE, CellEffectType.None, -1);
				// The five armor values are saved and zeroed so the hit meets no resistance, then
				// restored after it lands.
				int[] armors = new int[5];
				
				armors[0] = enemy.enemyData.Info.Armor;
				armors[1] = enemy.enemyData.Info.DefFire;
				armors[2] = enemy.enemyData.Info.DefIce;
				armors[3] = enemy.enemyData.Info.DefLighting;
				armors[4] = enemy.enemyData.Info.DefPoison;
				enemy.SetArmor(0, 0, 0, 0, 0);
				enemy.DoHurt(hit, false);
				GameObject particleGo = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Doom_Damage, enemy.transform.position, -1);
				particleGo.transform.parent = enemy.transform;
				enemy.SpotPlayerAction(true);
				// The saved order is armor, fire, ice, lightning, poison; here it is passed as
				// armor, fire, poison, ice, lightning.
				enemy.SetArmor(armors[0], armors[1], armors[4], armors[2], armors[3]);
			}
			
			if (turns == 0)
				RemoveEffect();
		}
	}

	public void RemoveEffect()
	{
		if (addedOnCell)
			addedOnCell.RemoveEffect(this);
		else
			Remove();
	}
	
	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
			addedOnCell.doomEffect = null;
		PlayRemoveEffect();
	}
	
	public override void PlaAddEffect()
	{
	}
	
	public override void PlayRemoveEffect()
	{
	}
}
