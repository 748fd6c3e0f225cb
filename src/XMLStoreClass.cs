using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Keeps a record as encrypted XML in a file under getPath().
/// </summary>
public class XMLStoreClass
{
	private const string KEY = "profile-store-7f3a9c51e2d84b06";

	/// <summary>
	/// Writable save folder, ending with the directory separator.
	/// </summary>
	public static string getPath()
	{
		return Application.persistentDataPath + Path.DirectorySeparatorChar;
	}

	/// <summary>
	/// Serialises record as XML, encrypts it and writes it to getPath() + fileName.
	/// </summary>
	protected void SaveToEncrypted(object record, string fileName)
	{
		XmlSerializer serializer = new XmlSerializer(record.GetType());
		byte[] xml;
		using (MemoryStream stream = new MemoryStream())
		{
			serializer.Serialize(stream, record);
			xml = stream.ToArray();
		}

		string path = getPath();
		Directory.CreateDirectory(path);
		File.WriteAllBytes(path + fileName, CryptoHelper.Encrypt(xml, KEY));
	}

	/// <summary>
	/// Reads back what SaveToEncrypted wrote. Null when the file is absent or cannot be read,
	/// decrypted or deserialised as type.
	/// </summary>
	protected object LoadFromEncrypted(Type type, string fileName)
	{
		string path = getPath() + fileName;
		if (!File.Exists(path))
			return null;

		try
		{
			byte[] xml = CryptoHelper.Decrypt(File.ReadAllBytes(path), KEY);
			XmlSerializer serializer = new XmlSerializer(type);
			using (MemoryStream stream = new MemoryStream(xml))
			{
				return serializer.Deserialize(stream);
			}
		}
		catch (Exception e)
		{
			Debug.Log("XMLStoreClass: cannot read " + path + ": " + e.Message);
			return null;
		}
	}
}
