/*
 * Reads and writes one int in an ES2 file under a tag, loading on every get and saving on every
 * set.
 */
using UnityEngine;

public class IntPersistentData : GenericPersistentData<int>
{
    public IntPersistentData(string fileName, string tagName) : base (fileName, tagName)
	{
	}

	public override int PersistentData
	{
		get
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return -1;
			}
			// -1 marks a missing value, so a stored -1 and nothing saved look the same;
			// TutorialData.TutorialPart maps it to 0.
			if (!ES2.Exists(savePath, es2Settings))
			{
				return -1;
			}
			return ES2.Load<int>(savePath, es2Settings);
		}
		set
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(tagName))
			{
				Debug.LogError("You should call the constructor and specify the tagName before using the data");
				return;
			}
			ES2.Save<int>(value, savePath, es2Settings);
		}
	}
}
