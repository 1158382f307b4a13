/*
 * Loads the store, dialog and algae tables from JSON files in the app's persistent data folder,
 * falling back to bundled Resources text assets, and saves them back to the same files. Each load
 * records that folder in dataPath, which the save methods then use.
 */
using UnityEngine;
using SimpleJSON;
using System.IO;
using UnityEngine.UI;

public class LocalConnection : Connection
{
    /// <summary>
    /// Set by every Load method; the Save methods rely on a Load having run first.
    /// </summary>
    private string dataPath = string.Empty;


    public override void LoadData(DataManager dataManager)
    {
        dataPath = Application.persistentDataPath;
        // A saved copy takes priority over the bundled store asset. When the file exists but
        // parses to null, it is deleted and the bundled asset is used instead, so the next save
        // rewrites it.
        if (File.Exists(Application.persistentDataPath + "/store.gd"))
        {
            Debug.Log(Application.persistentDataPath);
            SimpleJSON.JSONNode Node = JSONNode.LoadFromFile(Application.persistentDataPath + "/store.gd");
            if (Node != null)
            {
                dataManager.StoreData = Node;
            }
            else
            {
                File.Delete(Application.persistentDataPath + "/store.gd");
                TextAsset txt = Resources.Load("store") as TextAsset;
                // The bundled asset is parsed as SimpleJSON from an in-memory stream over its
                // bytes.
                Stream s = new MemoryStream(txt.bytes);
                dataManager.StoreData = JSONNode.LoadFromStream(s);
            }
        }
        else
        {
            TextAsset txt = Resources.Load("store") as TextAsset;
            Stream s = new MemoryStream(txt.bytes);
            dataManager.StoreData = JSONNode.LoadFromStream(s);
        }
    }

    public override void LoadDialogData(DataManager dataManager)
    {
        dataPath = Application.persistentDataPath;
        // Same saved-file-first fallback as LoadData, applied to tutorialDialogs.
        if (File.Exists(Application.persistentDataPath + "/tutorialDialogs.gd"))
        {
            SimpleJSON.JSONNode Node = JSONNode.LoadFromFile(Application.persistentDataPath + "/tutorialDialogs.gd");
            if (Node != null)
            {
                dataManager.DialogData = Node;
            }
            else
            {
                File.Delete(Application.persistentDataPath + "/tutorialDialogs.gd");
                TextAsset txt = Resources.Load("tutorialDialogs") as TextAsset;
                Stream s = new MemoryStream(txt.bytes);
                dataManager.DialogData = JSONNode.LoadFromStream(s);
            }
        }
        else
        {
            TextAsset txt = Resources.Load("tutorialDialogs") as TextAsset;
            Stream s = new MemoryStream(txt.bytes);
            dataManager.DialogData = JSONNode.LoadFromStream(s);
        }
    }

    public override void LoadAlgaeData(DataManager dataManager)
    {
        dataPath = Application.persistentDataPath;
        // Same fallback again, applied to algae.
        if (File.Exists(Application.persistentDataPath + "/algae.gd"))
        {
            SimpleJSON.JSONNode Node = JSONNode.LoadFromFile(Application.persistentDataPath + "/algae.gd");
            if (Node != null)
            {
                dataManager.AlgaeData = Node;
            }
            else
            {
                File.Delete(Application.persistentDataPath + "/algae.gd");
                TextAsset txt = Resources.Load("algae") as TextAsset;
                Stream s = new MemoryStream(txt.bytes);
                dataManager.AlgaeData = JSONNode.LoadFromStream(s);
            }
        }
        else
        {
            TextAsset txt = Resources.Load("algae") as TextAsset;
            Stream s = new MemoryStream(txt.bytes);
            dataManager.AlgaeData = JSONNode.LoadFromStream(s);
        }
    }



    public override void SaveData(SimpleJSON.JSONNode storeData)
    {
        // Writes to the file name LoadData checks first, so the saved copy replaces the bundled
        // one on the next load.
        storeData.SaveToFile(dataPath + "/store.gd");
    }

    public override void SaveDialogData(SimpleJSON.JSONNode dialogData)
    {
        // Pairs with the file name LoadDialogData checks, in the same way.
        dialogData.SaveToFile(dataPath + "/tutorialDialogs.gd");
    }

    public override void SaveAlgaeData(SimpleJSON.JSONNode algaeData)
    {
        algaeData.SaveToFile(dataPath + "/algae.gd");
    }
}
