/*
 * Builds and runs one gate between two pillar cells, FilarA and FilarB, that share a row or a
 * column, with an optional lever cell. Init is called after InitFilar and Lever have been
 * assigned. It marks both pillars T_HOLE, saves the real type of every other cell in the span and
 * turns it into T_HOLE, and places a tinted occluder over each cell. Open moves the gate from
 * G_CLOSE to G_OPENING. Update then fades the occluders, and when the fade ends it destroys them,
 * restores each saved cell type and settles in G_OPENED.
 */
using System.Collections.Generic;

using UnityEngine;


public class GateBeh : MonoBehaviour
{
    /// <summary>
    /// Set in Init: G_HOR when both pillars share X, G_VER when they share Y. G_INVALID stays if
    /// they share neither, and then no cells are collected and no occluders are made.
    /// </summary>
    public enum GTYPE
    {
        G_INVALID,
        G_VER,
        G_HOR
    }


    public enum STYPE
    {
        G_CLOSE,
        G_OPENING,
        G_OPENED
    }


    public GateBeh.GTYPE GType;
    public GateBeh.STYPE SType;
    public int ID = -1;
    public SpriteRenderer LeverTop;
    public Cell FilarA;
    public Cell FilarB;
    public Cell Lever;
    public GameObject GateTopPrefab;
    /// <summary>
    /// Non-hole cells of the span, whose types stay swapped to T_HOLE until the gate has opened.
    /// </summary>
    public List<Cell> GateCellArry = new List<Cell>();
    /// <summary>
    /// Two entries per spanned cell, the occluder's own renderer and its first child's renderer,
    /// faded together and destroyed on open.
    /// </summary>
    public List<SpriteRenderer> GateSprArry = new List<SpriteRenderer>();
    private float timeCnt;
    public AnimationCurve AnimCurve;
    private float timeAnimCnt;


    public void Init(GameLogic gameLogic, GameObject ocluder, Color c)
    {
        if (FilarA == null)
            Debug.LogError("GateBeh: FilarA is null");
        if (FilarB == null)
            Debug.LogError("GateBeh: FilarB is null");
        if (Lever == null)
            Debug.LogError("GateBeh: Lever is null");

        // Without both pillars there is no span to build. The error logs above still report which
        // pillar was missing.
        if (FilarA == null || FilarB == null)
            return;

        FilarA.Type = Cell.TYPE.T_HOLE;
        FilarB.Type = Cell.TYPE.T_HOLE;

        // Example: FilarA at (3,5) and FilarB at (3,1) share X, so GType is G_HOR. A has the
        // larger Y and is turned 180 degrees, B stays at 0, and the loop walks y from 1 to 5.
        if (FilarA.X == FilarB.X)
        {
            GType = GateBeh.GTYPE.G_HOR;
            if (FilarA.Y > FilarB.Y)
            {
                FilarA.transform.eulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
                FilarB.transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            }
            else
            {
                FilarA.transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                FilarB.transform.eulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
            }
            int x = FilarA.X;
            int yStart = FilarA.Y;
            int yEnd = FilarB.Y;

            if (FilarB.Y < FilarA.Y)
            {
                yStart = FilarB.Y;
                yEnd = FilarA.Y;
            }
            for (int y = yStart; y <= yEnd; ++y)
            {
                Cell pickedCell = gameLogic.BoardArr[x, y];
                if (pickedCell == null)
                    continue;
                // The pillars were set to T_HOLE above, so they get an occluder but are not added
                // to GateCellArry.
                if (pickedCell.Type != Cell.TYPE.T_HOLE)
                {
                    GateCellArry.Add(pickedCell);
                }
                createColuder(pickedCell.transform.position, ocluder, c);
            }
        }
        else if (FilarA.Y == FilarB.Y)
        {
            GType = GateBeh.GTYPE.G_VER;
            if (FilarA.X > FilarB.X)
            {
                FilarA.transform.eulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
                FilarB.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
            }
            else
            {
                FilarA.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
                FilarB.transform.eulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
            }
            int xStart = FilarA.X;
            int xEnd = FilarB.X;
            int y = FilarA.Y;
            
            if (FilarB.X < FilarA.X)
            {
                xStart = FilarB.X;
                xEnd = FilarA.X;
            }
            for (int x = xStart; x <= xEnd; ++x)
            {
                Cell pickedCell = gameLogic.BoardArr[x, y];
                if (pickedCell == null)
                    continue;
                if (pickedCell.Type != Cell.TYPE.T_HOLE)
                {
                    GateCellArry.Add(pickedCell);
                }
                createColuder(pickedCell.transform.position, ocluder, c);
            }
        }
        // RealType keeps the original type so that Update can restore it when the opening
        // finishes.
        for (int i = 0; i < GateCellArry.Count; ++i)
        {
            GateCellArry[i].RealType = GateCellArry[i].Type;
            GateCellArry[i].Type = Cell.TYPE.T_HOLE;
        }

        if (Lever != null)
        {
            this.LeverTop.color = c;
            this.LeverTop.transform.position = this.Lever.transform.position;
        }
        else
        {
            this.LeverTop.enabled = false;
        }

        // One cap per pillar, parented with zero local rotation so that it follows the rotation
        // given to its pillar above.
        GameObject ft = Instantiate(GateTopPrefab);
        ft.GetComponent<SpriteRenderer>().color = c;
        ft.transform.parent = FilarA.transform;
        ft.transform.localPosition = Vector3.zero;
        ft.transform.localEulerAngles = Vector3.zero;

        GameObject sp = Instantiate(GateTopPrefab);
        sp.GetComponent<SpriteRenderer>().color = c;
        sp.transform.parent = FilarB.transform;
        sp.transform.localPosition = Vector3.zero;
        sp.transform.localEulerAngles = Vector3.zero;

    }

