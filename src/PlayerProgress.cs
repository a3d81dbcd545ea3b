/*
 * Loads and stores the player's survival scores, last level and both players' control types.
 * UpdateInfo reads scores and level from a text file when one exists, otherwise from PlayerPrefs,
 * and reads control types from PlayerPrefs in either case. SaveInfo writes every value to
 * PlayerPrefs. When saveToFile is set, SaveToFile then copies scores and level from PlayerPrefs
 * into the file, so PlayerPrefs must be written first. The file holds one key;value pair per line.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using PlatformTools;

/// <summary>
/// Encapsulates all the player progress that needs to be saved to disk or cloud.
/// The only requirement is that it must be serializable as a JSON string.
/// </summary>
public class PlayerProgress : MonoBehaviour
{
    #region constants

    public const string SURVIVAL_SCORES = "SURVIVAL_SCORES";
    public const string MAX_LEVEL_UNLOCKED = "MaxUnlockedLevel";
    public const string playerPrefsFileName = "PlayerPrefs";

    #endregion
    #region variables

    //Level - scores
    protected string scoreString;
    protected int lastLevelPlayed;

    protected int p1Controls;
    protected int p2Controls;

    public bool saveToFile = false;

    #endregion

    #region methods

    public void UpdateInfo()
    {
        bool platformUsesPlayerPrefs = false;
        string path = Application.persistentDataPath;
        // On Steam with a known user id, the file lives in a subfolder named after that id, so
        // each account keeps separate progress; SaveToFile builds the same path.
        if (PlatformTools.Platform.GetCurrentPlatform() == PlatformTools.ExternalPlatforms.Steam && PlatformTools.Platform.GetUserId() != null)
        {
            path = path + "/" + PlatformTools.Platform.GetUserId();
        }

        // A missing file or missing user folder falls back to PlayerPrefs; nothing in this method
        // creates the file.
        if (!File.Exists(path + "/" + playerPrefsFileName))
        {
            platformUsesPlayerPrefs = true;
        }
        
        if (platformUsesPlayerPrefs)
        {
            scoreString = PlayerPrefs.GetString(SURVIVAL_SCORES, "");
            lastLevelPlayed = PlayerPrefs.GetInt(MAX_LEVEL_UNLOCKED, 0);
        }
        else
        {

                FileStream file = null;
                path = path + "/" + playerPrefsFileName;
                file = File.Open(path, FileMode.OpenOrCreate);

                    Dictionary<string, string> prefs = new Dictionary<string, string>();

                    StreamReader reader = new StreamReader(file);

                    while (!reader.EndOfStream)
                    {
                        // Only the text up to the second semicolon is used: the line "A;1;2" gives
                        // key A and value 1, and a line without a semicolon gives an empty value.
                        string[] pref = reader.ReadLine().Split(';');

                        string key = pref.Length > 0 ? pref[0] : string.Empty;
                        string value = pref.Length > 1 ? pref[1] : string.Empty;

                        // Add throws when two lines share a key; for example, two blank lines both
                        // give the empty key.
                        prefs.Add(key, value);
                    }

                    file.Close();

                    // If the file lacks a key, the matching field keeps whatever value it held
                    // before this call.
                    if (prefs.ContainsKey(SURVIVAL_SCORES))
                    {
                prefs.TryGetValue(SURVIVAL_SCORES, out scoreString);
                    }


                    if (prefs.ContainsKey(MAX_LEVEL_UNLOCKED))
                    {
                        string levelString;
                prefs.TryGetValue(MAX_LEVEL_UNLOCKED, out levelString);
                        // int.Parse throws if the stored level is not a whole number, including an
                        // empty value.
                        lastLevelPlayed = int.Parse(levelString);
                    }
                
            
        }

        // Control types are never stored in the file; -1 is returned when the key is missing.
        p1Controls = PlayerPrefs.GetInt("CTYPE_0", -1);
        p2Controls = PlayerPrefs.GetInt("CTYPE_1", -1);
    }

    public void SaveInfo()
    {
        PlayerPrefs.SetString(SURVIVAL_SCORES, scoreString);
        PlayerPrefs.SetInt(MAX_LEVEL_UNLOCKED, lastLevelPlayed);
        PlayerPrefs.SetInt("CTYPE_0", p1Controls);
        PlayerPrefs.SetInt("CTYPE_1", p2Controls);

        if (saveToFile)
        {
            // This runs after the PlayerPrefs writes above because SaveToFile reads its values
            // from PlayerPrefs, not from this instance's fields.
            SaveToFile();
        }
    }

    public void ResetPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    public void InstanceSaveToFile()
    {
        SaveToFile();
    }

    /// <summary>
    /// Merges rather than replaces: existing lines are read into a dictionary, the two progress
    /// keys are overwritten or added from PlayerPrefs, and every pair is written back, including
    /// keys this class does not know.
    /// </summary>
    public static void SaveToFile()
    {
        FileStream file = null;
        string path = Application.persistentDataPath;

        if (PlatformTools.Platform.GetCurrentPlatform() == PlatformTools.ExternalPlatforms.Steam && PlatformTools.Platform.GetUserId() != null)
        {
            path = path + "/" + PlatformTools.Platform.GetUserId();
        }
        // Unlike UpdateInfo, this creates the per-user folder, so the first save on a new account
        // can open the file.
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }        

        path = path + "/" + playerPrefsFileName;
        file = File.Open(path, FileMode.OpenOrCreate);
        
            Dictionary<string, string> prefs = new Dictionary<string, string>();

            StreamReader reader = new StreamReader(file);

            while (!reader.EndOfStream)
            {
                string[] pref = reader.ReadLine().Split(';');

                string key = pref.Length > 0 ? pref[0] : string.Empty;
                string value = pref.Length > 1 ? pref[1] : string.Empty;

                prefs.Add(key, value);
            }

            file.Close();

            if (prefs.ContainsKey(SURVIVAL_SCORES))
            {
                prefs[SURVIVAL_SCORES] = PlayerPrefs.GetString(SURVIVAL_SCORES);
            }else{
                prefs.Add(SURVIVAL_SCORES, PlayerPrefs.GetString(SURVIVAL_SCORES));
            }


            if (prefs.ContainsKey(MAX_LEVEL_UNLOCKED))
            {
                prefs[MAX_LEVEL_UNLOCKED] = PlayerPrefs.GetInt(MAX_LEVEL_UNLOCKED).ToString();
            }
            else
            {
                prefs.Add(MAX_LEVEL_UNLOCKED, PlayerPrefs.GetInt(MAX_LEVEL_UNLOCKED).ToString());
            }

            // FileMode.Create truncates the file, so a shorter rewrite leaves none of the longer
            // previous contents behind.
            file = File.Open(path, FileMode.Create);
            StreamWriter writer = new StreamWriter(file);

            foreach (KeyValuePair<string, string> pref in prefs)
            {
                // A value containing a semicolon would be cut at that semicolon on the next read,
                // because of the split on load.
                writer.WriteLine(pref.Key + ";" + pref.Value);
            }

            writer.Flush();
            file.Close();

    }
    #endregion
}
