// Stand-in for NGUI's UISprite: the sprite name; with no atlas here, the atlas sprite reports the widget's size.
public class UISprite : UIBasicSprite
{
	string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	public UISpriteData GetAtlasSprite()
	{
		return new UISpriteData { width = width, height = height };
	}
}
