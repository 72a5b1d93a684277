/*
 * Wraps an AES helper built from the key and iv fields and passes Encrypt and Decrypt straight to
 * it; the helper is built in the constructor and again in Start.
 */
using UnityEngine;
using System.Security.Cryptography;

public class EncryptionUtil : MonoBehaviour
{
	private AES Aes;

	private string key = "YOUR_ENCRYPTION_KEY_PLACEHOLDER_";
	private string iv = "YOUR_ENCRYPTION_IV_PLACEHOLDER__";

	public EncryptionUtil ()
	{
		Aes= new AES(key, iv);
	}
	
	// Use this for initialization
	void Start () 
	{
		Aes= new AES(key, iv);
	}

	public string Encrypt(string text)
	{
		return Aes.Encrypt(text);
	}

	public string Decrypt(string text)
	{
		return Aes.Decrypt(text);
	}
}
