using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The card prefabs ("Cards/Card{id}") and hero prefabs ("Heroes/Hero{id}") from Resources, loaded
/// once and keyed by the id in their names, in id order (the caravan's chest is hero 999).
/// </summary>
public static class CachedResources
{
	private static Dictionary<int, CardModel> _cards;
	private static Dictionary<int, HeroStats> _heroes;

	public static Dictionary<int, CardModel> GetCachedCards()
	{
		if (!IsLoaded(_cards))
			_cards = Load<CardModel>("Cards", "Card");
		return _cards;
	}

	public static Dictionary<int, HeroStats> GetCachedHeroes()
	{
		if (!IsLoaded(_heroes))
			_heroes = Load<HeroStats>("Heroes", "Hero");
		return _heroes;
	}

	/// <summary>
	/// A destroyed prefab compares equal to null, so a cache holding one is loaded again.
	/// </summary>
	private static bool IsLoaded<T>(Dictionary<int, T> cache) where T : Component
	{
		return cache != null && cache.Count > 0 && cache[1] != null;
	}

	private static Dictionary<int, T> Load<T>(string folder, string namePrefix) where T : Component
	{
		System.Func<GameObject, int> id = prefab => int.Parse(prefab.name.Substring(namePrefix.Length));
		return Resources.LoadAll<GameObject>(folder).OrderBy(id).ToDictionary(id, prefab => prefab.GetComponent<T>());
	}
}
