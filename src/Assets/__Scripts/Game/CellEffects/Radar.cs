/*
 * Keeps the list of active radar arrows and re-aims each one every frame, hiding the template
 * prefab at start.
 */
using System.Collections.Generic;

public class Radar : MonoBehaviourSingleton<Radar>
{
	public RadarEffect prefabRadarItem;

	public List<RadarEffect> radarItems = new List<RadarEffect>();

	private void Start()
	{
		if (prefabRadarItem)
		{
			prefabRadarItem.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		for (int i = radarItems.Count - 1; i >= 0; i--)
		{
			radarItems[i].UpdatePosRot();
		}
	}
}
