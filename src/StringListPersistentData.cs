/*
 * Reads and writes a List<string> in an ES2 file under a tag, loading on every get and saving on
 * every set.
 */
using System.Collections.Generic;
using UnityEngine;

public class StringListPersistentData : GenericPersistentData<List<string>>
{
    public StringListPersistentData(string fileName, string tagName) : base (fileName, tagName)
	{
	}

	public override List<string> PersistentData
	{
		get
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return null;
			}
			// Null when nothing is saved, unlike StringPersistentData, which returns an empty
			// string.
			if (!ES2.Exists(savePath, es2Settings))
			{
				return null;
			}
            // Edits to the returned list persist only once it is assigned back through the setter.
            return ES2.LoadList<string>(savePath, es2Settings);
		}
		set
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return;
			}
            ES2.Save<string>(value, savePath, es2Settings);
		}
	}
}
