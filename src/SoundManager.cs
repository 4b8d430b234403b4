using UnityEngine;
using com.zaltelio.standards;

/// <summary>
/// Music and sound effects, switched on and off through the saved volumes (0 is off; unsaved
/// counts as on). There is no audio device here, so the Play calls play nothing.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	public bool IsMusicActive
	{
		get { return LocalSaveData.LocalData.MusicVolume != 0; }
	}

	public bool IsSFXActive
	{
		get { return LocalSaveData.LocalData.SfxVolume != 0; }
	}

	public void ToggleMusic()
	{
		LocalSaveData.LocalData.MusicVolume = IsMusicActive ? 0 : 1;
	}

	public void ToggleSFX()
	{
		LocalSaveData.LocalData.SfxVolume = IsSFXActive ? 0 : 1;
	}

	public void PlaySound(AudioClip clip, float volume)
	{
	}

	public void PlayCardSounds(int rarity, float volume)
	{
	}

	public void PlayCoinSound(float volume)
	{
	}

	public void PlayMusic()
	{
	}

	public void PlayBattleOpening()
	{
	}

	public void PlayOvertime()
	{
	}

	public void PlayVictoryMusic()
	{
	}

	public void PlayDefeatMusic()
	{
	}
}
