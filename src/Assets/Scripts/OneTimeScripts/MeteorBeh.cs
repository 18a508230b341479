/*
 * A meteor falls straight down to its target from 10 units above it over half a second, since the
 * lerp factor grows by 2 per second. Once it arrives, it calls MeteorMakeDamage on every frame
 * while it stays enabled.
 */
using UnityEngine;

public class MeteorBeh : MonoBehaviour
{
    [HideInInspector]
    public Vector3 end;
    [HideInInspector]
    public Vector3 begin;

    [HideInInspector]
    public GameObject marker;
    [HideInInspector]
    public Vector2 cellPos;

    float timeCnt;

    DiabloManager diabloMan;

    public void Init(DiabloManager dm, Vector3 e, Vector2 c, GameObject m)
    {
        end = e;
        begin = end + new Vector3(0, 10, 0);
        diabloMan = dm;
        cellPos = c;
        marker = m;
        timeCnt = 0;
        transform.position = begin;
        gameObject.SetActive(true);

        SndManager.Instance.PlayDiabloMeteor();
    }

    void Update()
    {
        timeCnt += Time.deltaTime * 2f;
        transform.position = Vector3.Lerp(begin, end, timeCnt);
        if (timeCnt >= 1)
            diabloMan.MeteorMakeDamage(this);
    }
}
