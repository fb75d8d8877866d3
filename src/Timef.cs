/*
 * Gives the local current date and time.
 */
using UnityEngine;

public static class Timef
{
	public static System.DateTime time
	{
		get
		{
			return System.DateTime.Now;
		}
	}
}