    /// <summary>
    /// The first cell passed in becomes FilarA, and any later one overwrites FilarB.
    /// </summary>
    public void InitFilar(Cell cell)
    {
        if (FilarA == null)
        {
            FilarA = cell;
        }
        else
        {
            FilarB = cell;
        }
    }
    /// <summary>
    /// Relies on GType already being set for the 0 or 90 degree turn. It also needs the prefab to
    /// have a child at index 0 with a SpriteRenderer, and only that child gets the gate color.
    /// </summary>
    private void createColuder(Vector3 pos, GameObject prefab, Color c)
    {
        var cGo = Instantiate(prefab);
        cGo.name = "ocluder";
        cGo.transform.parent = transform;
        cGo.transform.position = pos;
        if (GType == GTYPE.G_HOR)
        {
            cGo.transform.eulerAngles = new Vector3(0, 0, 0);
        }
        else if (GType == GTYPE.G_VER)
        {
            cGo.transform.eulerAngles = new Vector3(0, 0, 90f);
        }

        var spr = cGo.GetComponent<SpriteRenderer>();
        var sprCenter = spr.transform.GetChild(0).GetComponent<SpriteRenderer>();
        
        sprCenter.color = c;
        GateSprArry.Add(spr);
        GateSprArry.Add(sprCenter);
    }

    void Update()
    {
        // After the state turns G_OPENED below, later frames return here, which also stops the
        // lever animation.
        if (SType != GateBeh.STYPE.G_OPENING)
            return;

        // At 1.2 per second the fade lasts about 0.83 seconds.
        timeCnt += Time.deltaTime * 1.2f;

        // Lerp clamps its factor, so alpha falls from 1 to 0 and stays at 0 once timeCnt passes 1.
        float alpha = Mathf.Lerp(1.0f, 0.0f, timeCnt);
        for (int i = 0; i < GateSprArry.Count; ++i)
        {
            refreshOcluder(GateSprArry[i], alpha);
        }

        if (timeCnt >= 1.0f)
        {
            SType = GateBeh.STYPE.G_OPENED;
            for (int i = 0; i < GateSprArry.Count; ++i)
            {
                Destroy(GateSprArry[i].gameObject);
            }
            for (int i = 0; i < GateCellArry.Count; ++i)
            {
               GateCellArry[i].Type = GateCellArry[i].RealType;
            }
        }

        // At 3 units per second, the lever curve has been sampled up to about 2.5 along its time
        // axis by the time the fade ends.
        timeAnimCnt += Time.deltaTime * 3.0f;
        float val = AnimCurve.Evaluate(timeAnimCnt);
        if (Lever != null)
        {
            Lever.transform.localScale = new Vector3(val, val, 1);
        }
    }

    void refreshOcluder(SpriteRenderer spr, float alpha)
    {
        Color c = spr.color;
        c.a = alpha;
        spr.color = c;
    }

    public void Open()
    {
        if (this.SType != GateBeh.STYPE.G_CLOSE)
            return;
        this.SType = GateBeh.STYPE.G_OPENING;
        // The flipped lever top shows that it was pulled. A repeated Open is ignored by the state
        // check.
        this.LeverTop.flipY = !this.LeverTop.flipY;

        MonoBehaviourSingleton<SndManager>.Instance.PlayOpenGate();
    }

    public Vector3 GetMiddlePoint()
    {
        return (FilarA.transform.position + FilarB.transform.position)*0.5f;
    }
}
