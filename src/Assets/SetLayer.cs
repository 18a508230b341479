/*
 * On Start, copies LayerName and LayerId into this object's MeshRenderer as its sorting layer and
 * sorting order.
 */
using UnityEngine;

public class SetLayer : MonoBehaviour {
	
	public int LayerId;
	public string LayerName = string.Empty;

	// Use this for initialization
	void Start () {
		gameObject.GetComponent<MeshRenderer>().sortingLayerName = LayerName;
		gameObject.GetComponent<MeshRenderer>().sortingOrder = LayerId;
	}
}
