/*
 * Runs the pylon boss fight by pairing queued cells into pylons and checking every pylon against
 * the cells around the boss. An active pylon next to the boss hurts it and turns to charging. The
 * boss carries a charge particle while any pylon is next to it. Removing a special near a pylon
 * activates it. Hurting the boss arms its telekinesis skill, which chains spike attacks on the
 * player until its Times count runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class PylonManager : MonoBehaviour 
{
	public GameLogic gameLogic;

	public GameObject PylonPrefab;

    [HideInInspector]
	public EnemyBeh boss;

    public SpikeBeh Spike1;
    public SpikeBeh Spike2;
    public SpikeBeh Spike3;

    private GameObject bossPylonCharging;

    void Start()
    {
        Spike1.gameObject.SetActive(false);
        Spike2.gameObject.SetActive(false);
        Spike3.gameObject.SetActive(false);
    }

    private List<PylonBeh> pylonArry = new List<PylonBeh>();
	List<Cell> pylonTmp = new List<Cell>();
	/// <summary>
	/// Each pass takes the first queued cell and pairs it with the first later one at most one row
	/// away. Pairing expects every cell to find a partner, since PylonBeh.Init uses both cells.
	/// AddPylonTmp must fill the queue before this runs.
	/// </summary>
	public void Init()
	{
        while (pylonTmp.Count > 0) 
		{
			var cA = pylonTmp[0];
			pylonTmp.RemoveAt(0);
			Cell cB = null;
			for(int k = 0; k  < pylonTmp.Count; k++)
			{
				var cTmp = pylonTmp[k];
				if(Mathf.Abs(cA.Y - cTmp.Y) <=1 )
				{
					cB = cTmp;
					break;
				}
			}
			pylonTmp.Remove(cB);
			GameObject go = Instantiate(PylonPrefab) as GameObject;
			go.transform.parent = this.transform;
			go.transform.localPosition = Vector3.zero;
            var pylon = go.GetComponent<PylonBeh>();
            pylon.Init(cA, cB);
            pylon.name = "Pylon";
			pylonArry.Add(pylon);
        }
		
		boss = gameLogic.EnemyMan.GetBoss(64);
		if (boss != null) {
			boss.OnDoHurt += doHurtBoss;
		}
	}

	public void AddPylonTmp(Cell cell)
	{
		pylonTmp.Add (cell);
	}

	public void EndRound()
	{
		if (boss == null) {
			checkPylons();
			return;
		}

        checkPylons();

        // Ready spikes attack and put the board into ST_LAND_BREAK. Every spike then gets EndRound
        // whether or not it attacked.
        if (Spike1.ReadyToUse() || Spike2.ReadyToUse() || Spike3.ReadyToUse())
        {
            gameLogic.State = GameLogic.STATE.ST_LAND_BREAK;
            if (Spike1.ReadyToUse())
            {
                Spike1.Attack();
            }
            if (Spike2.ReadyToUse())
            {
                Spike2.Attack();
            }
            if (Spike3.ReadyToUse())
            {
                Spike3.Attack();
            }
        }

        Spike1.EndRound();
        Spike2.EndRound();
        Spike3.EndRound();
    }

    private bool isCloseToPylon(PylonBeh pylon)
    {
        if (boss == null)
        {
            return false;
        }
        if(boss.Sleeping)
        {
            return false;
        }
		// These are the eight border cells of the 3x3 block whose corner is the boss cell, leaving
		// out the centre (X+1, Y+1). Cells off the board fail IsClose.
		Cell c1 = gameLogic.getCell(boss.cell.X, boss.cell.Y);
		Cell c2 = gameLogic.getCell(boss.cell.X, boss.cell.Y + 1);
		Cell c3 = gameLogic.getCell(boss.cell.X, boss.cell.Y + 2);
		Cell c4 = gameLogic.getCell(boss.cell.X + 1, boss.cell.Y + 2);
		Cell c5 = gameLogic.getCell(boss.cell.X + 2, boss.cell.Y + 2);
		Cell c6 = gameLogic.getCell(boss.cell.X + 2, boss.cell.Y );
		Cell c7 = gameLogic.getCell(boss.cell.X + 2, boss.cell.Y + 1);
		Cell c8 = gameLogic.getCell(boss.cell.X + 1, boss.cell.Y );
        List<Cell> ls = new List<Cell>();
        ls.Add(c1);
        ls.Add(c2);
        ls.Add(c3);
        ls.Add(c4);
        ls.Add(c5);
        ls.Add(c6);
        ls.Add(c7);
        ls.Add(c8);    
        for(int k = 0; k < ls.Count; k++)
        {
            if (pylon.IsClose(ls[k]))
            {
                return true;
            }
        }
        return false;
    }

    public void doHurtBoss()
    {
        if (boss == null)
        {
            return;
        }
        var telekinesisLogic = boss.bossBeh.skillsLogics[0];
        telekinesisLogic.forcePick = true;
        // After half a second, if the boss is gone or dead, every pylon is reset to normal.
        Invoke("checkAlive", 0.5f);
    }

    void checkAlive()
    {
		if (boss == null || boss.live <= 0) {
            
            for (int k = 0; k < pylonArry.Count; k++)
            {
                var pylon = pylonArry[k];
                pylon.ChangeState(PylonBeh.P_STATE.P_NORMAL);
            }
        }
    }

	public void DoTelekinesis(int round)
	{
        PlayerLogic player = MonoBehaviourSingleton<PlayerLogic>.Instance;
        // Random.value lies in [0,1]: up to 0.33 picks Spike1, from 0.66 picks Spike2, and values
        // between them pick Spike3, roughly a third each.
        float r = Random.value;
		if(r <= 0.33f) {
            Spike1.Init (this, player.playerCell, round);
		}
		else if(r >= 0.66f) {
            Spike2.Init(this, player.playerCell, round);
        }
		else {
            Spike3.Init (this, player.playerCell, round);
		}
		
		Telekinesis telekinesis = (Telekinesis)boss.bossBeh.skillsLogics[0];
		telekinesis.Times--;
        checkPylons();
	}

    /// <summary>
    /// Restores the idle state and either returns the telekinesis skill to the board or starts
    /// another spike. DoTelekinesis and this method alternate until Times reaches zero.
    /// </summary>
    public void SpikeAnimEnd()
    {
        gameLogic.State = GameLogic.STATE.ST_DONOTHING;
        var telekinesisLogic = (Telekinesis)boss.bossBeh.skillsLogics[0];
        if(telekinesisLogic.Times <=0)
        {
            telekinesisLogic.BackToBoard();
        }
        else
        {
            DoTelekinesis(0);
        }
        checkPylons();
    }

	private void checkPylons()
	{
        bool hasBossUnderProtection = false;
        for (int k = 0; k < pylonArry.Count; k++)
		{
			var pylon = pylonArry[k];
			if(isCloseToPylon (pylon))
			{
                hasBossUnderProtection = true;
                if (pylon.IsActive())
                {
					HitInfo info = new HitInfo();
                    // An active pylon hits for a fifth of the boss's max life, e.g. 100 of 500. It
                    // then becomes charging, so it cannot hit again until OnRemoveSpecial
                    // activates it.
                    info.Damage = (int)(boss.liveMax * 0.2f);
                    info.itemId = 90002;
					boss.DoHurt(info, true);

					MonoBehaviourSingleton<SndManager>.Instance.PlayBossGenerator();
                    MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle (ParticleManager.TYPE.Boss_Rock_Pylon_HitOnBoss, boss.transform.position);
                    MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Rock_Pylon_HitOnPylon, pylon.transform.position);
                    
                    if (boss.IsDeath())
                    {
                        gameLogic.CheckKillEnemyQuests();
                    }
				}
                pylon.ChangeState(PylonBeh.P_STATE.P_CHARGING);
            }
            else
			{
                // Away from the boss, active pylons keep their charge, while normal and charging
                // ones return to normal.
                if (pylon.IsActive())
                {
                    continue;
                }
                else
                {
                    pylon.ChangeState(PylonBeh.P_STATE.P_NORMAL);
                }
            }
         }

        // With no boss, no pylon is close, so this branch only removes a leftover particle.
        if(hasBossUnderProtection)
        {
            if (bossPylonCharging == null)
            {
                bossPylonCharging = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Rock_Pylon_Charge, boss.transform.position);
                bossPylonCharging.transform.parent = boss.transform;
            }
        }
        else
        {
            if (bossPylonCharging != null)
            {
                Destroy(bossPylonCharging);
                bossPylonCharging = null;
            }
        }
	}

	public Cell GetBossBack()
	{
		PlayerLogic player = MonoBehaviourSingleton<PlayerLogic>.Instance;
		int closeIdx = 0;
		float closeDis = System.Single.MaxValue;
        // Picks the pylon nearest the player by squared distance. It needs at least one pylon,
        // because index 0 is read regardless.
        for (int k = 0; k < pylonArry.Count; k++)
		{
			var pylon = pylonArry[k];
			float dis = (pylon.transform.position - player.playerCell.transform.position).sqrMagnitude;
			if(dis < closeDis)
			{
				closeDis = dis;
				closeIdx = k;
			}
		}
		PylonBeh pylonClose = pylonArry[closeIdx];
		// Returns the cell one column right of CellA when the player is not to its right,
		// otherwise the cell three columns left of CellA.
		if(pylonClose.CellA.X >= player.playerCell.X) {
			Cell c1 = gameLogic.getCell(pylonClose.CellA.X + 1, pylonClose.CellA.Y);
			return c1;
		}
		else {
			Cell c1 = gameLogic.getCell(pylonClose.CellA.X - 3, pylonClose.CellA.Y);
			return c1;
		}
	}

	public void OnRemoveSpecial(Cell cell)
	{
		if (boss == null) {
			return;
		}
        for (int k = 0; k < pylonArry.Count; k++)
        {
            var pylon = pylonArry[k];
			// A removed cell within one step of either pylon cell activates that pylon.
			// checkPylons then fires it at once if the boss is beside it.
			if(pylon.IsClose (cell))
			{
				pylon.ChangeState(PylonBeh.P_STATE.P_ACTIVE);
			}
		}
        checkPylons();
    }

    public void OnMapPreview(bool show)
    {
        if (boss == null)
        {
            return;
        }
        for (int k = 0; k < pylonArry.Count; k++)
        {
            var pylon = pylonArry[k];
            pylon.OnMapPreview(show);
        }
    }
}
