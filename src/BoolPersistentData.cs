/*
 * Reads and writes one bool in an ES2 file under a tag, going to disk on every get and set with
 * nothing cached in memory.
 */
using UnityEngine;

public class BoolPersistentData : GenericPersistentData<bool>
{
    public BoolPersistentData(string fileName, string tagName) : base(fileName, tagName)
	{
	}

	public override bool PersistentData
	{
		get
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return false;
			}
			// Nothing saved yet reads as false, so an unset flag and one saved as false look
			// alike.
			if (!ES2.Exists(savePath, es2Settings))
			{
				return false;
			}
			return ES2.Load<bool>(savePath, es2Settings);
		}
		set
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return;
			}
			ES2.Save<bool>(value, savePath, es2Settings);
		}
	}
}
