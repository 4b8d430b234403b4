// Stand-in for NGUI's UIButtonColor: UIButton's base (no colour states here).
public class UIButtonColor : UIWidgetContainer
{
}
