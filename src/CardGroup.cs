/// <summary>
/// A key with the cards grouped under it.
/// </summary>
public class CardGroup<TKey, TValue>
{
	public CardGroup(TKey key, TValue cardsList)
	{
		Key = key;
		CardsList = cardsList;
	}

	public TKey Key { get; private set; }

	public TValue CardsList { get; private set; }
}
