/*
 * Shows one counter from SaveData.GameStatistics as a list row. Init must run first, because
 * Update polls the saved counter every frame and re-renders only when it differs from the cached
 * value.
 */
using UnityEngine;
public class GameStatsItem : MonoBehaviour
{
	public GameStatsType statsType;
	public UI2DSprite icon;
	public UILabel labelInfo;
	public UILabel labelValue;
	public int value;
	private PersistenceData persistanceData;
	public GameStatsItem()
	{
	}
	public void Init(PersistenceData persData, GameStatsType statsType, Sprite spIcon, string infoTxt)
	{
		this.persistanceData = persData;
		this.statsType = statsType;
		// Counters are stored at index statsType minus 1, so the type with value 1 reads slot 0.
		int value = this.persistanceData.SaveData.GameStatistics[(int)(statsType - 1)];
		this.labelInfo.text = Localization.Get(infoTxt);
		this.icon.sprite2D = spIcon;
		this.SetValue(value);
	}
	public void SetValue(int value)
	{
		this.value = value;
		// GameTime holds seconds and is shown as zero-padded hours, minutes and seconds. For
		// example, 3725 gives "01:02:05", and hours above 99 print all their digits.
		if(this.statsType == GameStatsType.GameTime)
		{
			int num = value % 60;
			int num2 = value / 60 % 60;
			int num3 = value / 3600;
			string text = (num >= 10) ? num.ToString() : ("0" + num);
			string text2 = (num2 >= 10) ? num2.ToString() : ("0" + num2);
			string text3 = (num3 >= 10) ? num3.ToString() : ("0" + num3);
			this.labelValue.text = string.Concat(new string[]
			{
				text3,
				":",
				text2,
				":",
				text
			});
		}
		else
		{
			this.labelValue.text = value.ToString();
		}
	}
	private void Update()
	{
		int num = this.persistanceData.SaveData.GameStatistics[(int)(this.statsType - 1)];
		if(this.value != num)
		{
			this.SetValue(num);
		}
	}
}
