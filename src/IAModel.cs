/*
 * Picks the AI's team setup when it awakes. It chooses one configuration at random and builds a
 * six-hero team from the first six heroListID entries, so every configuration needs at least six
 * IDs. IAController later reads randomConfiguration to instantiate the matching deck.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAModel : MonoBehaviour
{
    public int IACardLevel;
    public int IAHeroLevel;

    public List<Hero> heroTeam;

    public Transform[] cardSlots;

    public IATeam[] configuration;

    public string[] playerName;

    [System.Serializable]
    public class IATeam
    {
        public Faction faction;
        public int[] heroListID;
        public GameObject[] deck;
    }

    [HideInInspector]
    public int randomConfiguration;

    private void Awake()
    {
        randomConfiguration = Random.Range(0, configuration.Length);

        List<Hero> heroes = new List<Hero>();

        for (int i = 0; i < 6; i++)
        {
            Hero hero = new Hero();
            hero.HeroID = configuration[randomConfiguration].heroListID[i];
            heroes.Add(hero);
        }

        heroTeam = heroes;
    }
}
