/*
 * Runs one stone bomb on the board. It counts down turns on a text label and then explodes, or it
 * flies to a board position and explodes when it arrives. The explosion hurts the player or the
 * enemies in the cells GetCellsAround returns at radius 1. It also hits the cell under the bomb
 * when the bomb has moved off its own cell. It then replaces the bomb cell with an invalid cell.
 * Init must run first, because it supplies the board logic and the bomb's cell.
 */
using UnityEngine;
using System.Collections;

public class StoneBombBeh : MonoBehaviour
{
    public TextMesh textMesh;

    public int blowRange = 1;
    int turnsLeft;

    public Cell bombCell;
    GameLogic gameLogic;
    int damage;

    /// <summary>
    /// Makes the first OnEndTurn after Init do nothing, so the countdown starts on the following
    /// turn.
    /// </summary>
    bool addTurnPassed;

    public void Init(GameLogic gameLogic, Cell bombCell, int blowRange, int turnsLeft, int dmg)
    {
        this.gameLogic = gameLogic;
        this.bombCell = bombCell;
        this.blowRange = blowRange;
        this.turnsLeft = turnsLeft;
        damage = dmg;
        this.addTurnPassed = false;
        gameObject.SetActive(true);
        textMesh.text = turnsLeft.ToString();
    }

    public void OnEndTurn()
    {
        // A bomb set up with turnsLeft 3 explodes on the fourth call: skip, 3 to 2, 2 to 1, 1 to
        // 0. A bomb set up with zero turns never explodes from here.
        if (!addTurnPassed)
        {
            addTurnPassed = true;
            return;
        }
        if (turnsLeft > 0)
        {
            turnsLeft--;
            if (turnsLeft <= 0)
            {
                textMesh.text = string.Empty;
                OnDestroyBomb();
            }
            else
            {
                textMesh.text = turnsLeft.ToString();
            }
        }
    }



    public void OnDestroyBomb()
    {
        MonoBehaviourSingleton<ParticleManager>.Instance.PlayMineBlow(DamageType.Fire, bombCell.transform.position);
        System.Collections.Generic.List<EnemyBeh> stonedEnemies = new System.Collections.Generic.List<EnemyBeh>();
      
        // Taken from the bomb's current world position, which differs from its own cell after a
        // throw.
        Vector2 bombPos = Helpers.WorldToBoardPos(bombCell.transform.position);
       
        var cells = gameLogic.GetCellsAround((int)bombPos.x, (int)bombPos.y, 1);
        Vector2 bombCellPos = bombCell.GetPos();
        for (int k = 0; k < cells.Count; k++)
        {
            Cell cell = cells[k];
            if (!cell)
                continue;
            if (cell.stoneEffect)
            {
                cell.stoneEffect.RemoveEffect();
            }
            if (cell.Type == Cell.TYPE.T_PLAYER)
            {
                MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0, damage, 0, 0, 0);
            }
            else if (cell.Type == Cell.TYPE.T_ENEMY)
            {
                // The list keeps an enemy reached from more than one cell from being hurt twice.
                // Enemies take fire damage and ghosts take plain damage.
                if (cell.enemyBeh && !stonedEnemies.Contains(cell.enemyBeh))
                {
					HitInfo info = new HitInfo();
					info.DmgFire = damage;
                    info.hitBy = bombCell;
                    info.itemId = 90001;
					cell.enemyBeh.DoHurt(info, true);
					stonedEnemies.Add(cell.enemyBeh);
                }                
                else if (cell.ghost && !stonedEnemies.Contains(cell.ghost))
                {
					HitInfo info = new HitInfo();
					info.Damage = damage;
                    info.hitBy = bombCell;
                    info.itemId = 90001;
					cell.ghost.DoHurt(info, true);
					stonedEnemies.Add(cell.ghost);
				}
            }
        }
        Cell bigCenterCell = gameLogic.getCell((int)bombPos.x, (int)bombPos.y);
        // Applies only when the bomb sits over a different board cell than its own, which happens
        // after Do_Throw moves it.
        if(bigCenterCell && bombCell != bigCenterCell)
        {
            if (bigCenterCell.stoneEffect)
            {
                bigCenterCell.stoneEffect.RemoveEffect();
            }
            if (bigCenterCell.Type == Cell.TYPE.T_PLAYER)
            {
                MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(damage, 0, 0, 0, 0);
            }
            else if (bigCenterCell.Type == Cell.TYPE.T_ENEMY)
            {
                if (bigCenterCell.enemyBeh && !stonedEnemies.Contains(bigCenterCell.enemyBeh))
                {
                    HitInfo info = new HitInfo();
                    info.Damage = damage;
                    info.hitBy = bombCell;
                    info.itemId = 90001;
                    bigCenterCell.enemyBeh.DoHurt(info, true);
                }
                if (bigCenterCell.ghost && !stonedEnemies.Contains(bigCenterCell.ghost))
                {
                    HitInfo info = new HitInfo();
                    info.Damage = damage;
                    info.hitBy = bombCell;
                    info.itemId = 90001;
                    bigCenterCell.ghost.DoHurt(info, true);
                }
            }
        }
		// bombCellPos was read before the cell is destroyed, so the emptied slot can still be
		// refilled with an invalid cell.
		gameLogic.destroyCell(bombCell);
        DestroyImmediate(gameObject);
        gameLogic.AddCell((int)bombCellPos.x, (int)bombCellPos.y, Cell.TYPE.T_INVALID);
        MonoBehaviourSingleton<SndManager>.Instance.PlayBomb();
    }

    public void ThrowAtPos(Vector2 throwPos)
    {
        // Stopping the running throw keeps two lerps from moving the same cell.
        StopAllCoroutines();
        StartCoroutine(Do_Throw(throwPos));
    }

    IEnumerator Do_Throw(Vector2 throwPos)
    {
        Vector3 destPos = Helpers.BoardToWorldPos(throwPos);
        this.bombCell.SpriteRen.sortingOrder = 100;
        destPos.z = bombCell.transform.position.z;
        while (true)
        {
            // Measures this object, which the manager parents under the cell, so it moves with the
            // cell. Each frame covers a fraction deltaTime*5 of the remaining gap, and the loop
            // ends within about 0.22 units, the square root of 0.05.
            float distSq = (destPos - transform.position).sqrMagnitude;
            if (distSq <= 0.05f)
                break;
            bombCell.transform.position = Vector3.Lerp(bombCell.transform.position, destPos, Time.deltaTime * 5f);
            yield return null;
        }
        OnDestroyBomb();
    }
}
