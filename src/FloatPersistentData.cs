/*
 * Reads and writes one float in an ES2 file under a tag, loading on every get and saving on every
 * set.
 */
using UnityEngine;

public class FloatPersistentData : GenericPersistentData<float>
{
    public FloatPersistentData(string fileName, string tagName) : base (fileName, tagName)
	{
	}

	public override float PersistentData
	{
		get
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return -1;
			}
			// -1 marks both a missing value and a bad setup, so a volume never saved reads as -1
			// rather than 0.
			if (!ES2.Exists(savePath, es2Settings))
			{
				return -1;
			}
			return ES2.Load<float>(savePath, es2Settings);
		}
		set
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return;
			}
			ES2.Save<float>(value, savePath, es2Settings);
		}
	}
}
