/*
 * Holds one shared instance of each backend data model in public static fields, created when the
 * class is first used and then read and written across the app; LoadingScreen, for one, reads
 * GeneralData.FirstPlay and MetaData.GameVersion here.
 */
using Game.Backend.DataModels;

public static class LocalGameData
{
	/// <summary>
	/// Fields are writable, so assigning a new instance replaces it for every later reader.
	/// </summary>
	public static MetaData          MetaData            = new MetaData();
	public static VirtualGoodsData  VirtualGoodsData    = new VirtualGoodsData();
	public static GeneralData       GeneralData         = new GeneralData();
	public static BlacksmithData    BlacksmithData      = new BlacksmithData();
	public static CaravanData       CaravanData         = new CaravanData();
	public static CurrencyData      CurrencyData        = new CurrencyData();
	public static DeckData          DeckData            = new DeckData();
	public static GameOptionsData   GameOptionsData     = new GameOptionsData();
	public static HeroData          HeroData            = new HeroData();
	public static PersonalData      PersonalData        = new PersonalData();
	public static RankingData       RankingData         = new RankingData();
	public static AchievementsData  AchievementsData    = new AchievementsData();
	public static LocalizationData  LocalizationData    = new LocalizationData();
	public static StoreData         StoreData           = new StoreData();
	public static SpecialEventData  SpecialEventData    = new SpecialEventData();
}
