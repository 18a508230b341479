/*
 * After a dungeon, decides whether to offer the Facebook reward or ask for a rating, and handles
 * the buttons in that popup. OpenPopup counts dungeon results in RateFBCounter. Once there have
 * been five and the last result is 1, it opens one prompt and resets the counter. Each button
 * saves its choice to PlyStats so later calls to OpenPopup respect it.
 */
using UnityEngine;

public class RateFacebookPopup : MonoBehaviour
{
	public GameObject MenuRateus;
	public GameObject MenuFacebook;

	public UILabel TxtFacebookPrize;

	public bool OpenPopup()
	{
		bool open = false;

        // Without internet it returns at once, before lastDungeonState is cleared.
        if (iOSBasicPlugin.IsInternet() == false)
        {
            return false;
        }

        // A lastDungeonState of 0 means there is no new result to count.
        if (GameManager.Instance.lastDungeonState != 0)
		{
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.RateFBCounter += 1;

            if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.RateFBCounter >= 5 && GameManager.Instance.lastDungeonState == 1)
            {
                // pfb means the Facebook reward is still unclaimed. prusaus means the rating
                // answer is still "later" (0).
                bool pfb = !MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.FBPrize;
				bool prusaus = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.RateStatus == 0;

				// When both prompts are possible, the rating prompt is shown first.
				if (pfb && prusaus)
				{
					pfb = false;
					prusaus = true;
				}

				if (pfb)
				{
					open = true;

					MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.RateFBCounter = 0;

					OpenFacebook();
				}
				else if (prusaus)
				{
					open = true;

					OpenRateus();
					
					// The counter is reset only when a prompt opens. Otherwise it keeps growing
					// past 5 and is checked again after the next result with state 1.
					MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.RateFBCounter = 0;
				}
            }
            MonoBehaviourSingleton<PersistenceData>.Instance.Save();
        }

        // Clearing the state means each dungeon result is counted once.
        GameManager.Instance.lastDungeonState = 0;

        return open;

    }

    public void OpenRateus()
    {
        gameObject.SetActive(true);
        MenuRateus.SetActive(true);
    }

	public void OpenFacebook()
	{
		gameObject.SetActive(true);
		// The label shows the diamond reward, FB_PRICE, followed by the localized "free".
		TxtFacebookPrize.text = Declarations.FB_PRICE.ToString() + " " + Localization.Get("free");
		MenuFacebook.SetActive(true);
	}

	public void ClickClose()
	{
		gameObject.SetActive(false);
		MenuRateus.SetActive(false);
		MenuFacebook.SetActive(false);
	}

	public void ClickFacebook()
	{
		// The prize is granted only after the tap, and FBPrize stops the offer from coming back.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.FBPrize = true;
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds += Declarations.FB_PRICE;
        MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal += Declarations.FB_PRICE;

        ASingleton<FlurryLogic>.Instance.LogDiamondsGet(DiamondsGetPlaceType.Facebook, Declarations.FB_PRICE, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsGetTotal);

        MonoBehaviourSingleton<PersistenceData>.Instance.Save();

		ClickClose();

		Application.OpenURL("https://www.facebook.com/renridexstudio/");
	}

	public void ClickNo()
	{
		// -1 means "no", and the rating prompt is not shown again, because OpenPopup asks only
		// when the value is 0.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.RateStatus = -1;
		MonoBehaviourSingleton<PersistenceData>.Instance.Save();

		ClickClose();
	}

	public void ClickLater()
	{
		// 0 keeps the rating prompt eligible for a later dungeon.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.RateStatus = 0;
		MonoBehaviourSingleton<PersistenceData>.Instance.Save();

		ClickClose();
	}
	
	public void ClickYes()
	{
		// 1 means "yes". The store page opens after the popup closes.
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.RateStatus = 1;
		MonoBehaviourSingleton<PersistenceData>.Instance.Save();

		ClickClose();

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.renridex.darkesthunters");
    }
}
