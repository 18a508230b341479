/*
 * Serializable record pairing a Transform with a name and a destZoom float, default 1.85.
 */
using UnityEngine;

[System.Serializable]
public class TownElemPosZoom
{
	public Transform transf;
	public string   name = "townElem";
	public float    destZoom = 1.85f;
}
