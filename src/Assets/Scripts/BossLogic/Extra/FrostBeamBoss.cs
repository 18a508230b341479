/*
 * Runs a boss skill over two activations: it pans the camera, charges, then fires twelve frost
 * rays from the sides of the boss, freezing cells and hurting the player. The first OnEnterLogic
 * queues camera targets, and OnUpdateLogic drains the queue one CustomMove at a time. It shows a
 * charge particle for over a second and ends with status left at 1. The second activation pans to
 * the boss, and that move's callback endCameraMove calls freez. OnUpdateLogic then waits half a
 * second, pans to the player and resets. OnEndTurn counts the turns PickChance requires before the
 * skill can fire again.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FrostBeamBoss : BossLogicBase 
{
	/// <summary>
	/// Damage passed to PlayerLogic.Hurt for each player cell a ray reaches; CopyStats copies it
	/// from a preset.
	/// </summary>
	public int DamageIce = 30;
	/// <summary>
	/// Number of cells each of the twelve rays walks, counting its first cell. With 6, a north ray
	/// starting at row Y-1 covers rows Y-1 down to Y-6.
	/// </summary>
	public int RayLength = 6;

    /// <summary>
    /// Skill phase, moved on by OnEnterLogic, OnUpdateLogic and endCameraMove: 0 first activation,
    /// 4 charge hold, 1 pan to the player and then the second activation, 2 half-second pause after
    /// freez, 3 final pan before the reset to 0.
    /// </summary>
    private int status = 0;
    /// <summary>
    /// Kept false during the first activation, so the status-1 pan that ends it does not fire the
    /// beams. It is set only by the second activation and cleared just before freez runs.
    /// </summary>
    private bool readyToFreez = false;
    /// <summary>
    /// Seconds accumulated in status 2; at 0.5 the pan back to the player is queued.
    /// </summary>
    private float timeCnt = 0;
    /// <summary>
    /// True while a CustomMove is running, and also during the charge hold. OnUpdateLogic starts no
    /// new move until endCameraMove clears it.
    /// </summary>
    private bool camMove = false;
    /// <summary>
    /// Seconds spent in status 4; once past 1 the deferred pan starts.
    /// </summary>
    private float timeStayCnt = 0;
    /// <summary>
    /// Last target taken from the queue; during status 4 it holds the player position used for the
    /// deferred pan.
    /// </summary>
    private Vector3 posStay;

    /// <summary>
    /// FIFO of camera targets, each keeping the camera's own z so the move stays in the camera
    /// plane; OnUpdateLogic always removes index 0.
    /// </summary>
    List<Vector3> camPositionList = new List<Vector3>();

    /// <summary>
    /// Counts OnEndTurn calls since the last full firing. It starts at 3 so the skill can be picked
    /// at once, and status 3 resets it to 0.
    /// </summary>
    private int tourCnt = 3;

    /// <summary>
    /// Charge particle, parented to the boss so it follows it; endCameraMove destroys it once the
    /// beams fire.
    /// </summary>
    private GameObject chargeObj;

    public override void Initialize ( EnemyBeh enemyBeh, BossBeh bossBeh ) {
		base.Initialize ( enemyBeh, bossBeh );
	}

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
        // preset must be a FrostBeamBoss. For any other type the as-cast gives null and the field
        // read throws.
        DamageIce = (preset as FrostBeamBoss).DamageIce;
        RayLength = (preset as FrostBeamBoss).RayLength;
    }

	public override void OnEnterLogic () 
	{
		// Player input stays off until OnUpdateLogic finishes the phase or OnExitLogic runs.
		MonoBehaviourSingleton<InputController>.Instance.enabled = false;
        bossBeh.curState = BossState.UsingSkill;
        // Targets left from an earlier run are dropped, so each activation starts with its own
        // queue.
        camPositionList.Clear();
        // First activation queues the boss and then the player. OnUpdateLogic does not pan
        // straight to the player; it turns that last target into the charge hold.
        if (status == 0) 
        {
            forcePick = true;
            readyToFreez = false;
            camPositionList.Add(new Vector3(enemyBeh.transform.position.x, enemyBeh.transform.position.y, Camera.main.transform.position.z));
            camPositionList.Add(new Vector3(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.x, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.y, Camera.main.transform.position.z));
        }
        else if (status == 1) 
        {
            // Second activation queues only the boss position, and arming readyToFreez makes the
            // end of that pan fire freez.
            readyToFreez = true;
            forcePick = false;
            camPositionList.Add(new Vector3(enemyBeh.transform.position.x, enemyBeh.transform.position.y, Camera.main.transform.position.z));
        }

        MonoBehaviourSingleton<SndManager>.Instance.PlayBossSkill3();
    }

    /// <summary>
    /// Callback for CenterCamera.CustomMove. It lets OnUpdateLogic start the next move. On the
    /// armed status-1 pan it also fires the beams, removes the charge particle and starts the
    /// status-2 timer.
    /// </summary>
    private void endCameraMove()
    {
        camMove = false;
        if (status == 1 && readyToFreez)
        {
            readyToFreez = false;
            freez();
            GameObject.Destroy(chargeObj);
            status = 2;
            timeCnt = 0;
        }
    }	

    /// <summary>
    /// Per-frame driver. It advances the status-2 timer, then either starts the next queued camera
    /// move or, with the queue empty, finishes status 1 or 3. While a move or hold is running it
    /// only advances the status-4 hold.
    /// </summary>
    public override void OnUpdateLogic()
    {
        if (status == 2)
        {
            timeCnt += Time.deltaTime;
            // After 0.5 s this queues the pan to the player. The queue check below starts it in
            // the same frame, because camMove is already false.
            if (timeCnt >= 0.5f)
            {
                camPositionList.Add(new Vector3(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.x, MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform.position.y, Camera.main.transform.position.z));
                status = 3;
            }
        }

        if (!camMove)
        {
            if (camPositionList.Count > 0)
            {
                camMove = true;
                Vector3 cpos = camPositionList[0];
                posStay = cpos;
                camPositionList.RemoveAt(0);
                // Taking the last first-activation target (the player) skips CustomMove, so
                // camMove stays true. Status 4 starts the charge hold, and the branch below pans
                // to posStay afterwards.
                if (status == 0 && camPositionList.Count == 0)
                {
                    status = 4;
                    timeStayCnt = 0;
                    chargeObj = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Charge, enemyBeh.transform.position);
                    chargeObj.transform.parent = enemyBeh.transform;
                }
                else 
                    MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(cpos, 1f, endCameraMove);
            }
            else if (status == 1)
            {
                // The queue is empty in status 1 only after the first activation's pan to the
                // player, because the armed pan moves on to status 2. The skill ends with status
                // still 1.
                bossBeh.curState = BossState.UsingSkillDone;
                MonoBehaviourSingleton<InputController>.Instance.enabled = true;
            }
            else if (status == 3)
            {
                // Full reset after the final pan: status returns to 0 for the next first
                // activation, and tourCnt to 0, so PickChance waits for three more OnEndTurn
                // calls.
                status = 0;
                tourCnt = 0;
                timeCnt = 0;
                readyToFreez = false;
                bossBeh.curState = BossState.UsingSkillDone;
                MonoBehaviourSingleton<InputController>.Instance.enabled = true;
            }
        }
        else if (status == 4)
        {
            timeStayCnt += Time.deltaTime;
            // The hold lasts until the total exceeds 1 s. The pan to posStay reuses endCameraMove,
            // which only clears camMove here because readyToFreez is false.
            if (timeStayCnt > 1f)
            {
                status = 1;
                MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(posStay, 1f, endCameraMove);
            }
        }
    }

    /// <summary>
    /// Fires twelve rays, three per side. Each starts one cell outside columns X..X+2 and rows
    /// Y..Y+2 of the boss cell, so together they frame a three-cell block anchored there. A laser
    /// and blast particle pair appears only for rays that hit at least one cell.
    /// </summary>
    void freez() 
    {
        int enemyX = enemyBeh.cell.X;
        int enemyY = enemyBeh.cell.Y;

        // North rays start at row Y-1 and walk toward smaller Y, south rays at Y+3 toward larger
        // Y, west rays at X-1 toward smaller X, east rays at X+3 toward larger X.
        int nl = freezLine("N",enemyX,enemyY-1);
        int nrl = freezLine("N",enemyX+1,enemyY-1);
        int nrrl = freezLine("N",enemyX+2,enemyY-1);
        int sl = freezLine("S",enemyX,enemyY+3);
        int srl = freezLine("S",enemyX+1,enemyY+3);
        int srrl = freezLine("S",enemyX+2,enemyY+3);
        int wl = freezLine("W",enemyX-1,enemyY);
        int wdl = freezLine("W",enemyX-1,enemyY+1);
        int wrl = freezLine("W",enemyX-1,enemyY+2);
        int el = freezLine("E",enemyX+3,enemyY);
        int euul = freezLine("E",enemyX+3,enemyY+1);
        int eul = freezLine("E",enemyX+3,enemyY+2);
        // Each effect sits half a cell from the ray's first cell toward the boss, with laser and
        // blast rotated per side. A ray whose first cell is missing or a hole returns 0 and gets
        // no effect.
        if (el > 0) 
        {
            // East effects shift by -x and west by +x; south shift by +y and north by -y. All use
            // half of WIDTH_CELL as the step.
            Vector3 v = gameLogic.getCell(enemyX+3,enemyY).transform.position - new Vector3(Declarations.WIDTH_CELL*.5f,0,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, 90);
            blast.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        if (euul > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX+3,enemyY+1).transform.position - new Vector3(Declarations.WIDTH_CELL*.5f,0,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, 90);
            blast.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        if (eul > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX+3,enemyY+2).transform.position - new Vector3(Declarations.WIDTH_CELL*.5f,0,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, 90);
            blast.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        if (wl > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX-1,enemyY).transform.position + new Vector3(Declarations.WIDTH_CELL*.5f,0,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, -90);
            blast.transform.localEulerAngles = new Vector3(0, 0, 180);
        }
        if (wdl > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX-1,enemyY+1).transform.position + new Vector3(Declarations.WIDTH_CELL*.5f,0,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, -90);
            blast.transform.localEulerAngles = new Vector3(0, 0, 180);
        }
        if (wrl > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX-1,enemyY+2).transform.position + new Vector3(Declarations.WIDTH_CELL*.5f,0,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, -90);
            blast.transform.localEulerAngles = new Vector3(0, 0, 180);
        }
        if (sl > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX,enemyY+3).transform.position + new Vector3(0,Declarations.WIDTH_CELL*.5f,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, 0);
            blast.transform.localEulerAngles = new Vector3(0, 0, -90);
        }
        if (srl > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX+1,enemyY+3).transform.position + new Vector3(0,Declarations.WIDTH_CELL*.5f,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, 0);
            blast.transform.localEulerAngles = new Vector3(0, 0, -90);
        }
        if (srrl > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX+2,enemyY+3).transform.position + new Vector3(0,Declarations.WIDTH_CELL*.5f,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, 0);
            blast.transform.localEulerAngles = new Vector3(0, 0, -90);
        }
        if (nl > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX,enemyY-1).transform.position - new Vector3(0,Declarations.WIDTH_CELL*.5f,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, 180);
            blast.transform.localEulerAngles = new Vector3(0, 0, 90);
        }
        if (nrl > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX+1,enemyY-1).transform.position - new Vector3(0,Declarations.WIDTH_CELL*.5f,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, 180);
            blast.transform.localEulerAngles = new Vector3(0, 0, 90);
        }
        if (nrrl > 0) 
        {
            Vector3 v = gameLogic.getCell(enemyX+2,enemyY-1).transform.position - new Vector3(0,Declarations.WIDTH_CELL*.5f,0);
            GameObject laser = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser, v, 1f);
            GameObject blast = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Ice_Laser_Blast, v, 1f);
            laser.transform.localEulerAngles = new Vector3(0, 0, 180);
            blast.transform.localEulerAngles = new Vector3(0, 0, 90);
        }
        
	}

    /// <summary>
    /// Walks RayLength cells from (X, Y) in dir and returns how many freezCell reported as hit.
    /// Only the first cell is tested for null or hole. Later holes or missing cells just count
    /// nothing, and the walk continues past them. Example: six cells with two freezable, one player
    /// and three holes return 3. An unknown dir returns 0.
    /// </summary>
    int freezLine(string dir, int X, int Y) 
    {
        int returnValue = 0;
        
        Cell cell = gameLogic.getCell(X, Y);

        // A blocked first cell skips the whole ray, even if cells beyond it could freeze.
        if (cell == null || cell.Type == Cell.TYPE.T_HOLE)
        {
            return 0;
        }


        if (dir == "N") 
        {
            
            
            int tmpX = X;
            int tmpY = Y;

            for (int i = 0; i < RayLength; i++) 
            {
                if (freezCell(tmpX, tmpY)) 
                    returnValue += 1;
				
				tmpY-=1;
            }
        }
        else if (dir == "S") 
        {
            
            

            int tmpX = X;
            int tmpY = Y;

            for (int i = 0; i < RayLength; i++) 
            {
                if (freezCell(tmpX, tmpY)) 
                    returnValue += 1;

				tmpY+=1;
            }
        }
        else if (dir == "W") 
        {
           

            int tmpX = X;
            int tmpY = Y;

            for (int i = 0; i < RayLength; i++) 
            {
                if (freezCell(tmpX, tmpY)) 
                    returnValue += 1;

				tmpX-=1;
            }
        }
        else if (dir == "E") 
        {
            

            int tmpX = X;
            int tmpY = Y;

            for (int i = 0; i < RayLength; i++) 
            {
                if (freezCell(tmpX, tmpY)) 
                    returnValue += 1;
				tmpX+=1;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Applies the ray to one cell and reports whether it counts as hit. A regular unfrozen cell
    /// loses its special force and freezes unless a torch stands on it. The player cell takes
    /// DamageIce and sets the flag on gameLogic. An already frozen cell counts without change. A
    /// regular cell under a torch still loses its special force but returns false.
    /// </summary>
    bool freezCell(int x , int y) {

        Cell cell = gameLogic.getCell(x,y);
        if (cell != null && cell.IsRegularType() && cell.freezeEffect == null)
        {
            cell.RemoveSpecialForce();

            TorchObject t = gameLogic.torchManager.FindTorchInPosition(cell.X, cell.Y);
            if (t == null)
            {
                MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.Freeze, cell);
                return true;
            }
        }
        else if (cell != null && cell.Type == Cell.TYPE.T_PLAYER)
        {
            MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, 0, 0, DamageIce, 0);
            gameLogic.wasHitByFrostBeamBoss = true;
            return true;
        }
        else if (cell != null && cell.freezeEffect != null)
            return true;

        return false;
    }

	/// <summary>
	/// Turns input back on if the skill is left mid-phase. Status and flags stay as they are; the
	/// next OnEnterLogic only clears the queue.
	/// </summary>
	public override void OnExitLogic () 
	{
		MonoBehaviourSingleton<InputController>.Instance.enabled = true;
	}

	/// <summary>
	/// Returns zero until three OnEndTurn calls have passed since the last firing. Otherwise it
	/// uses the integer parts of the distance. Both axes over 4 gives 0. An axis at 0 or less with
	/// both under 8 gives 0.5–1. Both axes positive gives 0. Only an axis at 0 or less with the
	/// other at 8 or more reaches the history-based ranges. E.g. (0,3) gives 0.5–1, (2,3) gives 0,
	/// and (0,9) gives 0–0.1 if this skill was last used.
	/// </summary>
	public override float PickChance () 
	{
        if (tourCnt < 3) return 0;

        Vector2 d = enemyBeh.GetDistanceToPlayer();
        Helpers.Log(d, Color.red);
        if ((int)d.x > 4 && (int)d.y > 4) return 0;
        if ((int)d.x <= 0 || (int)d.y <= 0)
        {
            if ((int)d.x < 8 && (int)d.y < 8)
            {
                return Random.Range(0.5f, 1f);
            }
        }
        else
            return 0;
        

        

        if (bossBeh.previousSkillLogic == this)
        {
            return Random.Range(0.0f, .1f);
        }
        else if (bossBeh.previousSkillLogic != null)
        {
            return Random.Range(0.1f, .25f);
        }
        else
        {
            return Random.Range(0.25f, 1f);
        }
	}

	/// <summary>
	/// Returns 0; this skill deals its damage through freezCell via PlayerLogic.Hurt.
	/// </summary>
	public override int GetDamage () 
	{
		return 0;
	}

    /// <summary>
    /// Counts toward the three that PickChance requires; it keeps growing past 3 until status 3
    /// resets it.
    /// </summary>
    public override void OnEndTurn()
    {
        tourCnt += 1;
    }
}
