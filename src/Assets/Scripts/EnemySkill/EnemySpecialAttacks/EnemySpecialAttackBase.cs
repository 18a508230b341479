using UnityEngine;

public abstract class EnemySpecialAttackBase:MonoBehaviour
{
	[System.NonSerialized]
	public GameObject owner;
	[System.NonSerialized]
	public Transform transf;
	[System.NonSerialized]
	public bool wasInit;

	public SpecialAttackState curState;

	/// <summary>
	/// Must run before the attack is used. It caches the transform and resets curState to None, and
	/// wasInit turns true only here.
	/// </summary>
	public virtual void Initialize (GameObject owner)
	{
		this.owner = owner;
		this.transf = this.transform;

		curState = SpecialAttackState.None;

		wasInit = true;
	}

	/// <summary>
	/// Called when attack enters enemy-turn logic
	/// </summary>
	public virtual void OnEnterLogic ()
	{

	}

	/// <summary>
	/// Called on every enemy-turn logic update
	/// </summary>
	public virtual void OnUpdateLogic ()
	{

	}

	/// <summary>
	/// Called when attack leaves enemy-turn logic
	/// </summary>
	public virtual void OnExitLogic ()
	{

	}
}
