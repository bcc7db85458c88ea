/*
 * Implements IDataService on Unity's PlayerPrefs. PlayerPrefs has no bool type, so bools are
 * stored as ints, 1 for true and 0 for false, and any nonzero int reads back as true.
 */
using UnityEngine;

namespace Root
{
    public class PlayerPrefsDataModule : IDataService
    {
        public string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }
    }
}
