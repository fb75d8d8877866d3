/*
 * Lets a Nullable be tested as a bool: true whenever the reference is not null.
 */
using UnityEngine;

public class Nullable
{
	public static implicit operator bool(Nullable obj)
	{
		return obj != null;
	}
}
