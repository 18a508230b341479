/*
 * Keeps the list of live stone bombs and drives them. Init matches every stone-bomb cell on the
 * board to a behaviour, and OnEndTurn advances each bomb's countdown. The destroy methods remove
 * bombs either with an explosion or with a falling-gem effect. Bombs are found by the cell they
 * sit on.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoneBombManager : MonoBehaviour
{
    public GameObject stoneBombPrefab;

    GameLogic gameLogic;
    public List<StoneBombBeh> stoneBombBehs = new List<StoneBombBeh>();

    public void Init()
    {
        gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;


        // Every bomb gets range 1, three turns and the damage from this boss skill preset.
        var stoneBombThrower = ASingleton<GameManager>.Instance.bossSkillsPresets.GetSkill<StoneBombThrowerBoss>();
        
        int width = gameLogic.GetWidth();
        int height = gameLogic.GetHeight();
        
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                var cell = gameLogic.BoardArr[i, j];
                if(cell == null)
                {
                    continue;
                }
                if (cell.Type == Cell.TYPE.T_STONE_BOMB)
                {
                    StoneBombBeh stoneB = FindStoneBombBeh(cell);
                    if (stoneB == null)
                    {
                        stoneB = CreateStoneBombBeh(cell, 1, 3, stoneBombThrower.bombDamage);
                    }
                    else
                    {
                        // Reusing an existing behaviour restarts its countdown.
                        stoneB.Init(gameLogic, cell, 1, 3, stoneBombThrower.bombDamage);
                        if (!stoneBombBehs.Contains(stoneB))
                        {
                            stoneBombBehs.Add(stoneB);
                        }
                    }
                }
            }
        }
    }

    public StoneBombBeh CreateStoneBombBeh(Cell cell, int blowRange, int turnsLeft, int dmg)
    {
        GameObject go = Instantiate(stoneBombPrefab) as GameObject;
        // The name joins the coordinates without a separator, e.g. cell (3,4) gives StoneBomb_34.
        go.name = "StoneBomb_" + cell.X + cell.Y;
        go.transform.parent = cell.transform;
        go.transform.localPosition = Vector3.zero;
        StoneBombBeh stonebeh = go.GetComponent<StoneBombBeh>();
        if (gameLogic == null)
        {
            gameLogic = MonoBehaviourSingleton<GameLogic>.Instance;
        }
        stonebeh.Init(gameLogic, cell, blowRange, turnsLeft, dmg);
        if (!stoneBombBehs.Contains(stonebeh))
        {
            stoneBombBehs.Add(stonebeh);
        }
        return stonebeh;
    }

    public StoneBombBeh FindStoneBombBeh(Cell cell)
    {
        // Returns null when no bomb in the list sits on that cell.
        return stoneBombBehs.Find(b => b.bombCell == cell);
    }

    public void OnEndTurn()
    {
        // Runs backwards because a bomb that explodes destroys itself at once and then compares as
        // null. It is removed at its index without shifting entries not yet visited.
        for (int k = stoneBombBehs.Count - 1; k >= 0; k--)
        {
            var stoneBombBeh = stoneBombBehs[k];
            if (stoneBombBeh)
            {
                stoneBombBeh.OnEndTurn();
            }
            if (stoneBombBeh == null)
            {
                stoneBombBehs.RemoveAt(k);
            }
        }
    }

    public void DestroyAllStoneBombs()
    {
        for (int k = stoneBombBehs.Count - 1;k >= 0;k--)
        {
            var stoneBombBeh = stoneBombBehs[k];
            if (stoneBombBeh)
            {
                stoneBombBeh.OnDestroyBomb();
            }
        }
        // The exploded bombs are already destroyed, so clearing drops their dead references.
        stoneBombBehs.Clear();
    }

    public void DestroySilently(StoneBombBeh stoneBombBeh)
    {
        if (stoneBombBeh)
        {
            var cell = stoneBombBeh.bombCell;
            stoneBombBehs.Remove(stoneBombBeh);
            // The position is read before the cell is destroyed, so an invalid cell can take its
            // slot.
            Vector2 cellPos = cell.GetPos();
            GemMove gem = MonoBehaviourSingleton<FillUpManager>.Instance.GetGem();
            gem.Init(cell.SpriteRen.sprite, cell.transform.position, GemMove.RemoveCellType.Fall_Rot);
            // Destroys only the behaviour component, then removes the cell without the explosion.
            DestroyImmediate(stoneBombBeh);
            gameLogic.DestroySilentlyCell(cell);

            gameLogic.AddCell((int)cellPos.x, (int)cellPos.y, Cell.TYPE.T_INVALID);
        }
    }
}
