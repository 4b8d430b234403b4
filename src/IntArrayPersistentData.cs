/*
 * Reads and writes an int array in an ES2 file under a tag, loading on every get and saving the
 * whole array on every set.
 */
using UnityEngine;

public class IntArrayPersistentData : GenericPersistentData<int[]>
{
    public IntArrayPersistentData(string fileName, string tagName) : base (fileName, tagName)
	{
	}

	public override int[] PersistentData
	{
		get
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return null;
			}
			// Returns null when nothing is saved, so callers must check before reading Length.
			if (!ES2.Exists(savePath, es2Settings))
			{
				return null;
			}
			return ES2.LoadArray<int>(savePath, es2Settings);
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
