/*
 * Reads and writes one DateTime in an ES2 file under a tag, loading on every get and saving on
 * every set.
 */
using UnityEngine;

public class DateTimePersistentData : GenericPersistentData<System.DateTime>
{
    public DateTimePersistentData(string fileName, string tagName) : base (fileName, tagName)
	{
	}

	public override System.DateTime PersistentData
	{
		get
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return System.DateTime.MinValue;
			}
			// DateTime.MinValue comes back when nothing is saved, so an unset time compares
			// earlier than every stored one.
			if (!ES2.Exists(savePath, es2Settings))
			{
				return System.DateTime.MinValue;
			}
			return ES2.Load<System.DateTime>(savePath, es2Settings);
		}
		set
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return;
			}
			ES2.Save<System.DateTime>(value, savePath, es2Settings);
		}
	}
}
