/*
 * Applies a sorting layer, a sorting order and a render queue to a renderer, on Start or from the
 * context menu. It uses the Renderer field, or this object's own Renderer when that is unset. A
 * setting is skipped when its name is empty or its number is -1.
 */
using UnityEngine;

public class SetLayerRendererQueue : MonoBehaviour {
	
	public int LayerId;
	public string LayerName = string.Empty;
	public Renderer Renderer;
	public int renderQueue = -1;

	// Use this for initialization
	void Start () {
		SetLayerParams();

	}

	[ContextMenu("SetLayerParams")]
	void SetLayerParams()
	{
		if(Renderer == null)
		{
			Renderer r = transform.GetComponent<Renderer>();
			Renderer = r;
		}		

		if(Renderer)
		{
			if(!string.IsNullOrEmpty(LayerName))
			{
				Renderer.sortingLayerName = LayerName;
			}
			
			// LayerId defaults to 0, so the order is set unless it is -1.
			if(LayerId != -1)
			{
				Renderer.sortingOrder = LayerId;
			}

			if(renderQueue != -1)
			{
				// Reading material gives this renderer its own copy of the material.
				Renderer.material.renderQueue = renderQueue;
			}
		}
	}
}
