using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using TorlaNex.AppUtilities;
using TorlaNex.Network.Models;

/// <summary>
/// Singleton class for data management(loading/saving/encryption...).
/// </summary>
public class DataManager
{
	#region Members
	/// <summary>
	/// backing var for ins property.
	/// </summary>
	public static DataManager _singleton;
	public static int CodeVersion = 21;
	
	/// <summary>
	/// Local name of the saved file.
	/// </summary>
	string localFileName;
	/// <summary>
	/// Encryption key.
	/// </summary>
	private byte[] _Key;
	/// <summary>
	/// Encryption IV.
	/// </summary>
	private byte[] _IV;
	/// <summary>
	/// An instance of Encryptor.
	/// </summary>
	private Encryptor _Encryptor;
	/// <summary>
	/// Raw, encrypted input data.
	/// </summary>
	private byte[] encryptedInput = new byte[0];
	/// <summary>
	/// Decrypted, serialized input data.
	/// </summary>
	private string serializedInput = string.Empty;
	
	/// <summary>
	/// Did the player play the game for the first time?
	/// </summary>
	public static bool FirstPlay = false;
	/// <summary>
	/// Has the save file been updated to new code version?
	/// </summary>
	public static bool CodeVersionUpdated = false;
	#endregion
	
	#region Constructors
	/// <summary>
	/// Creates an instance
	/// </summary>
	public DataManager ()
	{
		string s = AuthManager.deviceGuid.ToString();
		// Takes 8 characters from index 25 of the GUID string; needs at least 33 characters, so
		// the GUID must format to its 36-character dashed form.
		localFileName = s.Substring(25, 8) + ".ksf";
		s += "KEY_SALT_PLACEHOLDER";
		_Key = new byte[32];
		// Key is the first 32 UTF-8 bytes of GUID plus salt; with a 36-character GUID only the
		// GUID itself is used.
		_Key = Encoding.UTF8.GetBytes(s.Substring(0, Math.Min(s.Length, 32)));
		// Pads with zeros or truncates so the key is always exactly 32 bytes.
		Array.Resize(ref _Key, 32);
		// All-zero placeholder; each save replaces it with a fresh IV and each load reads it from
		// the file header.
		_IV = new byte[32];
		_Encryptor = new Encryptor(_Key, _IV);
	}
	#endregion
	
