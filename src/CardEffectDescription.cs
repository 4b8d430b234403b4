/*
 * Fills one card effect row: it sets the icon sprite at a fixed height, localizes the title,
 * builds the tooltip key from the title and formats the value.
 */
using UnityEngine;

public class CardEffectDescription : MonoBehaviour
{

    [SerializeField] private UISprite effectIconSprite;

    [SerializeField] private ButtonShowTooltip effectTooltip;

    [SerializeField] private UILabel effectTitle;

    [SerializeField] private UILabel effectValue;

    public void SetEffectDescription(string iconName,
                                     string effectTitle, float effectValue,
                                     string conditionText)
    {
        effectIconSprite.spriteName = iconName;
        //Fixed logo sizes
        int _width = effectIconSprite.GetAtlasSprite().width;
        // Height is fixed at 118 and width follows the atlas sprite's aspect, so a 200x100 sprite
        // becomes 236x118.
        int _height = 118;

        float _textureRatio = (float)_width / effectIconSprite.GetAtlasSprite().height;
        effectIconSprite.SetDimensions(Mathf.RoundToInt(_height * _textureRatio), _height);
        this.effectTitle.text = Localization.Get(effectTitle);

        effectTooltip.tagText = "TooltipCard" + effectTitle;

        // Truncates down to one decimal: 2.37 becomes 2.3, but -1.25 becomes -1.3 because Floor
        // rounds toward negative infinity.
        float newValue = Mathf.Floor(effectValue * 10) / 10;

        // A zero value hides the number: with condition text only the localized condition shows,
        // otherwise a dash.
        if (!string.IsNullOrEmpty(conditionText))
            this.effectValue.text = (newValue != 0) ?
                string.Format("{0} {1}", newValue, Localization.Get(conditionText)) :
                Localization.Get(conditionText);
        else
            this.effectValue.text = (newValue != 0) ?
                                    newValue.ToString() : "-";
    }

}
