/*
 * Points at the HUD bread counter, shows a message and blocks all HUD colliders and world input
 * until the player accepts it. Accepting restores them, removes the frame and pointer, and saves
 * the tutorial as done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_LittleMoves : TutorialBase
{
	public override void Initialize()
	{
		base.Initialize();
	}

	public override IEnumerator Do_TutorialLogic()
	{
		yield return base.Do_TutorialLogic();

		Transform trans = MonoBehaviourSingleton<MainGUI>.Instance.playerHUD.GetComponent<ContainerPlayer>().TxtBread.transform;
		GameObject pointer = MonoBehaviourSingleton<Holder>.Instance.AddPointerArrow(MonoBehaviourSingleton<Holder>.Instance.overlayLayer,
		                                                                             trans.position, 90 + 45);

		Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.playerHUD, false);

		MonoBehaviourSingleton<InputController>.Instance.enabled = false;

		FrameInfoText frameTextInfo = MonoBehaviourSingleton<Holder>.Instance.AddFrameInfoText(Localization.Get("tutorial_36"),
		                                                                                       MonoBehaviourSingleton<Holder>.Instance.overlayLayer, 
		                                                                                       new Vector3(0, 0, 0), 180, 95);
		
		// The coroutine ends right after registering this callback, so unblocking and saving
		// happen only when accept is clicked; until then the tutorial is not saved as done.
		frameTextInfo.SetOnClickAcceptBtn(true, () =>
		{
			Helpers.SetAllColliders(MonoBehaviourSingleton<MainGUI>.Instance.playerHUD, true);
			
			MonoBehaviourSingleton<InputController>.Instance.enabled = true;

			Destroy(frameTextInfo.gameObject);
			Destroy(pointer);
				
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveTutorial(id, true);
		});
	}

	public override bool IsCompleted()
	{
		return base.IsCompleted();
	}
}
