/*
 * Animates one burn marker over a board cell and, on request, sets that cell burning once the
 * camera has passed it. Init snaps the marker to the cell and picks a starting phase from i,
 * Update pulses its transparency, and AddEffectBurn applies the burn at most once per Init.
 */
using UnityEngine;

public class BurnBeh : MonoBehaviour 
{
	public SpriteRenderer SprRen;
	float timeCnt = 0;
	bool up;
	bool horyzont;
	int X;
	int Y;
	bool burnEffect;

	public void Init(int i,Cell c,bool h)
	{
		X = c.X;
		Y = c.Y;
		horyzont = h;
		burnEffect = false;
		SprRen.enabled = true;
		gameObject.SetActive(true);
		transform.position = c.transform.position;
		// Values of i from 7 to 3 start rising at 0, 2, 4, 6 and 8, and values from 2 to 0 start
		// falling at 6, 4 and 2, which staggers neighbouring markers; any other i keeps the
		// previous phase.
		if (i == 7)
		{
			up = true;
			timeCnt = 0;
		}
		else if (i == 6)
		{
			up = true;
			timeCnt = 2;
		}
		else if (i == 5)
		{
			up = true;
			timeCnt = 4;
		}
		else if (i == 4)
		{
			up = true;
			timeCnt = 6;
		}
		else if (i == 3)
		{
			up = true;
			timeCnt = 8;
		}
		else if (i == 2)
		{
			up = false;
			timeCnt = 6;
		}
		else if (i == 1)
		{
			up = false;
			timeCnt = 4;
		}
		else if (i == 0)
		{
			up = false;
			timeCnt = 2;
		}
		updateColor();
	}

	public void Deactive()
	{
		burnEffect = false;
		SprRen.enabled = false;
		gameObject.SetActive(false);
	}
	
	void Update () 
	{
		if (up)
		{
			// The phase moves 10 units per second between 0 and 8, so one rise-and-fall cycle
			// takes about 1.6 seconds.
			timeCnt += Time.deltaTime * 10;
			if (timeCnt >= 8)
				up = false;
		}
		else
		{
			timeCnt -= Time.deltaTime * 10;
			if (timeCnt < 0)
				up = true;
		}
		updateColor();
	}

	void updateColor()
	{
		// At 8 or above no branch matches, so the previous alpha is kept for that frame.
		if (timeCnt < 2)
		{
			alpha((float)0.3);
		}
		else if (2 <= timeCnt && timeCnt < 4)
		{
			alpha((float)0.5);
		}
		else if (4 <= timeCnt && timeCnt < 6)
		{
			alpha((float)0.7);
		}
		else if (6 <= timeCnt && timeCnt < 8)
		{
			alpha((float)0.9);
		}
	}

	void alpha(float value)
	{
		Color c = SprRen.color;
		c.a = value;
		SprRen.color = c;
	}

	public void AddEffectBurn(GameLogic gameLogic, int turns, Vector3 camPos)
	{
		if (burnEffect) return;
		Cell c = gameLogic.getCell(X, Y);
		if (c == null) return;
		
		// Horizontal sweeps wait until the cell is no further right than camPos.x; vertical sweeps
		// wait until it is no lower than camPos.y.
		if (horyzont)
		{

			if (c.transform.position.x > camPos.x)
			{
				return;
			}
		}
		else
		{
			if (c.transform.position.y < camPos.y)
			{
				return;
			}
		}
		
		if (c != null && c.Type != Cell.TYPE.T_HOLE)
		{
			burnEffect = true;
			SprRen.enabled = false;
			// A player cell hurts the player instead of receiving an effect. A hole leaves
			// burnEffect false, so a later call can try again.
			if (c.Type == Cell.TYPE.T_PLAYER)
			{
				gameLogic.incirenateManager.HurtPlayer();
			}
			else
			{
				c.RemoveAllEffects();
				MonoBehaviourSingleton<CellEffectManager>.Instance.AddEffect(CellEffectType.FireBurn, c, true);
				c.fireBurnEffect.SetParams(Declarations.CELL_FIRE_DAMAGE, turns, false, false);
			}
		}
	}
}
