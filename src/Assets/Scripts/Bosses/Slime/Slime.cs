/*
 * Shows a slime overlay that follows a target transform, the player's cell by default. Open shows
 * it, and it closes through its close animation once its turn count runs out. CloseEvent only
 * deactivates the object.
 */
using UnityEngine;

public class Slime : MonoBehaviour
{
    public Animator anim;
    bool isOpen;

    public int turnsDuration;    
    public Transform target;

    public void Open()
    {
        this.gameObject.SetActive(true);
        isOpen = true;
        anim.Play("Anim_SlimeOpen", 0, 0f);
        if (target == null)
        {            
            target = MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform;
        }
    }

    public void Close()
    {
        isOpen = false;
        anim.Play("Anim_SlimeClose", 0, 0f);
    }

    void CloseEvent()
    {
        this.gameObject.SetActive(false);
    }

    public bool IsOpen()
    {
        return isOpen;
    }

    /// <summary>
    /// The count drops before the slime closes, so turnsDuration 2 closes on the third call: 2 to
    /// 1, then 1 to 0, then close.
    /// </summary>
    public void OnEndTurn()
    {
        if (IsOpen() && turnsDuration <= 0)
        {                
            Close();
        }
        if (turnsDuration > 0)
        {
            turnsDuration--;
        }
    }

    void Update()
    {
        //set x and y followed by player
        if (target != null)
        {
            Vector3 followedTarget = target.transform.position;
            followedTarget.z = transform.position.z;
            transform.position = followedTarget;
        }
    }
}
