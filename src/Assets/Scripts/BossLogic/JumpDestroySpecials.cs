/*
 * Boss jump that, on landing, sends a ripple of cell hops around the boss, strips cell specials
 * and hurts the player if caught. PickChance scores how many nearby cells carry specials or hold
 * the player. OnEnterLogic collects the target cells, raises sorting orders and pans the camera.
 * OnUpdateLogic then steps through states 1 (airborne), 2 (waiting for every cell's hop callback)
 * and 3 (camera back, skill done). OnExitLogic restores the saved sorting orders and resets the
 * state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class JumpDestroySpecials : BossLogicBase
{
    public float dmgScale = 0.5f;
    public float jumpForceBase = 25f;
    public float gravity = 40f;
    public int range = 4;
    List<Cell> cellsInRange = new List<Cell>();
    /// <summary>
    /// Current vertical speed, reset from jumpForceBase on each jump and reduced by gravity every
    /// frame.
    /// </summary>
    float jumpForce = 25f;
    /// <summary>
    /// 0 idle, 1 airborne, 2 waiting for cell hops to finish, 3 finishing.
    /// </summary>
    int result = 0;
    Vector3 startPos;
    /// <summary>
    /// Sorting orders saved before the +100 raise, so OnExitLogic can put them back.
    /// </summary>
    int layerOrder = -1;
    int layerOrder2 = -1;
  

    public override void Initialize(EnemyBeh enemyBeh, BossBeh bossBeh)
    { 
        base.Initialize(enemyBeh, bossBeh);
    }

    public override void CopyStats(BossLogicBase preset)
    {
        base.CopyStats(preset);
        this.jumpForceBase = (preset as JumpDestroySpecials).jumpForceBase;
        this.gravity = (preset as JumpDestroySpecials).gravity;
        this.range = (preset as JumpDestroySpecials).range;
        dmgScale = (preset as JumpDestroySpecials).dmgScale;
    }

    public override void OnEnterLogic()
    { 
        bossBeh.curState = BossState.UsingSkill;
        cellsInRange.Clear();
        int x = (int)enemyBeh.GetPos().x;
        int y = (int)enemyBeh.GetPos().y;
        // Targets any regular cell or the player here, not only cells with specials as in
        // PickChance.
        cellsInRange = gameLogic.GetCellsAroundEnemy(x, y, range, (int)enemyBeh.size.x, (c) => {
            if (c != null && (Cell.IsRegularType(c.Type) || c.Type == Cell.TYPE.T_PLAYER))
                return true;
            return false;
        });
        
        result = 1;
        startPos = enemyBeh.transform.position;
        layerOrder = enemyBeh.cell.SpriteRen.sortingOrder;
        // Raises the boss and its level sprite by 100 so they draw above nearby cells while in the
        // air.
        enemyBeh.cell.SpriteRen.sortingOrder = layerOrder +100;
        layerOrder2 = enemyBeh.cell.Level.GetComponent<SpriteRenderer>().sortingOrder;
        SpriteRenderer lvl =  enemyBeh.cell.Level.GetComponent<SpriteRenderer>();
        lvl.sortingOrder = lvl.sortingOrder + 100;

        jumpForce = jumpForceBase; 
        MonoBehaviourSingleton<InputController>.Instance.enabled = false;
        // Input stays off until the 2s camera move to the boss finishes.
        MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(enemyBeh.transform.position, 2f, () => { MonoBehaviourSingleton<InputController>.Instance.enabled = true; }); 
        MonoBehaviourSingleton<SndManager>.Instance.PlayBossJump();
    }

    public override void OnUpdateLogic()
    {
        if (result == 1)
        {
            // Ballistic arc: with defaults 25 and 40, speed reaches 0 after 0.625s and the boss is
            // back at its start height after about 1.25s. Scale grows while rising and shrinks
            // once jumpForce is negative.
            jumpForce -= gravity * Time.deltaTime;
            transf.position += Vector3.up * jumpForce * Time.deltaTime;
            if (jumpForce > 0)
            { 
                transf.localScale += Vector3.one * jumpForce * 0.1f * Time.deltaTime;
            }
            else
            { 
                transf.localScale += Vector3.one * jumpForce * 0.1f * Time.deltaTime;
            }

            // Landing is detected as falling to or below the start height; position and scale are
            // snapped back.
            if (transf.position.y <= startPos.y)
            {
                gameLogic.camShake.StartShake(4);
                transf.localScale = Vector3.one;
                transf.position = startPos;
                for (int i = cellsInRange.Count - 1; i >= 0; i--)
                {
                    Cell cell = cellsInRange[i];
                    // Distance from the boss minus its width in cells; timer = dist/5 makes
                    // farther cells hop later.
                    float dist = (transf.position - cell.transform.position).magnitude - enemyBeh.size.x * Declarations.WIDTH_CELL;
                    float timer = dist / 5.0f;
                    float rDist = Declarations.WIDTH_CELL * range - Declarations.WIDTH_CELL;
                    // Height goes from 20 near the boss to 0.5 at the edge; rDist is range-1 cell
                    // widths, and Mathf.Lerp clamps t, so a cell half a width away gets 20.
                    float height = Mathf.Lerp(20.0f, 0.5f, (dist-Declarations.WIDTH_CELL*0.5f) / rDist);
                    // Each callback removes its cell, and state 2 waits until the list is empty,
                    // so the skill ends only after every hop has finished.
                    cell.Jump(timer, height, 60.0f, () => {
                        cellsInRange.Remove(cell);
                        if (cell.powerEffect != null)
                        {
                            MonoBehaviourSingleton<ParticleManager>.Instance.PlayMineBlow(cell.powerEffect.damageType, cell.transform.position);
                        }
                        cell.RemoveSpecial();
                        // The player is hurt only while still alive.
                        if (cell.Type == Cell.TYPE.T_PLAYER && playerLogic.PlayerStats.StatsHealth > 0f)
                            playerLogic.Hurt(GetDamage(), 0, 0);
                    });
                }

                result = 2;
            }
        }
        else if (result == 2)
        {
            // If nothing was in range at landing, the list is already empty and this moves
            // straight to state 3.
            if (cellsInRange.Count <= 0)
            {
                result = 3;
            }
        }
        else if (result == 3)
        {
            // Pans back to the player over 1s with input off, then hands control back.
            MonoBehaviourSingleton<InputController>.Instance.enabled = false;
            MonoBehaviourSingleton<CenterCamera>.Instance.CustomMove(playerLogic.playerCell.transform.position, 1f, () => { MonoBehaviourSingleton<InputController>.Instance.enabled = true; });
            bossBeh.curState = BossState.UsingSkillDone;
        }
    }

    public override void OnExitLogic()
    {
        enemyBeh.cell.SpriteRen.sortingOrder = layerOrder;
        enemyBeh.cell.Level.GetComponent<SpriteRenderer>().sortingOrder = layerOrder2;
        result = 0;

       
    }

    public override float PickChance()
    {
        int x = (int)enemyBeh.GetPos().x;
        int y = (int)enemyBeh.GetPos().y;
        var cellsLocal = gameLogic.GetCellsAroundEnemy(x, y, range, (int)enemyBeh.size.x, (c) => {
            if (c != null && ((Cell.IsRegularType(c.Type) && c.specialType != Cell.SPECIALTYPE.NONE) || c.Type == Cell.TYPE.T_PLAYER))
                return true;
            return false;
        });
        if (cellsLocal.Count > 0)
        {
            float resultChance = 0;
            for (int i = 0; i < cellsLocal.Count; i++)
            {
                Cell cell = cellsLocal[i];
                if (cell.specialType == Cell.SPECIALTYPE.LINE_CROSS)
                    resultChance += 0.1f;
                else if (cell.specialType == Cell.SPECIALTYPE.LINE_BLOW_1)
                    resultChance += 0.2f;
                else if (cell.specialType == Cell.SPECIALTYPE.SPECIAL_SKILL_1)
                    resultChance += 0.4f;
            }
            // Only the count of matching cells matters: 1 cell gives about 0.47 and 3 or more give
            // 1, each shifted by ±0.2, then clamped to 0..1. The player's cell counts too.
            float resultChanceFn = Mathf.Lerp(0.2f, 1f, cellsLocal.Count / 3f) + UnityEngine.Random.Range(-0.2f,0.2f);
            return Mathf.Clamp01(resultChanceFn);
        }
        return 0;
    }

    public override int GetDamage()
    { 
        // Example: Damage 7 with scale 0.5 gives 3.5, truncated to 3; the result never drops below
        // 1.
        return (int)Mathf.Max(1, enemyBeh.enemyData.Info.Damage * dmgScale);
    }
}
