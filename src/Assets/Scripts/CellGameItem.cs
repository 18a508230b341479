/*
 * Unity component that only carries data for one placed cell item: its effects, grid index,
 * sprite, numeric ids, rotation and a secret kind.
 */
using UnityEngine;
using System.Collections.Generic;

public class CellGameItem : MonoBehaviour
{
	public List<CellEffectType> effects = new List<CellEffectType>();
	public Vector2 index;
	public Sprite objSprite;
	public int type;
	public int customId;
	public int enviroId;
	public float rotation;
	public bool useCustomEnviro;
	public SECRETTYPE Secret;
	public enum SECRETTYPE
	{
		ST_NONE,
		ST_BASIC,
		ST_CHEST,
		ST_DIAMOND,
		ST_NOTE
	}
	// Use this for initialization
	void Start ()
	{
		
	}
}
