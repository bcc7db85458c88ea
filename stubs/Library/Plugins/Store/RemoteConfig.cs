// Stand-in for the remote A/B config service: values from env ABTEST ("Key=1,Other=0") and Set; unknown keys are 0.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace StoreServices
{
    public class RemoteConfig
    {
        private static readonly Dictionary<string, int> s_Values = new Dictionary<string, int>();

        static RemoteConfig()
        {
            ResetState();
        }

        public int GetValue(string key)
        {
            int value;
            return key != null && s_Values.TryGetValue(key, out value) ? value : 0;
        }

        public static void Set(string key, int value)
        {
            s_Values[key] = value;
        }

        internal static void ResetState()
        {
            s_Values.Clear();
            string settings = Environment.GetEnvironmentVariable("ABTEST") ?? string.Empty;
            foreach (string pair in settings.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                int value;
                if (parts.Length == 2 && int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    s_Values[parts[0].Trim()] = value;
                }
            }
        }
    }
}
