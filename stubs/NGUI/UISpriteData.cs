// Stand-in for NGUI's UISpriteData: an atlas sprite's size.
public class UISpriteData
{
	public int width;
	public int height;
}
