/// <summary>
/// Adds a child copy of prefab and activates it when a drag starts, if prefab is set. During the
/// drag it compares UICamera.hoveredObject with the object remembered in dragHoverGO. On each
/// change it turns off the glow of the OnDropLevelSurface being left and turns on the glow of the
/// one being entered. Release just defers to the base class.
/// </summary>
public class DragLevelItem : UIDragDropItem
{
	public UnityEngine.GameObject prefab;
	public UnityEngine.GameObject dragHoverGO;
	public DragLevelItem()
	{
	}
	protected override void OnDragDropStart()
	{
		base.OnDragDropStart();
		if(this.prefab)
		{
			UnityEngine.GameObject gameObject = NGUITools.AddChild(base.gameObject, this.prefab);
			gameObject.SetActive(true);
		}
	}
	protected override void OnDragDropRelease(UnityEngine.GameObject surface)
	{
		base.OnDragDropRelease(surface);
	}
	protected override void OnDrag(UnityEngine.Vector2 delta)
	{
		base.OnDrag(delta);
		UnityEngine.GameObject hoveredObject = UICamera.hoveredObject;
		if(hoveredObject != this.dragHoverGO)
		{
			OnDropLevelSurface onDropLevelSurface = null;
			if(this.dragHoverGO != null)
			{
				onDropLevelSurface = this.dragHoverGO.GetComponent<OnDropLevelSurface>();
				if(onDropLevelSurface)
				{
					onDropLevelSurface.glow.SetActive(false);
				}
			}
			if(hoveredObject != null)
			{
				onDropLevelSurface = hoveredObject.GetComponent<OnDropLevelSurface>();
				if(onDropLevelSurface)
				{
					onDropLevelSurface.glow.SetActive(true);
				}
			}
			this.dragHoverGO = hoveredObject;
		}
	}
}
