/*
 * Hides a level's secret area behind covered cells and a line of border pieces until the player
 * reaches a trigger cell, then fades the cover away and restores the hidden cells. Init scans the
 * game board for cells marked with a secret type, swaps diamond and chest secrets for new cells,
 * turns each into a hidden hole under a filled wall sprite, and lays the border from the
 * SecretInfo data. AddCellExtra covers one more cell the same way. CheckOpen runs the reveal once,
 * when the visited cell matches X and Y.
 */
using UnityEngine;
using System.Collections.Generic;

public class SecretManager : MonoBehaviour {

    public GameLogic gameLogic;
    public GameObject secretPrefab;
    public Sprite SprBorderGrass;
    public Sprite SprBorderIce;
    public Sprite SprBorderLava;
    public Sprite SprBorderDesert;
    public Sprite SprBorderRock;

    /// <summary>
    /// Trigger cell coordinates compared in CheckOpen; they start at -1 and nothing in this class
    /// assigns them.
    /// </summary>
    [HideInInspector]
    public int X = -1;
    [HideInInspector]
    public int Y = -1;
    [HideInInspector]
    public int XBorder = -1;
    [HideInInspector]
    public int YBorder = -1;

    /// <summary>
    /// Hidden cells and cover objects recorded by Init and AddCellExtra; CheckOpen restores the
    /// first list and fades out the second.
    /// </summary>
    List<Cell> CellList = new List<Cell>();
    List<GameObject> BgItemList = new List<GameObject>();
    /// <summary>
    /// Set by CheckOpen so the reveal, quest progress and achievement happen only the first time.
    /// </summary>
    bool isOpen = false;



