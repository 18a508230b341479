/*
 * Lets an enemy charge the player. It finds an A* path to the player, and when that path has at
 * most two nodes it extends the line past the player by up to chargeLength free cells, so the
 * player ends at the far end and the enemy lands on the cell just before it. CanUseSkill runs
 * PrepareCharge, which on success already moves the player cell on the board and ghost-locks the
 * enemy's landing cell, so UseSkill relies on the state it leaves. UseSkill animates the enemy
 * along fallowPoints, and onEndMoveAction commits both new positions and resets the shared fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

[System.Serializable]
public class ESkill_Charge : EnemySkillBase
{
    /// <summary>
    /// Most cells the charge may continue past the end of the path; CopyStats copies it from the
    /// preset.
    /// </summary>
    public int chargeLength = 3;

    /// <summary>
    /// Board coordinates the enemy is given when its move ends; set only by a successful
    /// PrepareCharge.
    /// </summary>
    int toFallowX;
    int toFallowY;
    /// <summary>
    /// Cells the player and the enemy end on; both are null whenever no charge is prepared.
    /// </summary>
    Cell destPlayerCell;
    Cell destEnemyCell;
    Cell playerCell;
    /// <summary>
    /// World positions the enemy moves through, each offset by the size-based add vector;
    /// playerFallowPoints holds unoffset positions of the cells past the player's square, and an
    /// empty list in either means no charge.
    /// </summary>
    List<Vector3> fallowPoints = new List<Vector3>();
    List<Vector3> playerFallowPoints = new List<Vector3>();

    public ESkill_Charge() { }

    public override void Initialize(EnemyBeh enemyBeh)
    {
        base.Initialize(enemyBeh);
    }


    public override void CopyStats(EnemySkillBase preset)
    {
        base.CopyStats(preset);
        var spreset = preset as ESkill_Charge;
        this.chargeLength = spreset.chargeLength;
    }

    /// <summary>
    /// Not a pure check: PrepareCharge rebuilds the path fields and may change the board.
    /// </summary>
    public override bool CanUseSkill()
    {
        if (!base.CanUseSkill())
            return false;

        PrepareCharge();

        if (fallowPoints.Count <= 0 || playerFallowPoints.Count <= 0)
            return false;

        return true;
    }


    public override void UseSkill()
    {
        base.UseSkill();
        // Re-checks the lists, so a UseSkill without a successful preparation just finishes with
        // result 2.
        if (fallowPoints.Count > 0 && playerFallowPoints.Count > 0)
            Charge();
        else
            result = 2;
    }


    private void PrepareCharge()
    {
        List<Cell> chagedCells = new List<Cell>();

        fallowPoints = new List<Vector3>();
        playerFallowPoints = new List<Vector3>();

        Vector2 size = Helpers.GetEnemySize(enemyBeh.EnemyType, 0);
        Vector3 add = Helpers.GetAddPos(size);

        //find path to player
        Vector2 playerPos = MonoBehaviourSingleton<GameLogic>.Instance.GetPlayerPos();
        int playerX = (int) (playerPos.x);
        int playerY = (int)(playerPos.y);

        Vector2 pos = enemyBeh.GetPos();
        int x = (int)(pos.x);
        int y = (int)(pos.y);
        playerCell = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell;

        //set temp player
        Cell tempPlayerCell = MonoBehaviourSingleton<CellManager>.Instance.GetCell();
        tempPlayerCell.InitRegular(playerX, playerY);
        MonoBehaviourSingleton<GameLogic>.Instance.BoardArr[playerX, playerY] = tempPlayerCell;
        MonoBehaviourSingleton<AStar>.Instance.ClearData();

        var nodes = MonoBehaviourSingleton<AStar>.Instance.CalcPath(x, y, playerX, playerY, (int)size.x);

        // With no path, the board is restored and the lists stay empty, so CanUseSkill returns
        // false.
        if (nodes.Count == 0)
        {
            destPlayerCell = null;
            destEnemyCell = null;
            MonoBehaviourSingleton<GameLogic>.Instance.DestroySilentlyCell(tempPlayerCell);
            MonoBehaviourSingleton<GameLogic>.Instance.BoardArr[playerX, playerY] = this.playerCell;
            MonoBehaviourSingleton<AStar>.Instance.ClearData();
            return;
        }

        int sizedNodeIndex = 0;
        bool isPlayer = false;
        // Walks from the last node down to index 0, so node 0 is added last and the extension
        // starts from it; once the player's square is passed, each later cell is also recorded in
        // playerFallowPoints.
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            int xx = nodes[i].LocX;
            int yy = nodes[i].LocY;

            Cell cellToCharge = MonoBehaviourSingleton<GameLogic>.Instance.BoardArr[xx,yy];
            fallowPoints.Add(cellToCharge.transform.position + add);
            chagedCells.Add(cellToCharge);

            if (isPlayer)
                playerFallowPoints.Add(cellToCharge.transform.position);

            if (!isPlayer && xx == playerX && yy == playerY)
                isPlayer = true;

            sizedNodeIndex = i;
        }

        //add other paths
        int addX = nodes[sizedNodeIndex].LocX;
        int addY = nodes[sizedNodeIndex].LocY;

        //find direction to continue 
        int fromX = 0, fromY = 0;
        // Direction of the last path step. For example, nodes[1] = (4,3) and nodes[0] = (5,3) give
        // (1,0), so with a chargeLength of 3 the extension checks (6,3), (7,3) and (8,3); a
        // one-node path takes its step from the enemy's own cell.
        if (nodes.Count > 1)
        {
            fromX = addX - nodes[sizedNodeIndex + 1].LocX;
            fromY = addY - nodes[sizedNodeIndex + 1].LocY;
        }
        else
        {
            fromX = addX - x;
            fromY = addY - y;
        }

        int count = fallowPoints.Count;
        bool canCharge = true;

        // Only paths of one or two nodes can charge.
        if (count > 2)
            canCharge = false;
        if (canCharge)
        {
            // Stops at the first cell that is missing, is not regular or has any cell effect.
            for (int i = 0; i < chargeLength; i++)
            {
                int checkX = addX + fromX;
                int checkY = addY + fromY;

                Cell cellToChage = MonoBehaviourSingleton<GameLogic>.Instance.getCell(checkX, checkY);
                if (cellToChage == null ||
                    cellToChage.IsRegularType() == false ||
                    cellToChage.cellEffects.Count > 0)
                {
                    break;
                }
                else
                {
                    fallowPoints.Add(cellToChage.transform.position + add);
                    addX += fromX;
                    addY += fromY;

                    if (isPlayer)
                        playerFallowPoints.Add(cellToChage.transform.position);

                    if (!isPlayer && addX == playerX && addY == playerY)
                        isPlayer = true;

                    chagedCells.Add(cellToChage);
                }
            }
        }

        //all cells to charge are gatherer in oreder
        if (canCharge == true)
        {
            // The last gathered cell is where the player ends and the one before it is where the
            // enemy ends. Both must be regular, effect-free and not ghost-locked, and at least one
            // cell must lie beyond the player.
            if (chagedCells.Count < 2)
                canCharge = false;
            else
            {
                destPlayerCell = chagedCells[chagedCells.Count - 1];
                destEnemyCell = chagedCells[chagedCells.Count - 2];

                if (destPlayerCell.IsRegularType() == false
                    || destPlayerCell.cellEffects.Count > 0
                    || destPlayerCell.isGhostLock == true)
                    canCharge = false;

                if (destEnemyCell.IsRegularType() == false
                    || destEnemyCell.cellEffects.Count > 0
                    || destEnemyCell.isGhostLock == true)
                    canCharge = false;


                if (fallowPoints.Count <= 0 || playerFallowPoints.Count <= 0)
                    canCharge = false;
            }
        }

        if (canCharge == false)
        {
            destPlayerCell = null;
            destEnemyCell = null;
            this.fallowPoints.Clear();
            playerFallowPoints.Clear();
            MonoBehaviourSingleton<GameLogic>.Instance.DestroySilentlyCell(tempPlayerCell);
            MonoBehaviourSingleton<GameLogic>.Instance.BoardArr[playerX, playerY] = this.playerCell;
            MonoBehaviourSingleton<AStar>.Instance.ClearData();
        }
        else
        {
            // Commit: the player cell takes the destination slot now, the temporary cell stays in
            // the player's old slot, and the enemy's landing cell is ghost-locked for this enemy.
            MonoBehaviourSingleton<GameLogic>.Instance.BoardArr[destPlayerCell.X, destPlayerCell.Y] = playerCell;
            playerCell.ReplacePosition(destPlayerCell.X, destPlayerCell.Y);
            destEnemyCell.SetGhost(true, enemyBeh);

            // After the loops addX/addY is the last gathered cell, so stepping back once gives the
            // enemy's landing cell.
            toFallowX = addX - fromX;
            toFallowY = addY - fromY;
        }
    }

    void Charge()
    {
        var c = enemyBeh.gameObject.AddComponent<CellMove>();
        // The last point is the player's destination, so dropping it stops the enemy one cell
        // short; it moves at twice the player speed.
        fallowPoints.RemoveAt(this.fallowPoints.Count - 1);
        c.Init(this.fallowPoints, Declarations.PLAYER_SPD * 2, enemyBeh.GetComponent<Cell>().footSteps.transform);
        c.OnEndMoveAction += onEndMoveAction;
    }


    void onEndMoveAction(Vector3 v, float speed = 1)
    {
        // The old position is read before SetPos so that EndEnemyMove gets the cell the enemy came
        // from.
        Vector2 pos = enemyBeh.GetPos();
        int x = (int)(pos.x);
        int y = (int)(pos.y);

        enemyBeh.SetPos(toFallowX, toFallowY);
        MonoBehaviourSingleton<GameLogic>.Instance.EnemyMan.EndEnemyMove(enemyBeh, x, y);


        // The player cell is snapped onto its destination, the cell object it replaced in BoardArr
        // is silently destroyed, and then every field PrepareCharge set is cleared.
        playerCell.ReplacePosition(destPlayerCell.X, destPlayerCell.Y);
        playerCell.transform.position = destPlayerCell.transform.position;
        MonoBehaviourSingleton<GameLogic>.Instance.DestroySilentlyCell(destPlayerCell);
        MonoBehaviourSingleton<GameLogic>.Instance.BoardArr[playerCell.X, playerCell.Y] = playerCell;
        destPlayerCell = null;
        destEnemyCell = null;
        this.fallowPoints.Clear();
        playerFallowPoints.Clear();
        result = 2;
        MonoBehaviourSingleton<AStar>.Instance.ClearData();
        Debug.Log("aaaaaaaaaaaaaaa");
    }

    public override float GetSkillPriority()
    {
        // Random priority between 0 and 1.
        return UnityEngine.Random.value;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

    /// <summary>
    /// Cells within range 1 of the enemy that pass CellCheck.
    /// </summary>
    List<Cell> GetCellsToConsider()
    {
        GameLogic gl = MonoBehaviourSingleton<GameLogic>.Instance;
        Vector2 pos = enemyBeh.GetPos();
        return gl.GetCellsInRange((int)pos.x, (int)pos.y, 1,
                                  (cell) => CellCheck(cell));
    }

    /// <summary>
    /// A cell qualifies only if it exists, is a regular type, holds no enemy and has no block or
    /// mine effect.
    /// </summary>
    bool CellCheck(Cell cell)
    {
        if (!cell)
            return false;
        if (!Cell.IsRegularType(cell.Type))
            return false;
        if (cell.enemyBeh != null)
            return false;
        if (cell.blokEffect != null)
            return false;
        if (cell.mineEffect != null)
            return false;
        return true;
    }
}
