// Stand-in for NGUI's UILabel: the text, kept as state (colour comes from UIWidget).
public class UILabel : UIWidget
{
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public void MarkAsChanged() { }
}
