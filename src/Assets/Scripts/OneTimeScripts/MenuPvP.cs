/*
 * Turn banner for PvP. TourChange shows it with either the own-turn or the opponent-turn object,
 * and RefreshTime draws a countdown as two digits plus a bar.
 */
using UnityEngine;

public class MenuPvP : MonoBehaviour
{
    public GameObject MyTurn;
    public GameObject OpponentTurn;

    public UILabel Text0;
    public UILabel Text1;
    public UI2DSprite SprBar;

    public void TourOff()
    {
        gameObject.SetActive(false);
    }

    public void TourChange()
    {
        gameObject.SetActive(true);

        MyTurn.SetActive(false);
        OpponentTurn.SetActive(false);
        bool isMyTurn = GameLogic.Instance.IsMyTurn();

        if (!isMyTurn)
        {
            OpponentTurn.SetActive(true);
        }
        else
        {
            MyTurn.SetActive(true);
        }
    }

    /// <summary>
    /// Negative time clamps to 0. 7 seconds shows "0" and "7", 15 shows "1" and "5", and the bar is
    /// full at 20 seconds.
    /// </summary>
    public void RefreshTime(float sec)
    {
        if (sec<0)
            sec = 0;
        string cur = ((int)sec).ToString();
        if (cur.Length <= 1)
        {
            Text1.text = "0";
            Text0.text = cur[0].ToString();
        }
        else
        {
            Text1.text = cur[0].ToString();
            Text0.text = cur[1].ToString();
        }
        SprBar.fillAmount = sec/20;
    }
}
