/*
 * Static helpers that save and load one object per file under Application.persistentDataPath using
 * BinaryFormatter.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.IO;

public class BinnaryFile
{
	public static void Save(string fileName, object data)
	{
        BinaryFormatter bf = new BinaryFormatter();
        // The name is appended directly to the data path, so it must start with a separator, e.g.
        // "/save.dat".
        FileStream file = File.Create(Application.persistentDataPath + fileName);
        bf.Serialize(file, data);
        file.Close();
    }

    public static T Load<T>(string fileName)
    {
        if (Exists(fileName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + fileName, FileMode.Open);
            var loadedData = (T)bf.Deserialize(file);
            file.Close();
            return loadedData;
        }
        // A missing file yields default(T), which is null for reference types.
        return default(T);
    }

    public static bool Exists(string fileName)
    {
        return (File.Exists(Application.persistentDataPath + fileName));
    }
}
