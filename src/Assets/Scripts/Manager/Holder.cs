/*
 * Scene-wide holder of popups, logic objects and helper prefabs, reached through the singleton
 * Instance. Its Add methods clone a prefab under a given parent with NGUITools.AddChild, set it up
 * and return it for the caller to keep and remove later. Tutorials are found by id or by name.
 * ShowBlackOverlay reuses one overlay object instead of making a new one.
 */
using UnityEngine;

public class Holder : MonoBehaviourSingleton<Holder>
{
	public BackpackLogic backpackLogic;
	public BlacksmithLogic blacksmithLogic;
	public BlacksmithUpgradeLogic blacksmithUpgradeLogic;
	public OpenChestPopup openChestPopup;
	public ChestRewardWindow chestRewardWindow;
	public NoMoneyPopup noMoneyPopup;
	public ShopDiamondsPopup shopDiamondsPopup;
	public PopupItemMagic popupItemMagic;
	public PopupNote containerPopupNote;
	public PopupMsg containerPopupMsg;
	public BuffPopup buffPopup;
	public NoLoafsPopup noLoafsPopup;
	public EnemyStatsContainer enemyStatsContainer;
	public PopupHelp popupHelp;
	public EccAd EccAd;
	public VipPackPopup vipPackPopup;

	[Space]
	public GameObject overlayLayer;

	public GameObject blackOverlay;
	public GameObject prefabFrameInfoText;

	public GameObject prefabPointerHand;
	public GameObject prefabPointerHand3;
	public GameObject prefabPointerArrow;

	public GameObject prefabLockElem;

	[Space]
	public TutorialBase[] tutorials = new TutorialBase[0];

	/// <summary>
	/// Seting texts and sizes
	/// </summary>
	public FrameInfoText AddFrameInfoText(string text, GameObject parent, Vector3 localPosition, int width = -1, int height = -1)
	{
		GameObject prefab = NGUITools.AddChild(parent, prefabFrameInfoText);
		FrameInfoText frameInfoText = prefab.GetComponent<FrameInfoText>();
		frameInfoText.Show(text);

		// Width and height default to -1 and go to SetSize as they are.
		frameInfoText.SetSize(width, height);

		frameInfoText.transform.localPosition = localPosition;
		// Gives the click target the opposite of the frame's offset.
		frameInfoText.onClickNgui.transform.localPosition = -localPosition;
		frameInfoText.onClickNgui.gameObject.SetActive(false);

		frameInfoText.btnAccept.gameObject.SetActive(false);

		return frameInfoText;
	}

	/// <summary>
	/// Returns null when no tutorial has this id.
	/// </summary>
	public TutorialBase GetTutororial(int id)
	{
		TutorialBase data = null;
		for (int i = 0; i < tutorials.Length; i++)
		{
			if (tutorials[i].id == id)
			{
				data = tutorials[i];
				break;
			}
		}

		return data;
	}

	/// <summary>
	/// The name match is case-sensitive; null is returned when nothing matches.
	/// </summary>
	public TutorialBase GetTutororial(string tutorialName)
	{
		TutorialBase data = null;
		for (int i = 0; i < tutorials.Length; i++)
		{
			if (tutorials[i].tuturialName.Equals(tutorialName))
			{
				data = tutorials[i];
				break;
			}
		}

		return data;
	}

	/// <summary>
	/// The collider gets the given width and height with zero depth, and the element sits at its
	/// parent's origin. A depth of -1 keeps the prefab's widget depth.
	/// </summary>
	public GameObject AddLockElem(GameObject parent, int depth = -1, int collWidth = 42, int collHeight = 42)
	{
		GameObject prefab = NGUITools.AddChild(parent, prefabLockElem);
		prefab.SetActive(true);

		BoxCollider boxCollider = prefab.GetComponent<BoxCollider>();
		boxCollider.size = new Vector3(collWidth, collHeight, 0);
		prefab.transform.localPosition = Vector3.zero;

		if (depth != -1)
		{
			prefab.GetComponent<UIWidget>().depth = depth;
		}

		return prefab;
	}

	/// <summary>
	/// The position is in world space, unlike the lock element's local zero. The angle turns the
	/// arrow about Z in degrees.
	/// </summary>
	public GameObject AddPointerArrow(GameObject parent, Vector3 position, float angle = 0)
	{
		GameObject prefab = NGUITools.AddChild(parent, prefabPointerArrow);
		prefab.SetActive(true);
		prefab.transform.position = position;
		prefab.transform.rotation = Quaternion.Euler(0, 0, angle);

		return prefab;
	}

	public GameObject AddPointerHand(GameObject parent, Vector3 position, float angle = 0)
	{
		GameObject prefab = NGUITools.AddChild(parent, prefabPointerHand);
		prefab.SetActive(true);
		prefab.transform.position = position;
		prefab.transform.rotation = Quaternion.Euler(0, 0, angle);

		return prefab;
	}

	public GameObject AddPointerHand3(GameObject parent, Vector3 position, float angle = 0)
	{
		GameObject prefab = NGUITools.AddChild(parent, prefabPointerHand3);
		prefab.SetActive(true);
		prefab.transform.position = position;
		prefab.transform.rotation = Quaternion.Euler(0, 0, angle);

		return prefab;
	}

	/// <summary>
	/// Each callback is wrapped as one-shot, so it runs on the next click and is then dropped;
	/// every call adds one more. Depth keeps the last value set when -1 is passed, since the same
	/// overlay is reused. Alpha is set on every call.
	/// </summary>
	public GameObject ShowBlackOverlay(System.Action onClick = null, int depth = -1, float alpha = 0.5f)
	{
		if(onClick != null)
		{
			EventDelegate eventDelegate = new EventDelegate(onClick.Invoke);
			eventDelegate.oneShot = true;
			blackOverlay.GetComponent<OnClickNGUI>().onClick.Add(eventDelegate);
		}

		if(depth != -1)
		{
			blackOverlay.GetComponent<UIWidget>().depth = depth;
		}

		blackOverlay.GetComponent<UI2DSprite>().alpha = alpha;

		blackOverlay.SetActive(true);

		return blackOverlay;
	}
}
