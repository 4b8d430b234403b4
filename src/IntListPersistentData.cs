/*
 * Reads and writes a List<int> in an ES2 file under a tag, loading on every get and saving on
 * every set.
 */
using System.Collections.Generic;
using UnityEngine;

public class IntListPersistentData : GenericPersistentData<List<int>>
{
    public IntListPersistentData(string fileName, string tagName) : base (fileName, tagName)
	{
	}

	public override List<int> PersistentData
	{
		get
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return null;
			}
			if (!ES2.Exists(savePath, es2Settings))
			{
				return null;
			}
			// Edits to a list returned here reach disk only when the list is assigned back through
			// the setter, as LocalData.ClearNewCards does.
			return ES2.LoadList<int>(savePath, es2Settings);
		}
		set
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return;
			}
			ES2.Save<int> (value, savePath, es2Settings);
		}
	}
}