	#region Loading & Saving
	private bool LoadSaveFile()
	{
		try
		{
			SystemLogger.LogWarning("No network load, loading local save file...", string.Empty);
			string filePath = Application.persistentDataPath + "/" + localFileName;
			if(!File.Exists(filePath)) 
				return false;
			encryptedInput = File.ReadAllBytes(filePath);
			using(MemoryStream tstr = new MemoryStream())
			{
				// File layout is a 32-byte IV followed by ciphertext; a file shorter than 32 bytes
				// throws here and is logged as an error.
				tstr.Write(encryptedInput, 0, 32);
				_IV = tstr.ToArray();
				tstr.SetLength(0);
				tstr.Write(encryptedInput, 32, encryptedInput.Length - 32);
				encryptedInput = tstr.ToArray();
				tstr.Flush();
			}
			// Rebuilt so decryption uses the IV just read rather than the one from construction.
			_Encryptor = new Encryptor(_Key, _IV);
			return true;
		}
		catch(Exception ex)
		{
			SystemLogger.LogError("DataManager.LoadFile : " + ex.ToString(), string.Empty);
		}
		return false;
	}
    /// <summary>
    /// Generate our IV
    /// </summary>
    private void GenerateHash()
    {
        _Encryptor = new Encryptor(_Key, null);
        _IV = _Encryptor.GenerateNewIV();
    }
	/// <summary>
	/// Reads an encrypted file from hard disk.
	/// </summary>
	/// <param name='theFileName'>
	/// Name of the file.
	/// </param>
	/// <returns>
	/// Encrypted file's serialized content.
	/// </returns>
	private string LoadEncryptedFile(string theFileName)
	{
		SystemLogger.Log("Call to load " + theFileName, string.Empty);
        if (File.Exists(Application.persistentDataPath + "/" + theFileName))
		{
			SystemLogger.Log("File exists, loading "+theFileName, string.Empty);
			try
			{
				byte[] encryptedData = File.ReadAllBytes(Application.persistentDataPath + "/" + theFileName);
				using(MemoryStream tstr = new MemoryStream())
				{
					// Same 32-byte IV header as SaveEncryptedFile writes; _Encryptor is
					// rebuilt below so it holds the matching IV.
					tstr.Write(encryptedData, 0, 32);
					_IV = tstr.ToArray();
					tstr.SetLength(0);
					tstr.Write(encryptedData, 32, encryptedData.Length - 32);
					encryptedData = tstr.ToArray();
				}
				
				_Encryptor = new Encryptor(_Key, _IV);
				byte[] inputBuffer = _Encryptor.DirectDecrypt(encryptedData);
				using(MemoryStream sr = new MemoryStream(inputBuffer))
				{
					byte[] _data = new byte[1024];
					using (GZipStream str = new GZipStream(sr, CompressionMode.Decompress))
					{
						using(MemoryStream tstream = new MemoryStream())
						{
							int _Read = 0;
							do
							{
								// Reads in 1024-byte chunks until the decompressor returns 0 at
								// end of stream.
								_Read = str.Read(_data, 0, 1024);
								tstream.Write(_data, 0, _Read);
							}while(_Read > 0);
							serializedInput = Encoding.UTF8.GetString(tstream.ToArray());
						}
					}
				}
				// Empty output is treated as a decryption failure, so an empty saved string can't
				// be told apart from a bad file.
				if (string.IsNullOrEmpty(serializedInput))
				{
					SystemLogger.LogError("DataManager.LoadEncryptedFile : Decryption failed.", string.Empty);
					return "";
				}
				return serializedInput;
			}
			catch(Exception ex)
			{
				SystemLogger.LogError("DataManager.LoadEncryptedFile : " + ex.ToString(), string.Empty);
			}
		}
		return "";
	}
	
	/// <summary>
	/// Saves the serialized data to file, encrypted.
	/// </summary>
	/// <param name='theFileName'>
	/// Name of the file.
	/// </param>
	/// <param name='data'>
	/// Serialized data.
	/// </param>
	private bool SaveEncryptedFile(string theFileName, string data)
	{
		// Built with the old IV only to generate a new one; the IV is written in front of the
		// ciphertext so each load can recover it.
		_Encryptor = new Encryptor(_Key, _IV);
		_IV = _Encryptor.GenerateNewIV();
		byte[] _buffer;
		using(MemoryStream mem = new MemoryStream())
		{
			// GZip must be disposed before ToArray so the final compressed block is flushed into
			// mem.
			using (GZipStream str = new GZipStream(mem, CompressionMode.Compress))
			{
				byte[] dataBytes = Encoding.UTF8.GetBytes(data);
				str.Write(dataBytes, 0, dataBytes.Length);
			}
			_buffer = mem.ToArray();
		}
		byte[] encryptedData = _Encryptor.DirectEncrypt(_buffer);
		using(MemoryStream tstr = new MemoryStream())
		{
			tstr.Write(_IV, 0, _IV.Length);
			tstr.Write(encryptedData, 0, encryptedData.Length);
			tstr.Flush();
			encryptedData = tstr.ToArray();
		}
		
		try
		{
			File.WriteAllBytes (Application.persistentDataPath + "/" + theFileName, encryptedData);
		}
		catch(Exception ex)
		{
			SystemLogger.LogError("DataManager.SaveEncryptedFile : " + ex.ToString(), string.Empty);
			return false;
		}
		return true;
	}
	#endregion
		
	#region Properties
	/// <summary>
	/// Gets the instance.
	/// </summary>
	public static DataManager ins
	{
		get
		{
			// Lazy creation is not locked, so it assumes single-threaded access such as Unity's
			// main thread.
			if(_singleton == null)
				_singleton = new DataManager();
			return _singleton;
		}
		set
		{
			_singleton = value;
		}
	}
	#endregion
}
