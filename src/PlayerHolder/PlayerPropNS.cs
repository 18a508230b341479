/*
 * Holds four integer resistances; constructor and Calculate have empty bodies.
 */
using UnityEngine;

public class PlayerPropNS {

	public int ResistFire;
	public int ResistPoison;
	public int ResistIce;
	public int ResistLighting;

	public PlayerPropNS()
	{

	}

	public void Calculate() {
	}
}
