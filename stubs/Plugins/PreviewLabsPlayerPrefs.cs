// Stand-in of PreviewLabs.PlayerPrefs as the game customised it: a multi-profile store, one file per profile under persistentDataPath/profiles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace PreviewLabs
{
	// The typed Get/Set act on the profile in use: the table LoadProfile read or SetHashTable gave.
	// Flush(name) writes that table as the profile of that name.
	public static class PlayerPrefs
	{
		const string Extension = ".txt";
		static Hashtable playerPrefsHashtable = new Hashtable();

		static string ProfileFolder
		{
			get
			{
				string folder = Path.Combine(Application.persistentDataPath, "profiles");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		static string ProfilePath(string profileName)
		{
			return Path.Combine(ProfileFolder, Uri.EscapeDataString(profileName) + Extension);
		}

		public static string[] GetProfileNames()
		{
			List<string> names = new List<string>();
			foreach (string file in Directory.GetFiles(ProfileFolder, "*" + Extension))
				names.Add(Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(file)));
			names.Sort(StringComparer.Ordinal);
			return names.ToArray();
		}

		// Reads the profile and makes it the one in use; null when there is no such profile.
		public static Hashtable LoadProfile(string profileName)
		{
			if (string.IsNullOrEmpty(profileName))
				return null;
			string path = ProfilePath(profileName);
			if (!File.Exists(path))
				return null;

			Hashtable table = new Hashtable();
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				object value = Parse(parts[1], Uri.UnescapeDataString(parts[2]));
				if (value != null)
					table[Uri.UnescapeDataString(parts[0])] = value;
			}
			playerPrefsHashtable = table;
			return table;
		}

		public static void DeleteProfile(string profileName)
		{
			if (string.IsNullOrEmpty(profileName))
				return;
			string path = ProfilePath(profileName);
			if (File.Exists(path))
				File.Delete(path);
		}

		public static void SetHashTable(Hashtable table)
		{
			playerPrefsHashtable = table ?? new Hashtable();
		}

		// Writes the table in use as the profile profileName.
		public static void Flush(string profileName)
		{
			if (string.IsNullOrEmpty(profileName))
			{
				Debug.LogWarning("PreviewLabs.PlayerPrefs.Flush: no profile name");
				return;
			}

			List<string> keys = new List<string>();
			foreach (object key in playerPrefsHashtable.Keys)
				keys.Add(key.ToString());
			keys.Sort(StringComparer.Ordinal);

			StringBuilder sb = new StringBuilder();
			foreach (string key in keys)
			{
				string type, value;
				if (!Format(playerPrefsHashtable[key], out type, out value))
					continue;
				sb.Append(Uri.EscapeDataString(key)).Append('\t').Append(type).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
			}

			string path = ProfilePath(profileName);
			string temp = path + ".tmp";
			File.WriteAllText(temp, sb.ToString(), Encoding.UTF8);
			File.Move(temp, path, true);
		}

		public static bool HasKey(string key)
		{
			return playerPrefsHashtable.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			playerPrefsHashtable.Remove(key);
		}

		public static void SetInt(string key, int value) { playerPrefsHashtable[key] = value; }
		public static void SetFloat(string key, float value) { playerPrefsHashtable[key] = value; }
		public static void SetString(string key, string value) { playerPrefsHashtable[key] = value ?? ""; }
		public static void SetBool(string key, bool value) { playerPrefsHashtable[key] = value; }
		public static void SetVector2(string key, Vector2 value) { playerPrefsHashtable[key] = value; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v = playerPrefsHashtable[key];
			if (v is int) return (int)v;
			if (v is float) return (int)(float)v;
			return defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v = playerPrefsHashtable[key];
			if (v is float) return (float)v;
			if (v is int) return (int)v;
			return defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v = playerPrefsHashtable[key];
			return v is string ? (string)v : defaultValue;
		}

		public static bool GetBool(string key, bool defaultValue = false)
		{
			object v = playerPrefsHashtable[key];
			return v is bool ? (bool)v : defaultValue;
		}

		public static Vector2 GetVector2(string key)
		{
			return GetVector2(key, Vector2.zero);
		}

		public static Vector2 GetVector2(string key, Vector2 defaultValue)
		{
			object v = playerPrefsHashtable[key];
			return v is Vector2 ? (Vector2)v : defaultValue;
		}

		static bool Format(object value, out string type, out string text)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			type = null;
			text = null;
			if (value is int) { type = "int"; text = ((int)value).ToString(inv); }
			else if (value is float) { type = "float"; text = ((float)value).ToString("R", inv); }
			else if (value is string) { type = "string"; text = (string)value; }
			else if (value is bool) { type = "bool"; text = (bool)value ? "true" : "false"; }
			else if (value is Vector2)
			{
				Vector2 v = (Vector2)value;
				type = "vector2";
				text = v.x.ToString("R", inv) + ";" + v.y.ToString("R", inv);
			}
			return type != null;
		}

		static object Parse(string type, string text)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			int i;
			float f;
			switch (type)
			{
				case "int":
					return int.TryParse(text, NumberStyles.Integer, inv, out i) ? (object)i : null;
				case "float":
					return float.TryParse(text, NumberStyles.Float, inv, out f) ? (object)f : null;
				case "string":
					return text;
				case "bool":
					return text == "true";
				case "vector2":
					string[] xy = text.Split(';');
					float x, y;
					if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, inv, out x) && float.TryParse(xy[1], NumberStyles.Float, inv, out y))
						return new Vector2(x, y);
					return null;
			}
			return null;
		}
	}
}
