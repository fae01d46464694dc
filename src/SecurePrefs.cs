using UnityEngine;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Values kept in PlayerPrefs under an encrypted key as "payload|check": the payload is the value
/// XOR-ed with a secret, the check a hash of name, payload and secret. A value that does not pass
/// the check reads as the default.
/// </summary>
public static class SecurePrefs
{
	private static readonly byte[] secret = Encoding.UTF8.GetBytes("pr3fs-ch3ck-k3y1");

	private static byte[] Xor(byte[] data)
	{
		for (int i = 0; i < data.Length; i++)
			data[i] ^= secret[i % secret.Length];
		return data;
	}

	public static string Encrypt(string name)
	{
		return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(name)));
	}

	public static string Decrypt(string key)
	{
		try {
			return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(key)));
		} catch (FormatException) {
			return key;
		}
	}

	private static string Check(string name, string payload)
	{
		byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(name + "|" + payload + "|" + Encoding.UTF8.GetString(secret)));
		return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
	}

	public static string Pack(string name, string value)
	{
		string payload = Encrypt(value);
		return payload + "|" + Check(name, payload);
	}

	/// <summary>Null when the stored text is missing or fails the check.</summary>
	public static string Unpack(string name, string stored)
	{
		int bar = stored.LastIndexOf('|');
		if (bar < 0 || stored.Substring(bar + 1) != Check(name, stored.Substring(0, bar)))
			return null;
		return Decrypt(stored.Substring(0, bar));
	}

	public static string GetString(string name)
	{
		return Unpack(name, PlayerPrefs.GetString(Encrypt(name), string.Empty));
	}

	public static void SetString(string name, string value)
	{
		PlayerPrefs.SetString(Encrypt(name), Pack(name, value));
	}

	public static int GetInt(string name, int defaultValue)
	{
		int value;
		return int.TryParse(GetString(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetInt(string name, int value)
	{
		SetString(name, value.ToString(CultureInfo.InvariantCulture));
	}

	public static float GetFloat(string name, float defaultValue)
	{
		float value;
		return float.TryParse(GetString(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetFloat(string name, float value)
	{
		SetString(name, value.ToString("R", CultureInfo.InvariantCulture));
	}
}
