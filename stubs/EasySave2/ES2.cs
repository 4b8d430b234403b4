// Stand-in for Easy Save 2: a small working replacement keeping each file as JSON (tag -> value) under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public class ES2Settings
{
	public string tag;
	internal string path;

	public ES2Settings(string identifier)
	{
		ES2.Parse(identifier, out path, out tag);
	}
}

public class ES2
{
	public static bool Exists(string identifier, ES2Settings settings)
	{
		string path, tag;
		Locate(identifier, settings, out path, out tag);
		return File.Exists(path) && Read(path).ContainsKey(tag);
	}

	public static T Load<T>(string identifier, ES2Settings settings)
	{
		string path, tag;
		Locate(identifier, settings, out path, out tag);
		JsonNode node;
		if (!File.Exists(path) || !Read(path).TryGetPropertyValue(tag, out node))
			throw new IOException("ES2: no tag \"" + tag + "\" in " + path);
		return node == null ? default(T) : node.Deserialize<T>();
	}

	public static T[] LoadArray<T>(string identifier, ES2Settings settings) { return Load<T[]>(identifier, settings); }
	public static List<T> LoadList<T>(string identifier, ES2Settings settings) { return Load<List<T>>(identifier, settings); }

	public static void Save<T>(T param, string identifier, ES2Settings settings) { Write(param, identifier, settings); }
	public static void Save<T>(T[] param, string identifier, ES2Settings settings) { Write(param, identifier, settings); }
	public static void Save<T>(List<T> param, string identifier, ES2Settings settings) { Write(param, identifier, settings); }

	static void Write<T>(T value, string identifier, ES2Settings settings)
	{
		string path, tag;
		Locate(identifier, settings, out path, out tag);
		JsonObject file = File.Exists(path) ? Read(path) : new JsonObject();
		file[tag] = JsonSerializer.SerializeToNode(value);
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
		File.WriteAllText(path, file.ToJsonString());
	}

	static JsonObject Read(string path)
	{
		return JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject();
	}

	// The identifier's own tag wins; else the settings' tag.
	static void Locate(string identifier, ES2Settings settings, out string path, out string tag)
	{
		Parse(identifier, out path, out tag);
		if (string.IsNullOrEmpty(tag) && settings != null)
			tag = settings.tag;
		tag = tag ?? "";
	}

	internal static void Parse(string identifier, out string path, out string tag)
	{
		identifier = identifier ?? "";
		tag = null;
		int query = identifier.IndexOf('?');
		path = query < 0 ? identifier : identifier.Substring(0, query);
		if (query >= 0)
			foreach (string part in identifier.Substring(query + 1).Split('&'))
				if (part.StartsWith("tag="))
					tag = part.Substring(4);
		if (!Path.IsPathRooted(path))
			path = Path.Combine(Application.persistentDataPath ?? "", path);
	}
}
