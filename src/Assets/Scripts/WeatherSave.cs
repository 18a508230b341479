/// <summary>
/// Serializable save data holding one round count, six by default.
/// </summary>
[System.Serializable]
public class WeatherSave
{
	public int roundsToBreak = 6;
}
