using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Local settings kept across runs (server list cache, last server, token, sound switches): one
/// JSON object of string keys and string values in Application.persistentDataPath/LomConfig.json,
/// read by init and written through on every setValue.
/// </summary>
public class LomConfigFactory
{
	public static readonly string CONFIG_FILE_NAME = "LomConfig.json";

	private static readonly LomConfigFactory instance = new LomConfigFactory();

	private Dictionary<string, string> values = new Dictionary<string, string>();

	public static LomConfigFactory Instance
	{
		get { return instance; }
	}

	private static string ConfigPath
	{
		get { return Path.Combine(Application.persistentDataPath, CONFIG_FILE_NAME); }
	}

	/// <summary>
	/// Loads the saved settings; without a file the settings start empty.
	/// </summary>
	public void init()
	{
		values = File.Exists(ConfigPath)
			? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(ConfigPath))
			: new Dictionary<string, string>();
	}

	/// <summary>
	/// Null when the key was never set.
	/// </summary>
	public string getValue(string key)
	{
		return getValue(key, null);
	}

	public string getValue(string key, string defaultValue)
	{
		string value;
		return values.TryGetValue(key, out value) ? value : defaultValue;
	}

	public void setValue(string key, string value)
	{
		values[key] = value;
		File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(values));
	}
}
