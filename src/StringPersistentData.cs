/*
 * Reads and writes one string in an ES2 file under a tag, loading on every get and saving on every
 * set.
 */
using UnityEngine;

public class StringPersistentData : GenericPersistentData<string>
{
    public StringPersistentData(string fileName, string tagName) : base (fileName, tagName)
	{
	}

	public override string PersistentData
	{
		get
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return string.Empty;
			}
			// Nothing saved reads as an empty string, which LoadingScreen treats as no language
			// chosen.
			if (!ES2.Exists(savePath, es2Settings))
			{
				return string.Empty;
			}
			return ES2.Load<string>(savePath, es2Settings);
		}
		set
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the keyName before using the data");
				return;
			}
			ES2.Save<string>(value, savePath, es2Settings);
		}
	}
}
