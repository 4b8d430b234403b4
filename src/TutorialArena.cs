using System;

/// <summary>
/// Tutorial battle settings: the card ids dealt in the tutorial arena.
/// </summary>
[Serializable]
public class TutorialArena
{
	public int[] initialCards = new int[0];
}
