/*
 * Drop target on the level-up panel for the dragged point item. A drop runs onDropAction, spawns
 * an effect registered with LevelUpContainer for cleanup, destroys the dragged object and clears
 * the glow. Clicks and PlayParicle light the glow for half a second, timed in Update.
 */
using UnityEngine;

public class OnDropLevelSurface : MonoBehaviour
{
	public LevelUpContainer levelup;
    public GameObject glow;
	public EventDelegate onDropAction;
	
    public GameObject prefabBlow;
        
    float dt;
    bool click;

    void OnEnable()
    {
        glow.SetActive(false);
    }

    void OnDrop(GameObject go)
    {
        // Only objects whose name contains "DragLevel" count; the dragged object is destroyed even
        // when no action is set.
        if( go.name.Contains("DragLevel") )
        {
            if (onDropAction != null)
            {
                onDropAction.Execute();

                if (prefabBlow)
                {
                    GameObject obj = NGUITools.AddChild(gameObject, prefabBlow);
                    obj.SetActive(true);
                    LevelUpContainer.AddObjectToDestroyOnClose(obj);
                }
            }
            Destroy(go);

            glow.SetActive(false);
            dt = 0;
        }
    }

    public void OnClick()
    {
        PlayParicle();
    }

    public void PlayParicle(bool force = false)
    {
        // Reads as (prefabBlow set and points left) or force, so force skips both checks.
        if(prefabBlow && levelup.pointsToSpend > 0 || force)
        {
            GameObject obj = NGUITools.AddChild(gameObject, prefabBlow);
            obj.SetActive(true);
            LevelUpContainer.AddObjectToDestroyOnClose(obj);
        }
        
        glow.SetActive(true);
        dt = 0;        
        click = true;
    }

    void Update()
    {
        if (click)
        {
            dt += Time.deltaTime;
            if (dt > 0.5)
            {
                click = false;
                glow.SetActive(false);
            }
        }
    }
}
