/*
 * Drives the main orthographic camera: Awake sizes it for the screen aspect and counts how many
 * board cells fit on screen, and coroutines play the level-entry camera moves.
 * EnterNormalLevelAnim frames the whole board, then Do_Zoom eases in to the player.
 * EnterBossLevelAnim runs Do_BossEnter, which drops the boss in, ripples nearby cells with
 * Do_Boing and returns the camera to the player. Both entry paths call onFinish at the end, and
 * both read the size and offset values that Awake sets, so Awake must run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
public class CamareLogic : MonoBehaviour
{
    /// <summary>
    /// Camera sizes for 16:9 and 4:3 screens; Awake derives usedSize from the pair, and the entry
    /// animations use usedSize as their resting zoom.
    /// </summary>
    public float size_16x9;
    public float size_4x3;
    public float usedSize;
    /// <summary>
    /// Shapes the boss's travel and its shrink from double scale during the drop-in.
    /// </summary>
    public AnimationCurve jumpCurve;
    /// <summary>
    /// Vertical offset profile for Do_Boing, scaled by its size argument.
    /// </summary>
    public AnimationCurve boingCurve;

    private CameraShake shakeCam;

    [HideInInspector]
    public int CamCellsWidthCnt;
    [HideInInspector]
    public int CamCellsHeightCnt;

    //AspectRatio offset
    [HideInInspector]
    public float OffsetX_16x9 = -0.31072f;
    [HideInInspector]
    public float OffsetX_4x3 = -0.73078f;

    //others
    [HideInInspector]
    public static float OffsetCamX = 0;

    public EnterNormalProperties enterNormalProperties = new EnterNormalProperties();


    // Use this for initialization
    void Awake()
    {
        // Shake relies on this CameraShake found on the parent transform.
        shakeCam = transform.parent.GetComponent<CameraShake>();

        OffsetCamX = Helpers.LerpValuesByAspects(OffsetX_16x9, OffsetX_4x3);
        Declarations.CAM_OFFSET_X = Helpers.LerpValuesByAspects(Declarations.CAM_OFFSET_X_16x9, Declarations.CAM_OFFSET_X_4x3);
        usedSize = Helpers.LerpValuesByAspects(size_16x9, size_4x3);

        Camera.main.orthographicSize = usedSize;

        // Screen corners in world units at the new size, used to count the visible cells below.
        Vector3 startPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
        Vector3 endPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

        // Truncates, then adds one so a partly visible cell is still counted: with a 10.5-unit
        // span and a cell width of 1, this gives 10 + 1 = 11.
        CamCellsWidthCnt = (int)((endPos.x - startPos.x - OffsetCamX) / Declarations.WIDTH_CELL) + 1;
        CamCellsHeightCnt = (int)((endPos.y - startPos.y) / Declarations.WIDTH_CELL) + 1;
    }

    // Use this for initialization
    void Start()
    {

    }

    public void CamMapPreview(bool value)
    {
        // True tints the view through the BSC effect over 0.2 s; false fades it back to normal.
        if (value)
        {
            enterNormalProperties.SetBSCProperties();
            enterNormalProperties.bscEffect.PlayBackToColor(0.2f);
        }
        else
        {
            enterNormalProperties.bscEffect.PlayBackToNormal(0.2f);
        }
    }

    /*
        FOR STORY ENEMY - non boss
    */

    public void EnterNormalLevelAnim(Action onFinish)
    {
        Cell start = GameLogic.Instance.BoardArr[0, 0];
        Cell end = GameLogic.Instance.BoardArr[GameLogic.width - 1, GameLogic.height - 1];

        float width = end.transform.position.x - start.transform.position.x;
        float height = start.transform.position.y - end.transform.position.y;
        float aspect = (height > width ? height : width);

        // Zooms out to fit the larger board dimension plus margin: a board spanning 10 by 6 world
        // units gives 0.6 * 10 + 2 = 8.
        Camera.main.orthographicSize = 0.6f * aspect + 2;

        enterNormalProperties.SetBSCProperties();

        // Started by name, so renaming Do_Zoom breaks this call without a compile error.
        StartCoroutine("Do_Zoom", onFinish);
    }

    private IEnumerator Do_Zoom(Action onFinish)
    {
        Vector3 pos1 = Helpers.BoardToWorldPos(new Vector2(0, 0));
        Vector3 pos2 = Helpers.BoardToWorldPos(new Vector2(GameLogic.Instance.BoardArr.GetLength(0), GameLogic.Instance.BoardArr.GetLength(1)));

        // Keeps the camera's own depth so only x and y move.
        pos1.z = pos2.z = Camera.main.transform.position.z;

        Vector3 startPos = Vector3.Lerp(pos1, pos2, 0.5f);
        Camera.main.transform.position = startPos;
        // Waits one frame at the board centre before reading the player position.
        yield return null;

        Vector3 endPos = PlayerLogic.Instance.playerCell.transform.position;
        endPos.x = endPos.x - OffsetCamX;
        endPos.z = Camera.main.transform.position.z;

        float startZoom = Camera.main.orthographicSize;

        yield return new WaitForSeconds(0.5f);
        float t = 0;

        enterNormalProperties.bscEffect.PlayBackToNormal(enterNormalProperties.zoomTime);

        while (true)
        {
            // Advances t from 0 to 1 over zoomTime seconds; zoomCurve maps t to the blend weight
            // f.
            t += Time.deltaTime / enterNormalProperties.zoomTime;

            float f = enterNormalProperties.zoomCurve.Evaluate(t);

            // Blends from the framing zoom toward usedSize; at f = 1 it is fully usedSize.
            Camera.main.orthographicSize = usedSize * f + startZoom * (1 - f);
            Camera.main.transform.position = endPos * f + startPos * (1 - f);

            if (t >= 1.0f)
            {
                // t can overshoot 1 on the last frame, so the size is pinned exactly; the position
                // keeps the last blended value.
                Camera.main.orthographicSize = usedSize;
                break;
            }

            yield return null;
        }

        if (onFinish != null)
        {
            onFinish();
        }
    }

    /*
        FOR BOSS ENEMY
    */

    public void EnterBossLevelAnim(GameObject boss, Action onFinish)
    {
        // Hidden until Do_BossEnter has placed and scaled it.
        boss.SetActive(false);

        StartCoroutine(Do_BossEnter(boss, onFinish));
    }

    IEnumerator Do_BossEnter(GameObject boss, Action onFinish)
    {
        EnemyBeh enemy = boss.GetComponent<EnemyBeh>();

        int bossOrderLayer = enemy.cell.SpriteRen.sortingOrder;
        int levelOrderLayer = enemy.cell.Level.GetComponent<SpriteRenderer>().sortingOrder;

        // Lifts the boss sprite and its level renderers by 200 and 201 so they draw above the
        // board during the entrance; the end of the coroutine restores them.
        enemy.cell.SpriteRen.sortingOrder += 200;

        Renderer[] srs = enemy.cell.Level.GetComponentsInChildren<Renderer>();
        foreach (Renderer sr in srs)
            sr.sortingOrder += 201;

        Cell enemyCell = enemy.GetComponent<Cell>();

        Vector2 size = Helpers.GetEnemySize(enemy.EnemyType, 0);
        Vector2 enemyPos = enemy.GetPos();

        Camera cam = Camera.main;
        // Resets the zoom to usedSize before the camera follows the boss.
        cam.orthographicSize = usedSize * 1.0f;

        Transform camTransf = cam.transform;
        Transform bossTransf = boss.transform;

        yield return null;

        enterNormalProperties.bscEffect.PlayBackToNormal(2.0f);

        Vector3 playerPos = PlayerLogic.Instance.playerCell.transform.position;
        playerPos.z = camTransf.position.z;
        // The depth is shifted by CAM_OFFSET_X while x is shifted by OffsetCamX.
        playerPos.z = playerPos.z - Declarations.CAM_OFFSET_X;
        playerPos.x = playerPos.x - OffsetCamX;

        Vector3 bossOff = new Vector3(0f, 0f, 0f);
        Vector3 camPos = camTransf.position;

        Vector3 bossBasePos = bossTransf.position;
        bossTransf.position = bossBasePos + bossOff;
        boss.SetActive(true);

        Vector3 bossStartPos = bossTransf.position;

        float t = 0.0f, duration = 1.5f;
        float distSQ = (bossStartPos - bossBasePos).sqrMagnitude;
        float dist = Mathf.Sqrt(distSQ);
        float camSizeNow = cam.orthographicSize;

        // Boss starts at double scale and shrinks to 1 as jumpCurve advances.
        Vector3 bossScale = Vector3.one * 2.0f;
        bossTransf.localScale = bossScale;

        while (t < 1.0f)
        {
            t += Time.deltaTime / duration;

            float f = jumpCurve.Evaluate(t);
            Vector3 newPos = Vector3.Lerp(bossStartPos, bossBasePos, f);
            // Adds an arc of height dist * 0.2 * sin(pi * f), which is zero at both ends of the
            // jump.
            bossTransf.position = newPos + new Vector3(0f, dist * 0.2f * Mathf.Sin(Mathf.PI * f), 0f);

            distSQ = (bossTransf.position - bossBasePos).sqrMagnitude;

            bossTransf.localScale = Vector3.Lerp(bossScale, Vector3.one, f);

            if (t > 0.01f)
            {
                Vector3 camToPos = bossTransf.position;
                camToPos.z = camTransf.position.z;

                // Frame-rate dependent easing: each frame closes a deltaTime * 3 share of the
                // remaining gap to the boss and to a zoom 3 units wider.
                camTransf.position = Vector3.Lerp(camTransf.position, camToPos, Time.deltaTime * 3.0f);
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, camSizeNow + 3.0f, Time.deltaTime * 3.0f);
            }

            yield return null;
        }

        bossTransf.position = bossBasePos;

        ParticleManager.Instance.PlayParticle(ParticleManager.TYPE.Boss_Dust, bossBasePos, 6);

        float maxDist = 15.0f;

        // Collects cells within 5 cells of the boss, skipping holes, empty slots and the boss's
        // own cell, and keeping only those within 15 world units.
        List<Cell> cells = GameLogic.Instance.GetCellsAroundEnemy((int)enemyPos.x, (int)enemyPos.y, 5, (int)size.x, (c) =>
        {
            if (c && c.Type != Cell.TYPE.T_HOLE && c != enemyCell)
            {
                float d = (bossTransf.position - c.transform.position).sqrMagnitude;
                if (d < maxDist * maxDist)
                    return true;
            }

            return false;
        });

        StartCoroutine(Do_Boing(bossTransf, 0.0f, -0.5f, 0.25f));

        // Nearest first, so cells[0] and the last cell give the ripple's start and end radii; the
        // list must hold at least one cell.
        cells.Sort((a, b) =>
        {
            return (a.transform.position - bossBasePos).sqrMagnitude.CompareTo((b.transform.position - bossBasePos).sqrMagnitude);
        });

        float startDist = (cells[0].transform.position - bossBasePos).magnitude;
        float endDist = (cells[cells.Count - 1].transform.position - bossBasePos).magnitude;
        float distDiff = endDist - startDist;

        // An expanding ring radius, growing 10 units per second from the nearest cell's distance.
        float distGrow = startDist;
        while (cells.Count > 0)
        {
            Vector3 camToPos = bossTransf.position;
            camToPos.z = camTransf.position.z;

            camTransf.position = Vector3.Lerp(camTransf.position, camToPos, Time.deltaTime * 4.0f);
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, camSizeNow + 3.0f, Time.deltaTime * 2.0f);

            distGrow += Time.deltaTime * 10.0f;

            // Walks backwards so RemoveAt does not skip the next cell.
            for (int i = cells.Count - 1; i >= 0; i--)
            {
                Transform transf = cells[i].transform;

                float celDist = (bossTransf.position - transf.position).sqrMagnitude;

                if (distGrow * distGrow > celDist)
                {
                    // Cells reached later bounce lower: with startDist 2 and endDist 12, a ring at
                    // 7 gives f = 0.5 and a height of 2.5 * 0.25 = 0.625.
                    float f = Mathf.Clamp(1.0f - (distGrow - startDist) / (distDiff), 0, 1);

                    StartCoroutine(Do_Boing(transf, 0.0f, 2.5f * f * f, 0.25f));

                    cells.RemoveAt(i);
                }
            }

            yield return null;
        }

        // Only for id 62: raises the first zone's generator, shows it, pans to the zone centre,
        // adds thunder, then blows the generators.
        if (enemy.id == 62)
        {
            ZoneInfo zone = GameLogic.Instance.generatorManager.zones[0];

            GeneratorBeh generator = GameLogic.Instance.generatorManager.FindGenerator(zone.id);
            generator.SetLevel(3, 0.25f);

            t = 0.0f;
            camPos = camTransf.position;
            float camSizeOld = cam.orthographicSize;

            Vector3 genPos = generator.cell.transform.position;
            genPos.z = camPos.z;

            while (t < 1.0f)
            {
                // Each pan here lasts about one second, since t grows by deltaTime.
                t += Time.deltaTime * 1.0f;

                float f = enterNormalProperties.zoomCurve.Evaluate(t);

                camTransf.position = Vector3.Lerp(camPos, genPos, f);
                cam.orthographicSize = Mathf.Lerp(camSizeOld, usedSize, f);

                yield return null;
            }

            camTransf.position = genPos;
            cam.orthographicSize = usedSize;

            Vector3 pos = (Helpers.BoardToWorldPos(zone.topLeft) + Helpers.BoardToWorldPos(zone.bottomRight)) * 0.5f;
            pos.z = camTransf.position.z;

            yield return new WaitForSeconds(1.0f);

            t = 0.0f;
            camPos = camTransf.position;

            while (t < 1.0f)
            {
                t += Time.deltaTime * 1.0f;

                float f = enterNormalProperties.zoomCurve.Evaluate(t);

                camTransf.position = Vector3.Lerp(camPos, pos, f);
                cam.orthographicSize = Mathf.Lerp(usedSize, camSizeOld, f);

                yield return null;
            }

            yield return new WaitForSeconds(0.25f);

            GameLogic.Instance.rain.PlayThunder();

            generator.SetLevel(3, 0.25f);

            yield return new WaitForSeconds(1.0f);

            //BLOW OTHER GENERATORS  
            GameLogic.Instance.generatorManager.BlowGenerators(true, false);
            yield return new WaitForSeconds(1.25f);
            GameLogic.Instance.generatorManager.SetIsBlowing(false);
        }

        // Follows the boss for 2 seconds before returning to the player.
        float waitTime = 2.0f;

        while (waitTime > 0.0f)
        {
            Vector3 camToPos = bossTransf.position;
            camToPos.z = camTransf.position.z;

            camTransf.position = Vector3.Lerp(camTransf.position, camToPos, Time.deltaTime * 3.0f);

            waitTime -= Time.deltaTime;

            yield return null;
        }

        t = 0.0f;
        camPos = camTransf.position;
        float camSize = cam.orthographicSize;

        while (t < 1.0f)
        {
            // Returns to the player over about half a second.
            t += Time.deltaTime * 2.0f;

            float f = enterNormalProperties.zoomCurve.Evaluate(t);

            camTransf.position = Vector3.Lerp(camPos, playerPos, f);
            cam.orthographicSize = Mathf.Lerp(camSize, usedSize, f);

            yield return null;
        }

        camTransf.position = playerPos;
        cam.orthographicSize = usedSize;

        yield return null;

        // onFinish runs before the sorting orders are restored below.
        if (onFinish != null)
        {
            onFinish();
        }

        // normalize layer
        enemy.cell.SpriteRen.sortingOrder = bossOrderLayer;
        for (int i = 0; i < srs.Length; i++)
        {
            // Each level renderer gets its own order, counting up from the level sprite's original
            // order.
            srs[i].sortingOrder = levelOrderLayer + i;
        }
    }

    /// <summary>
    /// Lifts transf by size times boingCurve over duration seconds, after waiting wait seconds, and
    /// stops at the last sampled curve value; it returns to basePos only if the curve ends at zero.
    /// </summary>
    IEnumerator Do_Boing(Transform transf, float wait, float size, float duration)
    {
        yield return new WaitForSeconds(wait);

        Vector3 basePos = transf.position;
        Vector3 offset = Vector3.up * size;

        float t = 0.0f;

        while (t < 1.0f)
        {
            t += Time.deltaTime / duration;

            float f = boingCurve.Evaluate(t);

            transf.position = basePos + offset * f;

            yield return null;
        }
    }

    public void Shake(int level)
    {
        // Depends on shakeCam, which is set in Awake.
        shakeCam.StartShake(level);
    }
}
