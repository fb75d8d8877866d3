// Stand-in for the game's Aes helper. It never decrypts: the game hides its ship table with it, and by
// the project's rules no decoder is written. Decrypt always refuses with false and an empty result.
using UnityEngine;

public static class Aes
{
	public enum Type
	{
		Simple
	}

	public static bool Decrypt(byte[] input, Type type, out byte[] result)
	{
		Debug.Log("Aes.Decrypt: stand-in, refuses to decrypt");
		result = new byte[0];
		return false;
	}
}
