/*
 * Animates a removed gem leaving the board. It either falls toward a fill-up position, possibly
 * spinning, or grows and fades, and then hands itself to FillUpManager.CleanGem. Init takes the
 * sprite either from the gem set by cell type or directly, and begin resets the timer and the
 * target. Clean restores scale, rotation and alpha and hides the sprite so the object can be
 * reused.
 */
using UnityEngine;

public class GemMove : MonoBehaviour
{
	public enum RemoveCellType
	{
		Fall,
		Fall_Rot,
		Scale_Fade
	}

	public SpriteRenderer SpriteRen;
	public float FallTime = 0.6f;
	public float FadeTime = 0.35f;
	public float FallDistance = 12f;

	[HideInInspector]
	public Cell.TYPE Type = Cell.TYPE.T_INVALID;

	private RemoveCellType removeType;
	private Vector3 startPos;
	private Vector3 endPos;
	private float spin;
	private float timeCnt;

	public void Init(Cell.TYPE type, Vector3 pos, RemoveCellType removeCellType)
	{
		Type = type;
		begin(MonoBehaviourSingleton<GemSpriteManager>.Instance.sprGemSet.GetSprite(type), pos, removeCellType);
	}

	public void Init(Sprite sprite, Vector3 pos, RemoveCellType removeCellType)
	{
		Type = Cell.TYPE.T_INVALID;
		begin(sprite, pos, removeCellType);
	}

	private void begin(Sprite sprite, Vector3 pos, RemoveCellType removeCellType)
	{
		removeType = removeCellType;
		getRenderer().sprite = sprite;
		SpriteRen.enabled = true;
		SpriteRen.sortingOrder = 30;
		startPos = pos;
		transform.position = pos;
		endPos = MonoBehaviourSingleton<FillUpManager>.Instance.GetFillUpPosition(this);
		// A zero result is treated as no target, so the gem drops FallDistance straight down
		// instead.
		if (endPos == Vector3.zero)
		{
			endPos = pos + new Vector3(0f, -FallDistance, 0f);
		}
		endPos.z = pos.z;
		// Only Fall_Rot spins, by a random total of up to 540 degrees either way, applied in step
		// with progress.
		spin = removeType == RemoveCellType.Fall_Rot ? Random.Range(-540f, 540f) : 0f;
		timeCnt = 0f;
		enabled = true;
	}

	private void Update()
	{
		timeCnt += Time.deltaTime;
		if (removeType == RemoveCellType.Scale_Fade)
		{
			float t = Mathf.Clamp01(timeCnt / FadeTime);
			// Scale grows from 1 to 1.5 while alpha drops from 1 to 0 over FadeTime.
			transform.localScale = Vector3.one * (1f + 0.5f * t);
			Color color = SpriteRen.color;
			color.a = 1f - t;
			SpriteRen.color = color;
			if (t >= 1f)
			{
				MonoBehaviourSingleton<FillUpManager>.Instance.CleanGem(this);
			}
		}
		else
		{
			float t = Mathf.Clamp01(timeCnt / FallTime);
			// Squaring t eases the motion in: at half the fall time, the gem has covered a quarter
			// of the distance.
			transform.position = Vector3.Lerp(startPos, endPos, t * t);
			transform.rotation = Quaternion.Euler(0f, 0f, spin * t);
			if (t >= 1f)
			{
				MonoBehaviourSingleton<FillUpManager>.Instance.CleanGem(this);
			}
		}
	}

	public void Clean()
	{
		enabled = false;
		Type = Cell.TYPE.T_INVALID;
		timeCnt = 0f;
		transform.localScale = Vector3.one;
		transform.rotation = Quaternion.identity;
		Color color = getRenderer().color;
		color.a = 1f;
		SpriteRen.color = color;
		SpriteRen.enabled = false;
	}

	private SpriteRenderer getRenderer()
	{
		if (SpriteRen == null)
		{
			SpriteRen = GetComponentInChildren<SpriteRenderer>();
		}
		return SpriteRen;
	}
}
