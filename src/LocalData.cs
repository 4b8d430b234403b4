/*
 * Groups the player's device-local settings and timestamps, each a typed wrapper stored under its
 * own tag in LocalSave.bytes. Nothing is cached: each property reads or writes the file through
 * its wrapper, so every get goes to disk and a value set elsewhere shows up on the next get.
 * LoadingScreen writes the first-launch defaults and the language through it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalData
{
	/// <summary>
	/// Every field below shares this one file; each tag names a separate entry, so tags must stay
	/// unique within it.
	/// </summary>
	const string fileName = "LocalSave.bytes";

	/// <summary>
	/// The tag string, not the field name, is the key on disk, e.g. hasFirstAccess is stored as
	/// "isFirstAccess", so renaming a tag orphans values already saved.
	/// </summary>
	DateTimePersistentData  firstAccessTime                 = new DateTimePersistentData(fileName, "firstAccessTime");
	BoolPersistentData      hasShownRate                    = new BoolPersistentData(fileName, "hasShownRate");
	BoolPersistentData      hasFirstAccess                  = new BoolPersistentData(fileName, "isFirstAccess");
	BoolPersistentData      canSaveBattery                  = new BoolPersistentData(fileName, "Battery");
	BoolPersistentData      canNotify                       = new BoolPersistentData(fileName, "Notification");
	BoolPersistentData      canShowShadows                  = new BoolPersistentData(fileName, "canShowShadows");
	StringPersistentData    chosenLanguage                  = new StringPersistentData(fileName, "Language");
	FloatPersistentData     sfxVolume                       = new FloatPersistentData(fileName, "SfxVolume");
	FloatPersistentData     musicVolume                     = new FloatPersistentData(fileName, "MusicVolume");
	DateTimePersistentData  videoRewardTime                 = new DateTimePersistentData(fileName, "videoRewardTime");
	DateTimePersistentData  rewardDateTime                  = new DateTimePersistentData(fileName, "rewardDateTime");
	DateTimePersistentData  comboGeneratedTime              = new DateTimePersistentData(fileName, "comboGeneratedTime");
	BoolPersistentData      isComboPackAvailable            = new BoolPersistentData(fileName, "isComboPackAvailable");
	IntPersistentData       comboPack                       = new IntPersistentData(fileName, "comboPack");
	BoolPersistentData      canShowPromoAlert               = new BoolPersistentData(fileName, "canShowPromoAlert");
	DateTimePersistentData  starterPackLastShownTime        = new DateTimePersistentData(fileName, "starterPackLastShownTime");
    DateTimePersistentData  caravanLastRefreshedTime        = new DateTimePersistentData(fileName, "caravanLastRefreshedTime");
    IntListPersistentData   newCardsID                      = new IntListPersistentData(fileName, "recentCardsID");
	DateTimePersistentData  _newsDate                       = new DateTimePersistentData(fileName, "_newsDate");
	StringPersistentData    _newsDescription                = new StringPersistentData(fileName, "_newsDescription");
	IntPersistentData       _localizationVersion            = new IntPersistentData(fileName, "_localizationVersion");
    StringPersistentData    _deviceId                       = new StringPersistentData(fileName, "_deviceId");

	public LocalData ()
	{

	}

	/// <summary>
	/// Reads the file up to three times, empties the loaded list and saves it back; nothing is
	/// written when the list is missing or already empty.
	/// </summary>
	public void ClearNewCards () {
		if (newCardsID.PersistentData != null && newCardsID.PersistentData.Count > 0) {
			var cards = newCardsID.PersistentData;
			cards.Clear ();
			newCardsID.PersistentData = cards;
		}
	}

	/// <summary>
	/// Unset values read as false, -1, an empty string or DateTime.MinValue depending on the
	/// wrapper type.
	/// </summary>
	public bool HasFirstAccess
	{
		get { return hasFirstAccess.PersistentData; }
		set { hasFirstAccess.PersistentData = value; }
	}
	/// <summary>
	/// CanSaveBattery and CanShowShadows are first written by LoadingScreen.CheckSystem on first
	/// launch.
	/// </summary>
	public bool CanSaveBattery
	{
		get { return canSaveBattery.PersistentData; }
		set { canSaveBattery.PersistentData = value; }
	}

	public bool CanNotify
	{
		get { return canNotify.PersistentData; }
		set { canNotify.PersistentData = value; }
	}

	public bool CanShowShadows
	{
		get { return canShowShadows.PersistentData; }
		set { canShowShadows.PersistentData = value; }
	}

	/// <summary>
	/// Empty until saved; LoadingScreen picks a language from the device while it is empty.
	/// </summary>
	public string ChosenLanguage
	{
		get { return chosenLanguage.PersistentData; }
		set { chosenLanguage.PersistentData = value; }
	}

	/// <summary>
	/// Reads -1 until LoadingScreen's first-launch setup stores 1.
	/// </summary>
	public float SfxVolume
	{
		get { return sfxVolume.PersistentData; }
		set { sfxVolume.PersistentData = value; }
	}

	public float MusicVolume
	{
		get { return musicVolume.PersistentData; }
		set { musicVolume.PersistentData = value; }
	}

	public DateTime VideoRewardTime
	{
		get { return videoRewardTime.PersistentData; }
		set { videoRewardTime.PersistentData = value; }
	}

	public DateTime RewardDateTime
	{
		get { return rewardDateTime.PersistentData; }
		set { rewardDateTime.PersistentData = value; }
	}

	public bool CanShowPromoAlert {
		get { return canShowPromoAlert.PersistentData; }
		set { canShowPromoAlert.PersistentData = value; }
	}

	public DateTime CaravanLastRefreshedTime {
		get { return caravanLastRefreshedTime.PersistentData; }
		set { caravanLastRefreshedTime.PersistentData = value; }
	}

	/// <summary>
	/// Creates and saves an empty list when none exists, then loads again, so the caller gets a
	/// list it must assign back through the setter for edits to persist.
	/// </summary>
	public List<int> NewCardsID {
		get { 
			if (newCardsID.PersistentData == null)
			{
				newCardsID.PersistentData = new List<int>();
			}
			return newCardsID.PersistentData; 
		}
		set { newCardsID.PersistentData = value; }
	}

	public DateTime ComboGeneratedTime {
		get { return comboGeneratedTime.PersistentData; }
		set { comboGeneratedTime.PersistentData = value; }
	}

	public bool IsComboPackAvailable {
		get { return isComboPackAvailable.PersistentData; }
		set { isComboPackAvailable.PersistentData = value; }
	}

	/// <summary>
	/// -1 when no combo pack has been saved.
	/// </summary>
	public int ComboPack {
		get { return comboPack.PersistentData; }
		set { comboPack.PersistentData = value; }
	}
		
	public DateTime NewsDate {
		get { return _newsDate.PersistentData; }
		set {
			_newsDate.PersistentData = value;
		}
	}

	public string NewsDescription {
		get { return _newsDescription.PersistentData; }
		set {
			_newsDescription.PersistentData = value;
		}
	}

	/// <summary>
	/// -1 until a localisation version is saved, which is below any non-negative version number.
	/// </summary>
	public int LocalizationVersion {
		get { return _localizationVersion.PersistentData; }
		set {
			_localizationVersion.PersistentData = value;
		}
	}

	public DateTime FirstAccessTime
	{
		get { return firstAccessTime.PersistentData; }
		set { firstAccessTime.PersistentData = value; }
	}

	public DateTime StarterPackLastShownTime
	{
		get { return starterPackLastShownTime.PersistentData; }
		set { starterPackLastShownTime.PersistentData = value; }
	}
        
	public bool HasShownRate
	{
		get { return hasShownRate.PersistentData; }
		set { hasShownRate.PersistentData = value; }
	}

    /// <summary>
    /// Empty string until an id is saved.
    /// </summary>
    public string DeviceId
    {
        get { return _deviceId.PersistentData; }
        set { _deviceId.PersistentData = value; }
    }
}
