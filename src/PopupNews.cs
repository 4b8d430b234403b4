/*
 * Fills the news popup from metadata on Start, picking the body text by the saved language, and
 * closes it on Escape except during the first play.
 */
using UnityEngine;

public class PopupNews : MonoBehaviour, IClosable
{
    [SerializeField] private UILabel _labelBody;
    [SerializeField] private UILabel _labelVersion;
    
    private void Start() {
        var news = LocalGameData.MetaData.GameNewsMetadata;

        // An empty or missing version falls back to a fixed default label.
        _labelVersion.text = string.IsNullOrEmpty(news.Version) ? "v 1.0" : news.Version;

        if(news.Descriptions != null) {
            // The first description is saved whatever language is chosen.
            LocalSaveData.LocalData.NewsDescription = news.Descriptions[0];

            // Descriptions are indexed by language: 0 English, 1 Portuguese-BR, 2 Espanol-ES, 3
            // Russian, 4 German; any other language uses index 0.
            switch (LocalSaveData.LocalData.ChosenLanguage) {
                case "English":
                    _labelBody.text = news.Descriptions[0];
                    break;
                case "Portuguese-BR":
                    _labelBody.text = news.Descriptions[1];
                    break;
                case "Espanol-ES":
                    _labelBody.text = news.Descriptions[2];
                    break;
                case "Russian":
                    _labelBody.text = news.Descriptions[3];
                    break;
                case "German":
                    _labelBody.text = news.Descriptions[4];
                    break;
                default:
                    _labelBody.text = news.Descriptions[0];
                    break;
            }
        }
        else {
            // With no descriptions at all, a localized no-news text is shown instead.
            _labelBody.text = LocalizationManager.GetKeys(LangKeys.NoNews);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !LocalGameData.GeneralData.FirstPlay)
        {
            ClosePopup();
        }
    }

    #region CALLBACKS
    public void ClosePopup()
    {
        Modals.ClosePopup(gameObject);
    }
    #endregion CALLBACKS
}
