/*
 * Reads and writes one long in an ES2 file under a tag, loading on every get and saving on every
 * set.
 */
using UnityEngine;

public class LongPersistentData : GenericPersistentData<long>
{
    public LongPersistentData(string fileName, string tagName) : base (fileName, tagName)
	{
	}

	public override long PersistentData
	{
		get
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return -1L;
			}
			// -1 marks a missing value, so a stored -1 and nothing saved look the same.
			if (!ES2.Exists(savePath, es2Settings))
			{
				return -1L;
			}
			return ES2.Load<long>(savePath, es2Settings);
		}
		set
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return;
			}
			ES2.Save<long>(value, savePath, es2Settings);
		}
	}
}
