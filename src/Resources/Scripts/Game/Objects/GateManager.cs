/*
 * Scans the board once in Init and groups gate pillar cells and lever cells by customId into one
 * GateBeh each. It then initializes every gate with the next color from ColorArry. When
 * LeverToOpen has been set, EndRound opens the gate tied to that lever and clears the request.
 */
using System.Collections.Generic;
using UnityEngine;

public class GateManager : MonoBehaviour
{
    public GameLogic gameLogic;
    public GameObject GatePrefab;
    public GameObject GateOccluderPrefab;
    public Color[] ColorArry;
    private int colorIndex;
    [HideInInspector]public Cell LeverToOpen;

    private List<GateBeh> gateArry = new List<GateBeh>();

    public void Init()
    {
        int nWidth = gameLogic.GetWidth(); 
        int nHeight = gameLogic.GetHeight();
        for (int i = 0; i < nWidth; ++i)
        {
            for (int j = 0; j < nHeight; ++j)
            {
                Cell c = gameLogic.BoardArr[i, j];
                if (c == null)
                    continue;
                if (c.Type == Cell.TYPE.T_GATE)
                {
                    // A gate is created at the first cell with a new customId. So the order of
                    // gateArry, and with it each gate's color, follows this column-by-column scan.
                    GateBeh gb = findGate(c.customId);
                    if (gb == null)
                    {
                        gb = createGateLogic(c.customId);
                        gateArry.Add(gb);
                    }
                    gb.InitFilar(c);
                }
                else if (c.Type == Cell.TYPE.T_LEVER)
                {
                    GateBeh gb = findGate(c.customId);
                    if (gb == null)
                    {
                        gb = createGateLogic(c.customId);
                        gateArry.Add(gb);
                    }
                    // A later lever cell with the same customId replaces the earlier one.
                    gb.Lever = c;
                }
            }
        }

        // With a boss present, the first four colors are replaced by the boss manager's: index 0
        // grass, 1 lava, 2 ice, 3 rock.
        if(gameLogic.diabloManager.boss != null)
        {
            this.ColorArry[0] = gameLogic.diabloManager.ColorGrass;
            this.ColorArry[2] = gameLogic.diabloManager.ColorIce;
            this.ColorArry[3] = gameLogic.diabloManager.ColorRock;
            this.ColorArry[1] = gameLogic.diabloManager.ColorLava;
        }
        
        for (int i = 0; i < gateArry.Count; ++i)
        {
            // Each gate takes the next index, so three gates get colors 0, 1 and 2.
            gateArry[i].Init(gameLogic, GateOccluderPrefab, ColorArry[colorIndex]);
            colorIndex += 1;
        }
    }

    
    private GateBeh createGateLogic(int id)
    {
        var go = Instantiate(GatePrefab);
        go.name = "Gate_" + id.ToString();
        go.transform.parent = transform;
        go.transform.position = Vector3.zero;
        GateBeh gb = go.GetComponent<GateBeh>();
        gb.ID = id;
        return gb;
    }

    private GateBeh findGate(int id)
    {
        for (int i = 0; i < gateArry.Count; ++i)
        {
            if (gateArry[i].ID == id)
            {
                return gateArry[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true only while the gate using this lever is still closed. It returns false for a
    /// gate that is opening or open, and for a cell that is no gate's lever.
    /// </summary>
    public bool IsLeverOpen(Cell cell)
    {
        for (int i = 0; i < gateArry.Count; ++i)
        {
            if (gateArry[i].Lever == cell)
            {
                return gateArry[i].SType == GateBeh.STYPE.G_CLOSE;
            }
        }
        return false;
    }

    public GateBeh GetGate(int index)
    {
        return gateArry[index];
    }

    public void EndRound()
    {
        // Opens every gate whose lever matches, then clears the request so that it acts once.
        if(LeverToOpen != null)
        {
            for (int i = 0; i < gateArry.Count; ++i)
            {
                if (gateArry[i].Lever == LeverToOpen)
                {
                    gateArry[i].Open();
                }
            }

            LeverToOpen = null;
        }
    }

    /// <summary>
    /// Returns the manager's own list, not a copy.
    /// </summary>
    public List<GateBeh> GetGateArr()
    {
        return gateArry;
    }
}
