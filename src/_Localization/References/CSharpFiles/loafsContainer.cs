/*
 * Runs the bread (loaf) panel: the count against MAX_BREAD_COUNT, a countdown from BreadTimer, and
 * buttons to get bread by watching an ad or spending diamonds. Open reads the saved count,
 * restarts the one-second timer coroutine and subscribes to the back button and the ad-watched
 * event; OnClose drops both. Bread changes shown here end in Refresh, which re-reads the count and
 * enables or disables the buttons.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// NGUI component
/// </summary>
public class LoafsContainer : MonoBehaviour
{
	public BreadTimer breadTimer = null;

	public UILabel labelLoafs = null;
	public GameObject maxGo = null;
	public GameObject btnWatchAdGo = null;
	public GameObject btnDiamondsGo = null;
	public UILabel labelTime = null;
	public UILabel labelDiamondCost = null;
	
	/// <summary>
	/// The count currently shown. The timer compares it with the saved count each second to catch
	/// changes made elsewhere.
	/// </summary>
	int breadCount = 5;
	
	
	// Use this for initialization
	void Start () 
	{
	}
	

	/// <summary>
	/// Subscribed only while the panel is open. Adds BREAD_ADD_INTOWN_COUNT bread and redraws the
	/// panel.
	/// </summary>
	private void onAdWatchedLoafs()
	{
		MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(Declarations.BREAD_ADD_INTOWN_COUNT, false);
		Refresh();
	}
	
	#region Public methods
	
	/// <summary>
	/// Open loafs container.
	/// </summary>
	[ContextMenu("Open")]
	public void Open()
	{
		gameObject.SetActive(true);
		
		breadCount = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.breadCount;
		
		// If I don't stop the coroutine - it is triggered after the second call of RefreshWindow
		StopCoroutine("Do_CheckBreadsTime");
		StartCoroutine("Do_CheckBreadsTime");
		
		RefreshWindow(breadCount);
		
		labelDiamondCost.text = Declarations.BREAD_DIAMOND_COST.ToString();
		
		// These subscriptions are removed in OnClose, so each Open should be paired with it.
		HardwareButtonService.AddListener(OnClose);
		ASingleton<AdsManager>.Instance.OnAdWatchedLoafs += onAdWatchedLoafs;
	}

	
	/// <summary>
	/// Close loafs container.
	/// </summary>
	public void OnClose()
	{
		gameObject.SetActive(false);
		ASingleton<AdsManager>.Instance.OnAdWatchedLoafs -= onAdWatchedLoafs;

		HardwareButtonService.RemoveListener(OnClose);
	}
	
	public void Refresh()
	{
		breadCount = MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount();
		RefreshWindow(breadCount);
	}
	
	#endregion
	
	#region Private methods
	
	/// <summary>
	/// Update breads container
	/// </summary>
	private void RefreshWindow(int breadsCnt)
	{
		labelLoafs.text = Localization.Get("baker_loafs") + " " + breadsCnt + "/" + Declarations.MAX_BREAD_COUNT;
		// At or above MAX_BREAD_COUNT, the max marker shows and both buttons are disabled.
		if (breadsCnt >= Declarations.MAX_BREAD_COUNT)
		{
			maxGo.SetActive(true);
			Helpers.SetButton(btnWatchAdGo.GetComponent<UIButton>(), false);
			Helpers.SetButton(btnDiamondsGo.GetComponent<UIButton>(), false);
		}
		else
		{
			maxGo.SetActive(false);
			
			Helpers.SetButton(btnWatchAdGo.GetComponent<UIButton>(), true);
			Helpers.SetButton(btnDiamondsGo.GetComponent<UIButton>(), true);
		}
	}


	/// <summary>
	/// Updates breads count every second.
	/// </summary>
	IEnumerator Do_CheckBreadsTime()
	{
		// Zero-pads each part, so 1 h 5 min 9 s shows as 01:05:09. It shows 00:00:00 when the
		// seconds part is negative or bread is at the maximum. The loop runs until the object is
		// deactivated or Open restarts it.
		string hours 	= "00";
		string minutes 	= "00";
		string seconds 	= "00";
		
		string timerStr = hours + ":" + minutes + ":" + seconds; 
		
		TimeSpan spanLeft = breadTimer.GetSpanLeft();

		while (true)
		{
			
			hours 	= spanLeft.Hours   < 10	? "0" + spanLeft.Hours.ToString() 	: spanLeft.Hours.ToString();
			minutes = spanLeft.Minutes < 10 ? "0" + spanLeft.Minutes.ToString() : spanLeft.Minutes.ToString();
			seconds	= spanLeft.Seconds < 10	? "0" + spanLeft.Seconds.ToString() : spanLeft.Seconds.ToString();
			
			if (spanLeft.Seconds >= 0 && breadCount < Declarations.MAX_BREAD_COUNT)
			{
				timerStr = hours + ":" + minutes + ":" + seconds;
			}
			else
			{
				hours 	= "00";
				minutes = "00";
				seconds = "00";	
				
				timerStr = hours + ":" + minutes + ":" + seconds;
			}
			
			labelTime.text = timerStr;

			// A saved count that differs from the one shown triggers Refresh.
			if (breadCount != MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount())
			{
				Refresh();
			}
			
			yield return new WaitForSeconds(1.0f);
			
			spanLeft = breadTimer.GetSpanLeft();
		}
	}
	
	#endregion 
	
	/// <summary>
	/// Does nothing at the maximum. Without internet, or if AdsManager.Show returns false, a popup
	/// opens. Otherwise the bread arrives later through onAdWatchedLoafs.
	/// </summary>
	public void OnWatchAd()
    {
		if (MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount() >= Declarations.MAX_BREAD_COUNT)
			return;
		
		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		if(!iOSBasicPlugin.IsInternet())
		{
			MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg.Open("NoInternetConnection");
			
		} else
		{
			
	        bool res = ASingleton<AdsManager>.Instance.Show(AdsManager.ADS_TYPE.AT_LOAFS_BAKER);
	        if(!res)
			{
				MonoBehaviourSingleton<Holder>.Instance.containerPopupMsg.Open("NoAdsAvailable");
			}
		}
    }
    
	public void OnUseDiamonds()
    {
		if (MonoBehaviourSingleton<PersistenceData>.Instance.GetBreadCount() >= Declarations.MAX_BREAD_COUNT)
			return;

		MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();
		int diamonds = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds;
		
		
		// Deducts the cost, adds it to the lifetime spent total, grants bread and logs the spend
		// with the new total.
		if (diamonds >= Declarations.BREAD_DIAMOND_COST)
		{//can buy a loaf
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.StatsDiamonds -= Declarations.BREAD_DIAMOND_COST;
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal += Declarations.BREAD_DIAMOND_COST;
            MonoBehaviourSingleton<SndManager>.Instance.PlayPayDiamonds();
			MonoBehaviourSingleton<PersistenceData>.Instance.AddBread(Declarations.BREAD_ADD_INTOWN_COUNT, false);

            ASingleton<FlurryLogic>.Instance.LogDiamondsSpent(DiamondsSpentPlaceType.BuyBread, Declarations.BREAD_DIAMOND_COST, MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.PlyStats.DiamondsSpentTotal);
			
			Refresh();
		}
		else
		{
            // With too few diamonds, the diamond shop opens with this method passed as its
            // callback.
            MonoBehaviourSingleton<Holder>.Instance.shopDiamondsPopup.Open(OnUseDiamonds);
		}
    }
    
}
