/*
 * On Start, copies LayerName and LayerId into this object's Renderer as its sorting layer and
 * sorting order.
 */
using UnityEngine;

public class SetLayerRenderer : MonoBehaviour {
	
	public int LayerId;
	public string LayerName = string.Empty;

	// Use this for initialization
	void Start () {
		transform.GetComponent<Renderer>().sortingLayerName = LayerName;
		transform.GetComponent<Renderer>().sortingOrder = LayerId;
	}
}
