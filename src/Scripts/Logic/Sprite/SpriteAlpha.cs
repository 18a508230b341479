/*
 * Fades the SpriteRenderer on its GameObject in or out over about 0.29 seconds, since timeCnt
 * gains 3.5 per second and the fade ends at 1. When done it removes itself, and after a fade out
 * it also destroys the GameObject.
 */
using UnityEngine;

public class SpriteAlpha : MonoBehaviour
{
    bool logicUp;
    float timeCnt;
    SpriteRenderer sprRen = null;

    /// <summary>
    /// Has to run right after the component is added, since refresh uses the renderer fetched here.
    /// </summary>
    public void StartLogic(bool dirUp)
    {
        logicUp = dirUp;

        sprRen = GetComponent<SpriteRenderer>();
        refresh();
        
    }
	// Update is called once per frame
	void Update () {

        timeCnt += Time.deltaTime * 3.5f;
        refresh();
	}

    void refresh()
    {

        Color col = sprRen.color;

        if (logicUp)
        {
            col.a = Mathf.Lerp(0f, 1f, timeCnt);
        }
        else
        {
            col.a = Mathf.Lerp(1f, 0f, timeCnt);
        }

        sprRen.color = col;

        if (timeCnt >= 1f)
        {
            Destroy(this);
            if (col.a <= 0f)
            {
                Destroy(this.gameObject);
                
            }
        }

    }
}
