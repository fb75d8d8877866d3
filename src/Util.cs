/*
 * Turns a name into a value of enum T; Enum.Parse throws for unknown names.
 */
using UnityEngine;

public static class Util
{
	public static T Parse<T>(string value)
	{
		return (T)System.Enum.Parse(typeof(T), value);
	}
}
