/*
 * Saves and loads whole objects as binary files, named from a key under the configured data path
 * with the edu extension. Save serializes with BinaryFormatter, creating the folder when it is
 * missing and replacing any existing file. Load deserializes into the caller's variable and
 * reports the outcome in a SaveLoadHandle. A file that fails to deserialize or cast is moved to a
 * backup whose name ends in a tilde.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class CSaveLoad
{
	public const string EXTENSION = "edu";

    public static string GetFileName(string aName)
    {
        // e.g. the name "settings" gives the data path followed by /settings.edu.
        return COptions.Inst.dataPath + "/" + aName + "." + EXTENSION;
    }
	
	public static void Save<T> (T aData, string aSaveFile)
	{
		BinaryFormatter tBinaryFormatter = new BinaryFormatter();
		string tPath = GetFileName(aSaveFile);
		string tDirectory = Path.GetDirectoryName(tPath);
		if(!Directory.Exists(tDirectory))
		{
			Directory.CreateDirectory(tDirectory);
		}
		// File.Create truncates an existing file, so each save replaces the previous one
		// completely.
		FileStream tFileStream = File.Create(tPath);
		
		tBinaryFormatter.Serialize(tFileStream, aData);
		tFileStream.Close();
	}

	public static SaveLoadHandle Load<T> (ref T aData, string aSaveFile)
	{
        string tPath = GetFileName(aSaveFile);
        if (File.Exists (tPath)) {
            BinaryFormatter tBinaryFormatter = new BinaryFormatter ();
            FileStream tFileStream = File.Open (tPath, FileMode.Open);
            try {
                // aData is assigned only when deserialization and the cast both succeed, so on any
                // caught failure the caller's value is left unchanged.
                aData = (T)tBinaryFormatter.Deserialize (tFileStream);
                Debug.Log ("File '" + tPath + "' loaded");
                tFileStream.Close ();
                return new SaveLoadHandle { hasError = false };
            } catch (EndOfStreamException) {
                Debug.LogWarning ("EndOfStreamException: Moving old file");
                tFileStream.Close ();
                string tBackupFileLocation = tPath + "~";
                // With the unreadable file moved aside, the next Load reports FileNotFound rather
                // than failing on the same file again.
                MoveFile (tPath, tBackupFileLocation);
                return new SaveLoadHandle { hasError = true, error = SaveLoadHandle.Error.EndOfStreamException };
            } catch (SerializationException) {
                Debug.LogWarning ("SerializationException: Moving old file");
                tFileStream.Close ();
                string tBackupFileLocation = tPath + "~";
                MoveFile (tPath, tBackupFileLocation);
                return new SaveLoadHandle { hasError = true, error = SaveLoadHandle.Error.SerializationError };
            } catch (TypeLoadException) {
                Debug.LogWarning ("TypeLoadException: Moving old file");
                tFileStream.Close ();
                string tBackupFileLocation = tPath + "~";
                MoveFile (tPath, tBackupFileLocation);
                // A missing type and a stored object of the wrong type are both reported as
                // SerializationError.
                return new SaveLoadHandle { hasError = true, error = SaveLoadHandle.Error.SerializationError };
            } catch (InvalidCastException) {
                Debug.LogWarning ("InvalidCastException: Moving old file");
                tFileStream.Close ();
                string tBackupFileLocation = tPath + "~";
                MoveFile (tPath, tBackupFileLocation);
                return new SaveLoadHandle { hasError = true, error = SaveLoadHandle.Error.SerializationError };
            }
        }
        return new SaveLoadHandle { hasError = true, error = SaveLoadHandle.Error.FileNotFound };
    }

    private static void MoveFile (string tOldFile, string tNewFile)
    {
        // File.Move fails when the destination exists, so the older backup is deleted first and
        // only the latest bad file is kept.
        if (File.Exists (tNewFile))
        {
            File.Delete(tNewFile);
        }
        File.Move (tOldFile, tNewFile);
    }
	
	public struct SaveLoadHandle
	{
		public bool hasError;
		public SaveLoadHandle.Error error;
		public enum Error { FileNotFound, SerializationError, EndOfStreamException }
    }
}
