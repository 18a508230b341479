// Stands in for NGUI's UILabel: a widget showing a text.
public class UILabel : UIWidget
{
	string mText = "";

	public string text
	{
		get => mText;
		set => mText = value ?? "";
	}
}
