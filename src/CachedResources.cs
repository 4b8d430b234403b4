using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The card prefabs ("Cards/Card{id}") and hero prefabs ("Heroes/Hero{id}") from Resources, loaded
/// once and keyed by id. Ids run from 1 up to the first id that has no prefab.
/// </summary>
public static class CachedResources
{
	private static Dictionary<int, CardModel> _cards;
	private static Dictionary<int, HeroStats> _heroes;

	public static Dictionary<int, CardModel> GetCachedCards()
	{
		if (!IsLoaded(_cards))
			_cards = Load<CardModel>("Cards/Card");
		return _cards;
	}

	public static Dictionary<int, HeroStats> GetCachedHeroes()
	{
		if (!IsLoaded(_heroes))
			_heroes = Load<HeroStats>("Heroes/Hero");
		return _heroes;
	}

	/// <summary>
	/// A destroyed prefab compares equal to null, so a cache holding one is loaded again.
	/// </summary>
	private static bool IsLoaded<T>(Dictionary<int, T> cache) where T : Component
	{
		return cache != null && cache.Count > 0 && cache[1] != null;
	}

	private static Dictionary<int, T> Load<T>(string pathPrefix) where T : Component
	{
		var loaded = new Dictionary<int, T>();
		for (int id = 1; ; id++)
		{
			var prefab = Resources.Load<GameObject>(pathPrefix + id);
			if (prefab == null)
				return loaded;
			loaded.Add(id, prefab.GetComponent<T>());
		}
	}
}
