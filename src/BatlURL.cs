/*
 * Holds fixed game-wide data as static members: the platform store address, two version bytes,
 * product identifiers with fallback price labels, hero prices and sprite name tables. Only the
 * store address is computed, and it is chosen from Application.platform on every call.
 */
using UnityEngine;
using com.zaltelio.standards;

public static class BatlURL
{
    /// <summary>
    /// Returns a market link on Android, an App Store link on iOS and an empty string everywhere
    /// else, including the editor, so callers must handle the empty case.
    /// </summary>
    public static string GetStoreURL()
    {
        if (Application.platform == RuntimePlatform.Android)        
            return "market://details?id=com.zaltelio.batlgame";
        else if (Application.platform == RuntimePlatform.IPhonePlayer)        
            return "https://itunes.apple.com/app/battle-kingdom-royal-heroes/id1183056158?ls=1&mt=8";
        else
            return string.Empty;
    }
    /// <summary>
    /// Both version bytes are static but not readonly, so other code can change them at run time.
    /// </summary>
    public static byte photonGameVersion = 33;
    public static byte gameSparksVersion = 69;

    public static readonly string androidKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    /// <summary>
    /// Holds 11 labels, the same count as the combo and diamond identifiers in iapProducts; the
    /// three starter pack identifiers have their own three labels below.
    /// </summary>
    public static readonly string[] defaultPrices = new string[]{"$ 0.99", "$ 4.99", "$ 9.99", "$ 19.99", "$ 49.99", "$ 99.99", "$ 0.99", "$ 2.99", "$ 5.99", "$ 14.99", "$ 19.99"};
    public static readonly string[] starterPackDefaultPrices = new string[] { "$ 2.99", "$ 4.99", "$ 19.00" };
    public static readonly string[] iapProducts = new string[] { "com.batlgame.combopack1", "com.batlgame.combopack2", "com.batlgame.combopack3", "com.batlgame.combopack4", "com.batlgame.combopack5", "com.batlgame.diamondpack1", "com.batlgame.diamondpack2", "com.batlgame.diamondpack3", "com.batlgame.diamondpack4", "com.batlgame.diamondpack5", "com.batlgame.diamondpack6", "com.batlgame.starterpack1", "com.batlgame.starterpack2", "com.batlgame.starterpack3" };
    public static readonly int priceCommonHero = 100;
	public static readonly int priceRareHero = 250;
	public static readonly int priceUltraRareHero = 500;
	public static readonly int priceLegendaryHero = 2000;

    public static readonly string[] cardEffectSpriteNames = new string[] { "none", "icon_veneno", "icon_gelo", "icon_fogo", "icon_tonto", "icon_resistencia", "icon_bloqueio", "icon_cura", "icon_dano1", "icon_dano2", "icon_dano3", "icon_dano4", "icon_mais-dano", "icon_critico", "icon_equipamentos", "icon_agilidade", "icon_clock" };
    public static readonly string[] factionSpriteNames = new string[] { "faction_yellow", "faction_red", "faction_green", "faction_purple", "faction_blue", "faction_neutral" };
}
