/*
 * Holds one mutable static value, L_CELLS, initialized to 10.
 */
using UnityEngine;

public class GAMELayers{
	public static int L_CELLS = 10;
}
