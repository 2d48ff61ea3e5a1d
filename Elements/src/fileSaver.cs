/*
 * Saves and loads one value of type T as JSON through Unity's JsonUtility, in the file <name>.dat
 * inside a gamedata folder under Application.dataPath. A missing file loads as default(T), and
 * saving needs that folder to exist.
 */
using System.IO;
using UnityEngine;

public class fileSaver<T>
{
    private string _filename;
    public fileSaver(string fileName)
    {
        this._filename = fileName;
    }

    public void saveToFile(T data)
    {
        string json = JsonUtility.ToJson(data);
        File.WriteAllText(Application.dataPath + "/gamedata/" + _filename + ".dat", json);
    }

    public T loadFromFile()
    {
        if (File.Exists(Application.dataPath + "/gamedata/" + _filename + ".dat"))
        {
            string json = File.ReadAllText(Application.dataPath + "/gamedata/" + _filename + ".dat");
            return JsonUtility.FromJson<T>(json);
        }
        else
        {
            return default(T);
        }
    }
}
