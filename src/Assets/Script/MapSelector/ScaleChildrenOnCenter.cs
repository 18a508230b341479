/*
 * Enlarges scroll items as they approach the horizontal center of a widget, and keeps
 * UICenterOnChild off while the list is dragged or still coasting.
 */
using UnityEngine;

public class ScaleChildrenOnCenter : MonoBehaviour {
	
	public UIWidget center;
	public Transform childrenContainer;
	public float scale = 1.2f;


	private float sideLength = 0.5f;
	private float centerX;

	public UICenterOnChild centerOnChild;
	public UIScrollView scrollView;


	// Use this for initialization
	void Start () {
		Vector3[] corners = center.worldCorners;
		// NGUI's worldCorners run bottom-left, top-left, top-right, bottom-right. Corners 0 and 2
		// therefore give the horizontal middle, and sideLength is half the widget's width.
		centerX = Mathf.Lerp(corners[0].x, corners[2].x, 0.5f);

		sideLength = centerX - corners[0].x;
	}
	
	// Update is called once per frame
	void Update () {
		if (centerOnChild && scrollView) {
			if (scrollView.isDragging || Mathf.Abs(scrollView.currentMomentum.x) > 0.005f) {
				centerOnChild.enabled = false;
			} else {
				centerOnChild.enabled = true;
			}
		}
		for (int i = 0; i < childrenContainer.childCount; i++) {
			Transform t = childrenContainer.GetChild(i);
			if (t == center)
				continue;
			// Mathf.Lerp clamps its factor, so a child at the center gets scale and a child half a
			// width or more away gets 1. With scale 1.2 and sideLength 0.5, a child 0.25 away gets
			// 1.1.
			var localScale = Mathf.Lerp(scale, 1f, Mathf.Abs(t.position.x - centerX) / sideLength);
			t.localScale = new Vector3(localScale, localScale, 1f);
		}
	}
}