    public void Init (SecretInfo info)
    {

        int w = gameLogic.GetWidth();
        int h = gameLogic.GetHeight();

        EnviroSprManager enviroSprMan = Resources.Load<EnviroSprManager>("EnviroSprManager");

        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                // The board is indexed [x, y]; empty slots are skipped.
                Cell currentCell = (gameLogic.BoardArr[i, j]);
                if (currentCell == null)
                {
                    continue;
                }
                if (currentCell.Secret != CellGameItem.SECRETTYPE.ST_NONE)
                {
                    // swap the cell with a diamond or a chest !

                    if (currentCell.Secret == CellGameItem.SECRETTYPE.ST_DIAMOND)
                    {
                        // The swap happens before RealType is captured below, so the stashed type
                        // is the new diamond or chest; its sparkle child is hidden while covered
                        // and switched back on in CheckOpen.
                        currentCell = addDiamonds(currentCell);
                        Transform bling = currentCell.transform.Find("bling_bling(Clone)");
                        if (bling != null)
                        {
                            bling.gameObject.SetActive(false);
                        }

                    }
                    else if (currentCell.Secret == CellGameItem.SECRETTYPE.ST_CHEST)
                    {
                        currentCell = addChest(currentCell);
                        Transform bling = currentCell.transform.Find("bling_bling(Clone)");
                        if (bling != null)
                        {
                            bling.gameObject.SetActive(false);
                        }
                    }



                    GameObject bgItem = GameObject.Instantiate(secretPrefab) as GameObject;
                    bgItem.transform.parent = gameLogic.transform;
                    // Cells sit one WIDTH_CELL apart from FIELD_ANCHOR with y going down the
                    // screen, so cell (2,3) lands at the anchor plus (2W, -3W).
                    bgItem.transform.position = GameLogic.FIELD_ANCHOR + new Vector3(i * Declarations.WIDTH_CELL, -j * Declarations.WIDTH_CELL);

                    SpriteRenderer sprRen = bgItem.GetComponent<SpriteRenderer>();
                    sprRen.sprite = enviroSprMan.GetWall(gameLogic.mainEnvironment, Cell.WALLTYPE.W_FILL_1_1x1);

                    // The true type is stashed and the cell reports T_HOLE with its sprite off
                    // until CheckOpen copies RealType back.
                    currentCell.RealType = currentCell.Type;
                    currentCell.Type = Cell.TYPE.T_HOLE;
                    currentCell.GetComponent<SpriteRenderer>().enabled = false;

                    BgItemList.Add(bgItem);
                    CellList.Add(currentCell);
                }
            }

        }

        // Border pieces form a straight line centred on borderGame. The loop runs borderSize / 2
        // times, truncated, placing one A piece on the plus side and one B piece on the minus side
        // per step, and skips the last A piece when the size is even; with the centre piece added
        // below the count equals borderSize: size 5 gives A at +1, +2, B at -1, -2 and the centre,
        // while size 4 drops A at +2.
        int xBo = (int)info.borderGame.x;
        int yBo = (int)info.borderGame.y;
        for (int i = 0; i < (int)(info.borderSize * 0.5f); i++)
        {
            int xB = 0;
            int yB = 0;
            // Left and right borders run vertically along column xBo; every other type, DB_NONE
            // included, runs horizontally along row yBo.
            if (info.borderType == SecretElem.DECO_BORDER.DB_LEFT || info.borderType == SecretElem.DECO_BORDER.DB_RIGHT)
            {
                xB = xBo;

                if (info.borderSize % 2 ==0 && i == (int)(info.borderSize *0.5f ) -1 ) { }

                else {
                    GameObject sprBo = createSecretObj(xB, yBo + (i + 1), info.borderType);
                    sprBo.name = "A_" + i;
                    BgItemList.Add(sprBo);

                } 


                GameObject sprBom = createSecretObj(xB, yBo - (i + 1), info.borderType);
                sprBom.name = "B_" + i;

                BgItemList.Add(sprBom);

                if (sprBom.name == "B_2" && info.borderType == SecretElem.DECO_BORDER.DB_RIGHT && X == 12 && Y == 21)
                {
                    sprBom.transform.position = GameLogic.FIELD_ANCHOR + new Vector3(xB * Declarations.WIDTH_CELL, -(yBo + (i + 1)) * Declarations.WIDTH_CELL);

                }



            }
            else
            {

                yB = yBo;

                if (info.borderSize % 2 == 0 && i == (int)(info.borderSize * 0.5f) - 1) { }
                else
                {
                    GameObject sprBo = createSecretObj(xBo + (i + 1), yB, info.borderType);
                    sprBo.name = "A_" + i;
                    BgItemList.Add(sprBo);
                }


                GameObject sprBom = createSecretObj(xBo - (i + 1), yB, info.borderType);
                sprBom.name = "B_" + i;
                BgItemList.Add(sprBom);
            }

        }

        // The centre piece at borderGame itself, added for any positive size, so size 1 gives only
        // this piece.
        if (info.borderSize > 0)
        {
            GameObject sprBo = createSecretObj(xBo, yBo, info.borderType);
            BgItemList.Add(sprBo);


        }

    }

    /// <summary>
    /// Spawns one border piece at board cell (x, y) with the same anchor and spacing as the cover
    /// tiles, the border sprite for the main environment (the prefab's own sprite if it is none of
    /// the five), sorting order 1000, and a z rotation by side: left -90, right 90, up 180, down 0,
    /// none unchanged.
    /// </summary>
    GameObject createSecretObj(int x, int y, SecretElem.DECO_BORDER type)
    {
        GameObject bgItem = GameObject.Instantiate(secretPrefab) as GameObject;
        bgItem.transform.parent = gameLogic.transform;
        bgItem.transform.position = GameLogic.FIELD_ANCHOR + new Vector3(x * Declarations.WIDTH_CELL, -y * Declarations.WIDTH_CELL);

        SpriteRenderer sprRen = bgItem.GetComponent<SpriteRenderer>();
        if (gameLogic.mainEnvironment == Cell.ENVIROTYPE.E_GRASS )
        {
            sprRen.sprite = SprBorderGrass;
        }
        else if (gameLogic.mainEnvironment == Cell.ENVIROTYPE.E_ICE)
        {
            sprRen.sprite = SprBorderIce;
        }
        else if (gameLogic.mainEnvironment == Cell.ENVIROTYPE.E_LAVA)
        {
            sprRen.sprite = SprBorderLava;
        }
        else if (gameLogic.mainEnvironment == Cell.ENVIROTYPE.E_DESERT)
        {
            sprRen.sprite = SprBorderDesert;
        }
        else if (gameLogic.mainEnvironment == Cell.ENVIROTYPE.E_ROCK)
        {
            sprRen.sprite = SprBorderRock;
        }

        sprRen.sortingOrder = 1000;

        if (type == SecretElem.DECO_BORDER.DB_LEFT)
        {
            bgItem.transform.eulerAngles = new Vector3(0f, 0f, -90f);
        }
        else if (type == SecretElem.DECO_BORDER.DB_RIGHT)
        {
            bgItem.transform.eulerAngles = new Vector3(0f, 0f, 90f);
        }
        else if (type == SecretElem.DECO_BORDER.DB_UP)
        {
            bgItem.transform.eulerAngles = new Vector3(0f, 0f, 180f);
        }
        else if (type == SecretElem.DECO_BORDER.DB_DOWN)
        {
            bgItem.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        }

        return bgItem;


    }
    /// <summary>
    /// Covers a single cell exactly as Init covers secret cells, so it stays hidden and is revealed
    /// together with them.
    /// </summary>
    public void AddCellExtra(Cell cell)
    {

        EnviroSprManager enviroSprMan = Resources.Load<EnviroSprManager>("EnviroSprManager");

        GameObject bgItem = GameObject.Instantiate(secretPrefab) as GameObject;
        bgItem.transform.parent = gameLogic.transform;
        bgItem.transform.position = GameLogic.FIELD_ANCHOR + new Vector3(cell.X * Declarations.WIDTH_CELL, -cell.Y * Declarations.WIDTH_CELL);

        SpriteRenderer sprRen = bgItem.GetComponent<SpriteRenderer>();
        sprRen.sprite = enviroSprMan.GetWall(gameLogic.mainEnvironment, Cell.WALLTYPE.W_FILL_1_1x1);

        cell.RealType = cell.Type;
        cell.Type = Cell.TYPE.T_HOLE;
        cell.GetComponent<SpriteRenderer>().enabled = false;

        BgItemList.Add(bgItem);
        CellList.Add(cell);

    }

    /// <summary>
    /// Destroys the cell through DestroySilentlyCell, takes a cell from the CellManager pool,
    /// stores it in the same board slot and initialises it as a diamond; Init then covers the
    /// returned cell.
    /// </summary>
    Cell addDiamonds(Cell cellToReplace)
    {

        int x = cellToReplace.X;
        int y = cellToReplace.Y;
        gameLogic.DestroySilentlyCell(cellToReplace);
        
            Cell newCellSpawned = MonoBehaviourSingleton<CellManager>.Instance.GetCell();


            gameLogic.BoardArr[(int)x, (int)y] = newCellSpawned;
            newCellSpawned.InitExtraType((int)x, (int)y, Cell.TYPE.T_DIAMOND, 3);
        return newCellSpawned;

    }
    /// <summary>
    /// Places a chest through GameLogic.AddCell and returns whatever that call stored in the board
    /// slot at the same coordinates.
    /// </summary>
    Cell addChest(Cell cellToReplace)
    {

        int x = cellToReplace.X;
        int y = cellToReplace.Y;

        gameLogic.AddCell( x,  y, Cell.TYPE.T_CHEST, 70003);

        return gameLogic.BoardArr[(int) x, (int) y];

    }

    /// <summary>
    /// On the first visit to the trigger cell, adds one to the discover-secret quest, fires the
    /// achievement, fades each cover object out (SpriteAlpha destroys it at zero alpha) and fades
    /// each hidden cell back in.
    /// </summary>
    public void CheckOpen(Cell cellVisited)
    {
        if (isOpen) return;

        if (cellVisited.X == X && cellVisited.Y == Y)
        {
            isOpen = true;

            gameLogic.AddQuestValue(QuestType.Q_DiscoverSecret, 0, 1);
            AchievementsManager.TriggerAchievement(AchivementType.FindFirstSecret);

            for (int i = 0; i < BgItemList.Count; i++)
            {
                GameObject  elem = BgItemList[i] as GameObject;
                SpriteAlpha ans = elem.AddComponent<SpriteAlpha>();
                ans.StartLogic(false);

            }
            for (int i = 0; i < CellList.Count; i++)
            {

                Cell cellLoaded = CellList[i];
                // The stashed type is restored first so the sparkle checks below see diamond or
                // chest.
                cellLoaded.Type = cellLoaded.RealType;
                if (cellLoaded.Type == Cell.TYPE.T_DIAMOND)
                {
                    Transform bling = cellLoaded.transform.Find("bling_bling(Clone)");
                    if (bling != null)
                    {
                        bling.gameObject.SetActive(true);
                    }
                }
                else if (cellLoaded.Type == Cell.TYPE.T_CHEST)
                {
                    Transform bling = cellLoaded.transform.Find("bling_bling(Clone)");
                    if (bling != null)
                    {
                        bling.gameObject.SetActive(true);
                    }
                }
                cellLoaded.GetComponent<SpriteRenderer>().enabled = true;
                cellLoaded.Secret = CellGameItem.SECRETTYPE.ST_NONE;


                // StartLogic sets alpha to 0 at once, so the re-enabled sprite fades in from
                // invisible instead of showing at full alpha for a frame.
                SpriteAlpha ans = cellLoaded.gameObject.AddComponent<SpriteAlpha>();
                ans.StartLogic(true);

            }


        }
    }

    public bool IsOpen()
    {
        return isOpen;
    }
}
