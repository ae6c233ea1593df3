using DalraTo;
using DalraTo.DalraToImpl;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;

namespace ElteVex.Helper
{
    /// <summary>
    /// Factory für die Datenzugriffsklassen von QuickImmo.
    /// </summary>
    public class QuickImmoDataAccessFactory
    {
        /// <summary>
        /// Erstellt die QuickImmo-Datenzugriffsklasse.
        /// </summary>
        /// <returns>QuickImmo-Datenzugriffsschicht.</returns>
        public static IQuickImmoDataAccess CreateQuickImmoDataAccess()
        {
            // Item1 is the database path, Item2 the detected version, or -1 if no key matched.
            var dbConfig = GetDataBasePath();

            // Ist QuickImmo >= 2017?
            if (dbConfig.Item2 >= 2017)
                return new QuickImmoDataAccessV17(dbConfig.Item1);
            else
                return new QuickImmoDataAccess(dbConfig.Item1);
        }

        /// <summary>
        /// Liest den DatenZugriffspfad von QuickImmo aus der Registrierung aus
        /// und ermittelt QuickImmo-Version.
        /// </summary>
        /// <returns>Tuple mit dem Datenbankpfad und der QuickImmo-Version.</returns>
        public static Tuple<string, int> GetDataBasePath()
        {
            // Ordered newest version first, so when several versions are installed the newest
            // valid one wins.
            var possibleKeys = new List<Tuple<string, int>>();
            possibleKeys.Add(new Tuple<string, int>(@"Software\7563E5A2-7374-4D57-A27D-580178DEFD13", 2018));
            possibleKeys.Add(new Tuple<string, int>(@"Software\749c7a2d-f50e-4b5e-b17c-04fa924673fd", 2017));
            possibleKeys.Add(new Tuple<string, int>(@"Software\302705b2-73d2-4fa3-906a-9d7081e948a6", 2016));
            possibleKeys.Add(new Tuple<string, int>(@"Software\7567378E-7084-4EDA-B393-8E0E361F894F", 2015));
            possibleKeys.Add(new Tuple<string, int>(@"Software\eebc3e9b-8168-4e9d-977b-ed59c8f7f13c", 2014));
            possibleKeys.Add(new Tuple<string, int>(@"Software\90937f24-5374-424d-8a38-d35666cfc18b", 2013));
            possibleKeys.Add(new Tuple<string, int>(@"Software\88dfd143-9afb-4aad-b0a7-8fa2886ccd57", 2012));

            // A key counts only if its path passes CheckDataBasePath; otherwise the next older key
            // is tried.
            foreach (var keyName in possibleKeys) {
                var dbPath = GetDataBasePathFromRegistryKey(keyName.Item1);
                if (!String.IsNullOrEmpty(dbPath)) {
                    return new Tuple<string, int>(dbPath, keyName.Item2);
                }
            }

            // An empty path with version -1 means no usable installation was found.
            return new Tuple<string, int>(String.Empty, -1);
        }

        /// <summary>
        /// Liest den DatenZugriffspfad von QuickImmo aus der Registrierung aus.
        /// </summary>
        /// <param name="regKey">Registrierungspfad zu den QuickImmo-Parameter unter HKEY_CURRENT_USER-Root.</param>
        /// <returns>DatenZugriffspfad oder leere Zeichenkette wenn die Registrieung nicht den gewünschten Wert enthält.</returns>
        private static string GetDataBasePathFromRegistryKey(string regKey)
        {
            // OpenSubKey returns null for a missing key; CheckDataBasePath handles that. The key
            // is closed again on leaving.
            using (RegistryKey quickImmoKey = Registry.CurrentUser.OpenSubKey(regKey))
            {
                if (CheckDataBasePath(quickImmoKey))
                {
                    // The value is read again after the check; here it is known to be a non-empty
                    // string.
                    return quickImmoKey.GetValue("hkey5") as string;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Prüft ob der angegebene Unterschlüssel von HKEY_CURRENT_USER-Root existiert und einen gültigen Datenbankpfad enthält.
        /// </summary>
        /// <param name="quickImmoKey">Registrierungsschlüssel.</param>
        /// <returns>Ist der Wert gültig dann <see langword="true"/>, sonst <see langword="false"/>.</returns>
        private static bool CheckDataBasePath(RegistryKey quickImmoKey)
        {
            // A key is valid only if it exists, its "hkey5" value is a non-empty string, and that
            // folder contains BLGlobal.dll.
            bool isValueSet = false;

            if (quickImmoKey != null) {
                string dataPath = quickImmoKey.GetValue("hkey5") as string;
                if (String.IsNullOrEmpty(dataPath) == false) {
                    // A stale path left in the registry without the files behind it is rejected
                    // here.
                    if (File.Exists(Path.Combine(dataPath, "BLGlobal.dll"))) {
                        isValueSet = true;
                    }
                }
            }

            return isValueSet;
        }
    }
}
