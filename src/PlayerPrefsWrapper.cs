/*
 * A thin layer over SecurePrefs. The local forms pass straight through, while the cloud forms pack
 * values in the same way but store them through P31Prefs under the encrypted key.
 */
using UnityEngine;
using System.Globalization;

/// <summary>
/// Secure values (see SecurePrefs) on the device, and the same encrypted keys and values on the
/// iCloud key-value store for the ...Cloud forms.
/// </summary>
public static class PlayerPrefsWrapper
{
	public static int GetIntSecure(string name, int defaultValue)
	{
		return SecurePrefs.GetInt(name, defaultValue);
	}

	public static void SetIntSecure(string name, int value)
	{
		SecurePrefs.SetInt(name, value);
	}

	public static string GetStringSecure(string name, string defaultValue)
	{
		// A missing or failed value comes back from SecurePrefs as null and becomes defaultValue
		// here.
		return SecurePrefs.GetString(name) ?? defaultValue;
	}

	public static void SetStringSecure(string name, string value)
	{
		SecurePrefs.SetString(name, value);
	}

	public static void DeleteKeySecure(string name)
	{
		// Deleting needs the encrypted key, because values are stored under it.
		PlayerPrefs.DeleteKey(SecurePrefs.Encrypt(name));
	}

	public static int GetIntSecureCloud(string name, int defaultValue)
	{
		int value;
		string unpacked = SecurePrefs.Unpack(name, P31Prefs.getString(SecurePrefs.Encrypt(name)));
		// A value that fails the check unpacks to null, which TryParse rejects, so defaultValue is
		// returned. Non-numeric text gives defaultValue too.
		return int.TryParse(unpacked, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetIntSecureCloud(string name, int value)
	{
		P31Prefs.setString(SecurePrefs.Encrypt(name), SecurePrefs.Pack(name, value.ToString(CultureInfo.InvariantCulture)));
	}

	public static void DeleteKeySecureCloud(string name)
	{
		P31Prefs.removeObjectForKey(SecurePrefs.Encrypt(name));
	}
}
