/*
 * Runs a boss fire attack on the board. DoIncirenate picks a three-cell-wide band through the
 * player, either horizontal or vertical, and readies one pooled BurnBeh per cell of that band.
 * DoBurn applies burn effects across the band. StartLogic, OnUpdateLogic and EndLogic show the
 * dragon with its particle, keep it at the camera, and hide it. Init hooks the boss's hurt event
 * so that each hit is counted on its Incirenate skill. GetBossBack picks a random spot where a 2x2
 * boss fits, preferring cells two steps from the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class IncirenateManager : MonoBehaviour
{
    public GameLogic gameLogic;
    public GameObject BurnPrefab;
    [HideInInspector]public EnemyBeh boss;
    public GameObject Dragon;
    /// <summary>
    /// Cells of the current band, rebuilt by each DoIncirenate; burnList[i] serves cellList[i].
    /// </summary>
    [HideInInspector] 
    public List<Cell> cellList = new List<Cell>();

    /// <summary>
    /// A pool of burn objects that only grows. Entries past cellList.Count stay deactivated.
    /// </summary>
    [HideInInspector]
    public List<BurnBeh> burnList = new List<BurnBeh>();
    private GameObject particleObj;

    [HideInInspector]
    public Vector3 EndPosDragon;
    [HideInInspector]
    public Vector3 StartPosDragon;

    /// <summary>
    /// Direction of the last DoIncirenate, read by StartLogic to place the particle.
    /// </summary>
    private bool horyzont = false;

    public void Init()
    {
        boss = gameLogic.EnemyMan.GetBoss(49);
        // The hit counter lives on the boss's first skill, cast to Incirenate.
        if (boss != null)
            boss.OnDoHurt += doHurtBoss;

        Dragon.SetActive(false);
    }

    public void doHurtBoss()
    {
        if (boss == null)
            return;

        Incirenate skill = boss.bossBeh.skillsLogics[0] as Incirenate;
        skill.bossHitCount++;
    }

    public void DoIncirenate(bool h)
    {
        horyzont = h;
        int playerPosX = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.X;
        int playerPosY = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.Y;

        cellList.Clear();

        // Horizontal case: rows Y-1 to Y+1 across the board, and a dragon path along the player's
        // row from column 0 to the last column.
        if (horyzont)
        {
            for(int i = playerPosY -1; i <= playerPosY + 1; ++i)
            {
                for(int j = 0; j <= gameLogic.BoardArr.GetLength(0); ++j)
                {
                    var c = gameLogic.getCell(j, i);
                    if (c != null && c.Type != Cell.TYPE.T_HOLE)
                    {
                        cellList.Add(c);
                    }
                }
            }

            var startC = gameLogic.getCell(0, playerPosY);
            var endC = gameLogic.getCell( gameLogic.BoardArr.GetLength(0) -1, playerPosY);
            // If an end cell is missing, that end keeps the position from the previous call.
            if (startC != null)
                StartPosDragon = startC.transform.position;
            if (endC != null)
                EndPosDragon = endC.transform.position;
        }
        else
        {
            for (int i = playerPosX - 1; i <= playerPosX +1; ++i)
            {
                for (int j = 0; j <= gameLogic.BoardArr.GetLength(1); ++j)
                {
                    var c = gameLogic.getCell(i, j);
                    if(c != null && c.Type != Cell.TYPE.T_HOLE)
                    {
                        cellList.Add(c);
                    }
                }
            }

            var startC = gameLogic.getCell(playerPosX, 0);
            var endC = gameLogic.getCell(playerPosX, gameLogic.BoardArr.GetLength(1) - 1);
            if (startC != null)
                StartPosDragon = startC.transform.position;
            if (endC != null)
                EndPosDragon = endC.transform.position;
            // Keeps the vertical path on a single x value.
            EndPosDragon.x = StartPosDragon.x;
        }

        // Grows the pool only by the shortfall. With 30 band cells and 20 pooled objects, 10 are
        // created. A later band of 24 cells creates none.
        int count = cellList.Count - burnList.Count;
        for (int i = 0; i < count; ++i)
        {
            var go = Instantiate(BurnPrefab);
            var n = go.GetComponent<BurnBeh>();
            n.name = "Burn";
            n.transform.parent = this.transform;
            burnList.Add(n);
        }

        // Everything is deactivated first, so objects left over from a larger earlier band do not
        // stay active.
        for (int i = 0; i < burnList.Count; ++i)
        {
            burnList[i].Deactive();
        }

        for (int i = 0; i < cellList.Count; ++i)
        {
            // Each burn receives its cell's X modulo 8, the cell itself and the direction.
            burnList[i].Init(cellList[i].X % 8, cellList[i], horyzont);
        }
    }

    public void DoBurn(int turns)
    {
        Vector3 camPos = Camera.main.transform.position;

        // Only the first cellList.Count pooled objects belong to the current band.
        for (int i = 0; i < cellList.Count; ++i)
        {
            burnList[i].AddEffectBurn(gameLogic, turns, camPos);
        }
    }

    /// <summary>
    /// Tries eight cells two steps from the player, four straight and four diagonal. For a player
    /// at (5,5) these are (3,7), (5,7), (7,7), (3,5), (7,5), (7,3), (5,3) and (3,3). The whole
    /// board is scanned only if none of them fits, and the result is a uniform random pick.
    /// </summary>
    public Cell GetBossBack()
    {
        var playerLogic = MonoBehaviourSingleton<PlayerLogic>.Instance;
        List<Cell> possibleSpawnCellList = new List<Cell>();
        Cell c = gameLogic.getCell(playerLogic.playerCell.X - 2, playerLogic.playerCell.Y + 2);
        if (canPlaceBoss(c))
            possibleSpawnCellList.Add(c);
        c = gameLogic.getCell(playerLogic.playerCell.X, playerLogic.playerCell.Y + 2);
        if (canPlaceBoss(c))
            possibleSpawnCellList.Add(c);
        c = gameLogic.getCell(playerLogic.playerCell.X + 2, playerLogic.playerCell.Y +2);
        if (canPlaceBoss(c))
            possibleSpawnCellList.Add(c);
        c = gameLogic.getCell(playerLogic.playerCell.X - 2, playerLogic.playerCell.Y);
        if (canPlaceBoss(c))
            possibleSpawnCellList.Add(c);
        c = gameLogic.getCell(playerLogic.playerCell.X + 2, playerLogic.playerCell.Y);
        if (canPlaceBoss(c))
            possibleSpawnCellList.Add(c);
        c = gameLogic.getCell(playerLogic.playerCell.X + 2, playerLogic.playerCell.Y - 2);
        if (canPlaceBoss(c))
            possibleSpawnCellList.Add(c);
        c = gameLogic.getCell(playerLogic.playerCell.X, playerLogic.playerCell.Y - 2);
        if (canPlaceBoss(c))
            possibleSpawnCellList.Add(c);
        c = gameLogic.getCell(playerLogic.playerCell.X - 2, playerLogic.playerCell.Y - 2);
        if (canPlaceBoss(c))
            possibleSpawnCellList.Add(c);

        if (possibleSpawnCellList.Count == 0)
            foreach (Cell cell in gameLogic.BoardArr)
                if (canPlaceBoss(cell))
                    possibleSpawnCellList.Add(cell);
        return possibleSpawnCellList[Random.Range(0, possibleSpawnCellList.Count)]; ;
    }

    /// <summary>
    /// True when c and its neighbours at +X, +Y and +X+Y are all present and regular, so that c is
    /// the lowest corner of the 2x2 footprint.
    /// </summary>
    bool canPlaceBoss(Cell c)
    {
        if (c == null || !c.IsRegularType())
            return false;
        Cell otherC = gameLogic.getCell(c.X + 1, c.Y);
        if (otherC == null || !otherC.IsRegularType())
            return false;
        otherC = gameLogic.getCell(c.X + 1, c.Y + 1);
        if (otherC == null || !otherC.IsRegularType())
            return false;
        otherC = gameLogic.getCell(c.X, c.Y + 1);
        if (otherC == null || !otherC.IsRegularType())
            return false;

        return true;
    }

    public void HurtPlayer()
    {
        Incirenate skillMatrix = boss.bossBeh.skillsLogics[0] as Incirenate;

        // The damage comes from the boss's Incirenate skill.
        MonoBehaviourSingleton<PlayerLogic>.Instance.Hurt(0,skillMatrix.Damage, 0,0, 0);

        gameLogic.wasHitByBurnedCell = true;
    }

    public void StartLogic()
    {
        Dragon.SetActive(true);
        Vector3 camPos = Camera.main.transform.position;
        // The dragon sits at the camera position offset by one unit in z. OnUpdateLogic repeats
        // this placement so the dragon moves with the camera.
        camPos.z++;
        Dragon.transform.position = camPos;

        // Removes the previous particle at once, so only one stays attached to the dragon.
        if(particleObj)
            DestroyImmediate(particleObj);
        particleObj = MonoBehaviourSingleton<ParticleManager>.Instance.PlayParticle(ParticleManager.TYPE.Boss_Incinirate, Dragon.transform.position, -1f);
        particleObj.transform.parent = Dragon.transform;
    
        // Vertical case: the particle is shifted half a cell down and turned -90 degrees.
        // Horizontal case: it is shifted half a cell right.
        if(!horyzont)
        {
            particleObj.transform.localPosition -= new Vector3(0f, Declarations.WIDTH_CELL * 0.5f, 0f);
            particleObj.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
        }
        else
        {
            particleObj.transform.localPosition += new Vector3(Declarations.WIDTH_CELL * 0.5f, 0f, 0f);
        }
    }

    /// <summary>
    /// Hides the whole pool and the dragon. The particle is a child of the dragon, so it is hidden
    /// along with it.
    /// </summary>
    public void EndLogic()
    {
        for (int i = 0; i < burnList.Count; ++i)
        {
            burnList[i].Deactive();
        }  

        Dragon.SetActive(false);
    }

    public void OnUpdateLogic()
    {
        Vector3 camPos = Camera.main.transform.position;
        camPos.z++;
        Dragon.transform.position = camPos;
    }
}
