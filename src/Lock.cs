using UnityEngine;
using System;
using System.Text;

/// <summary>
/// Keeps values unreadable in memory and in saves: XOR with a fixed key, then Base64.
/// </summary>
public static class Lock
{
	const string key = "k7#Qz!p9Lw";

	public static string Encrypt(string plain)
	{
		return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(plain)));
	}

	public static string Decrypt(string cipher)
	{
		return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(cipher)));
	}

	static byte[] Xor(byte[] data)
	{
		for (int i = 0; i < data.Length; i++)
		{
			data[i] ^= (byte)key[i % key.Length];
		}
		return data;
	}
}
