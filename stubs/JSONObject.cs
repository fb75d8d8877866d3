// Stand-in for the JSONObject JSON helper used by the game's tables. The parsing and writing are handed
// on to Newtonsoft.Json; this class only offers the members the game calls.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	readonly JToken token;

	public JSONObject(string json)
	{
		token = JToken.Parse(json);
	}

	JSONObject(JToken token)
	{
		this.token = token;
	}

	JToken Field(string key)
	{
		JObject obj = token as JObject;
		JToken value = obj == null ? null : obj[key];
		if (value == null || value.Type == JTokenType.Null)
		{
			return null;
		}
		return value;
	}

	/// <summary>
	/// The field as an int (a number or a number written as text); 0 when it is missing.
	/// </summary>
	public int GetInt(string key)
	{
		JToken value = Field(key);
		return value == null ? 0 : value.Value<int>();
	}

	/// <summary>
	/// The field as text; null when it is missing.
	/// </summary>
	public string GetString(string key)
	{
		JToken value = Field(key);
		return value == null ? null : value.Value<string>();
	}

	/// <summary>
	/// The items of an array field; an empty list when it is missing or not an array.
	/// </summary>
	public List<JSONObject> GetJSONList(string key)
	{
		List<JSONObject> list = new List<JSONObject>();
		JArray array = Field(key) as JArray;
		if (array != null)
		{
			foreach (JToken item in array)
			{
				list.Add(new JSONObject(item));
			}
		}
		return list;
	}

	/// <summary>
	/// Tab-separated text to a JSON array text: the first row names the fields, each further non-empty
	/// row is one object of string values. Empty text gives "[]".
	/// </summary>
	public static string TsvToJson(string tsv)
	{
		JArray array = new JArray();
		string[] rows = (tsv ?? string.Empty).Replace("\r", string.Empty).Split('\n');
		string[] names = rows[0].Split('\t');
		for (int r = 1; r < rows.Length; ++r)
		{
			if (string.IsNullOrWhiteSpace(rows[r]))
			{
				continue;
			}
			string[] cells = rows[r].Split('\t');
			JObject obj = new JObject();
			for (int i = 0; i < names.Length; ++i)
			{
				obj[names[i]] = i < cells.Length ? cells[i] : string.Empty;
			}
			array.Add(obj);
		}
		return array.ToString(Formatting.None);
	}
}
