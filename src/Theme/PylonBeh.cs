/*
 * Represents one pylon spanning two cells. It marks both as pylon cells, sits midway between them
 * and shows normal, active or charging visuals. It also answers whether a cell is within one step
 * of either of its cells.
 */
using UnityEngine;

public class PylonBeh : MonoBehaviour 
{
    public GameLogic gameLogic;

    public Cell CellA;
    public Cell CellB;

    public GameObject ObjNormal; 
	public GameObject ObjActive;
    public GameObject ObjCharging;

    public P_STATE State;
	public enum P_STATE
	{
		P_NORMAL,
		P_ACTIVE,
        P_CHARGING,
	}

	public void Init(Cell cA, Cell cB)
	{
        CellA = cA;
        CellB = cB;
        CellA.Type = CellB.Type = Cell.TYPE.T_PYLON;
        this.transform.position = (CellA.transform.position + CellB.transform.position) * 0.5f;
		ObjNormal.SetActive (true);
		ObjActive.SetActive (false);
        ObjCharging.SetActive(false);
	}

	public bool IsClose(Cell c)
    {
        if(c == null)
        {
            return false;
        }
        // Uses Chebyshev distance. With CellA at (4,2), cell (5,3) gives 1 and 1 and counts as
        // close, while (6,2) gives 2 and falls through to CellB.
        int cx = Mathf.Abs(c.X - CellA.X);
        int cy = Mathf.Abs(c.Y - CellA.Y);
        if(cx <=1 && cy <= 1)
        {
            return true;
        }
        cx = Mathf.Abs(c.X - CellB.X);
        cy = Mathf.Abs(c.Y - CellB.Y);
        if(cx <=1 && cy <= 1)
        {
            return true;
        }
        return false;
	}

	public void ChangeState(P_STATE s)
	{
		// Repeated requests do nothing, so the charge sound plays only on entering charging.
		if (s == State) {
			return;
		}
		State = s;
		if (State == P_STATE.P_NORMAL) {
			ObjNormal.SetActive (true);
			ObjActive.SetActive (false);
            ObjCharging.SetActive(false);
        } 
		else if (State == P_STATE.P_ACTIVE) {
			ObjNormal.SetActive (false);
			ObjActive.SetActive (true);
            ObjCharging.SetActive(false);
        }
        else if (State == P_STATE.P_CHARGING)
        {
            // Charging shows the normal visual together with the charging one.
            ObjNormal.SetActive(true);
            ObjActive.SetActive(false);
            ObjCharging.SetActive(true);
            MonoBehaviourSingleton<SndManager>.Instance.PlayBossCharge();
        }
	}

	public bool IsActive()
    {
		return State == P_STATE.P_ACTIVE;
	}

    public void OnMapPreview(bool show)
    {
        if(show)
        {
            gameObject.SetActive(true);            
        }
        else
        {            
            // When the preview hides pylons, this pylon stays visible if either of its cells is
            // marked Visited.
            if(!MonoBehaviourSingleton<GameLogic>.Instance.BoardPreviewArr[CellA.X, CellA.Y].Visited &&
                !MonoBehaviourSingleton<GameLogic>.Instance.BoardPreviewArr[CellB.X, CellB.Y].Visited )
            {
                gameObject.SetActive(false);
            }
        }
    }
}
