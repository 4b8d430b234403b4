/*
 * Base for the typed wrappers, fixing once the file path and tagged ES2 settings that their loads
 * and saves use.
 */
using UnityEngine;

public abstract class GenericPersistentData<T>
{
	protected ES2Settings   es2Settings;
	public    abstract      T PersistentData { get; set; }

	protected string fileName = string.Empty;
	protected string tagName  = string.Empty;
	protected string savePath = string.Empty;

	protected GenericPersistentData (string fileName, string tagName)
	{
		this.fileName = fileName;
		this.tagName = tagName;
		// Wrappers given the same fileName share one file; their tags keep the entries apart.
		this.savePath = Application.persistentDataPath + "/" + this.fileName;
		this.es2Settings = new ES2Settings(savePath);
		this.es2Settings.tag = this.tagName;
	}
}
