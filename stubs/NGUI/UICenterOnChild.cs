// Stands in for NGUI's UICenterOnChild: springs its scroll view so that a chosen child sits at the view's centre, then calls onCenter.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	public float nextPageThreshold;
	public float springStrength = 8f;

	public GameObject centeredObject { get; private set; }

	void Awake()
	{
		UIScrollView scrollView = GetComponentInParent<UIScrollView>();
		if (scrollView != null) scrollView.centerOnChild = this;
	}

	public void CenterOn(Transform target)
	{
		UIScrollView scrollView = GetComponentInParent<UIScrollView>();
		if (scrollView == null || target == null) return;
		Transform t = scrollView.transform;
		Vector3 offset = t.InverseTransformPoint(target.position);
		SpringPanel.Begin(scrollView.gameObject, new Vector3(-offset.x, -offset.y, t.localPosition.z), springStrength);
		centeredObject = target.gameObject;
		if (onCenter != null) onCenter(centeredObject);
	}
}
