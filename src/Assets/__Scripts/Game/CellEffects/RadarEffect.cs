/*
 * Arrow effect placed on a board cell. Init registers it with Radar's list and parents it under
 * that object, and Radar's Update then calls UpdatePosRot each frame to hold it beside the player,
 * pointing at the cell.
 */
using UnityEngine;

public class RadarEffect : CellEffect
{
	public Transform arrowTransf;

	public Transform transf;

	public Transform ownerTransf;

	public Transform destTransf;

	private GameObject go;

	public float distance = 2f;

	public override void Init(Cell addOn)
	{
		base.Init(addOn);
		go = base.gameObject;
		addOn.radarEffect = this;
		effectType = CellEffectType.RadarEffect;
		base.gameObject.SetActive(true);
		// The Contains check keeps a re-initialized effect from being listed twice.
		if (!MonoBehaviourSingleton<Radar>.Instance.radarItems.Contains(this))
		{
			MonoBehaviourSingleton<Radar>.Instance.radarItems.Add(this);
		}
		base.transform.parent = MonoBehaviourSingleton<Radar>.Instance.transform;
		Setup(MonoBehaviourSingleton<PlayerLogic>.Instance.playerCell.transform, addOn.transform, distance);
	}

	/// <summary>
	/// When the effect is attached to a cell, removal goes through that cell; otherwise Remove runs
	/// directly.
	/// </summary>
	public void RemoveEffect()
	{
		if (addedOnCell)
		{
			addedOnCell.RemoveEffect(this);
		}
		else
		{
			Remove();
		}
	}

	public override void Remove()
	{
		base.Remove();
		if (addedOnCell)
		{
			addedOnCell.radarEffect = null;
		}
		MonoBehaviourSingleton<Radar>.Instance.radarItems.Remove(this);
		PlayRemoveEffect();
	}

	public override void PlaAddEffect()
	{
	}

	public override void PlayRemoveEffect()
	{
	}

	public void Setup(Transform owner, Transform dest, float dist)
	{
		ownerTransf = owner;
		destTransf = dest;
		distance = dist;
		UpdatePosRot();
	}

	public void UpdatePosRot()
	{
		if (destTransf == null || ownerTransf == null)
		{
			return;
		}
		Vector3 toDest = destTransf.position - ownerTransf.position;
		// The arrow is hidden while the target is within 5 units (squared 25). For example, a
		// target at offset (3,4,0) has squared length 25, so it shows: direction (0.6,0.8) with
		// distance 2 puts the arrow at offset (1.2,1.6), turned about 53 degrees around Z.
		if (toDest.sqrMagnitude < 25f)
		{
			if (go.activeSelf)
			{
				go.SetActive(false);
			}
		}
		else if (!go.activeSelf)
		{
			go.SetActive(true);
		}
		if (!go.activeSelf)
		{
			return;
		}
		Vector3 direction = toDest.normalized;
		transf.position = ownerTransf.position + direction * distance;
		transf.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
	}
}
