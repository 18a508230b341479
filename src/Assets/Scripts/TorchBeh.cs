/*
 * Per-torch state added by TorchManager: links a torch cell to its visual and keeps the lit flag
 * in step with the fire object.
 */
using UnityEngine;

public class TorchBeh : MonoBehaviour
{
	[HideInInspector]
	public Cell cell;
	[HideInInspector]
	public TorchObject torch;

	private bool fired;

	public void Init(Cell torchCell, TorchObject torchObject, bool lit)
	{
		cell = torchCell;
		torch = torchObject;
		fired = lit;
		torch.SetFire(lit);
	}

	public bool IsFired()
	{
		return fired;
	}

	/// <summary>
	/// The fire sound plays only when an unlit torch becomes lit; Init sets the starting state
	/// silently.
	/// </summary>
	public void SetFired(bool value)
	{
		if (value && !fired)
		{
			MonoBehaviourSingleton<SndManager>.Instance.PlayFireLight();
		}
		fired = value;
		torch.SetFire(value);
	}
}
