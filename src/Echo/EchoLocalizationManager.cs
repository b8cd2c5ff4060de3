/*
 * Loads a language-to-file map from Resources/Localization/cvb_localization, picks the
 * string-table file for the device's CurrentLanguage, then loads that JSON table into a
 * key-to-text dictionary that GetLocalizedString reads. Start runs the two loads in that order
 * because LoadStringTable uses the file name that the config step chose. If the language is
 * missing from the map, or the map cannot be found, the English table is used.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using VelvaLia;
using VelvaLia.Localization;

namespace Echo
{
	public class EchoLocalizationManager : TaldevanLocalizationManager
	{
		/// <summary>
		/// These defaults stay in force unless the config has a key equal to CurrentLanguage.
		/// </summary>
		private string m_gameLanguage = "English";
		private string m_locFileName = "cvb_english";
		private Dictionary<string, string> m_stringTable = new Dictionary<string, string>();
		private Dictionary<string, string> m_localizationConfig = new Dictionary<string, string>();

		protected override void Start()
		{
			base.Start();

			// This must run before LoadStringTable, which reads m_locFileName as it is set here.
			var configLoaded = LoadLocalizationConfig();
			var stringTableLoaded = LoadStringTable();

			if(!configLoaded && Debug.isDebugBuild)
			{
				Debug.LogError("Localization configuration file load failure!!");
			}

			if(!stringTableLoaded && Debug.isDebugBuild)
			{
				Debug.LogError("String table load failure!!");
			}
		}

		public bool LoadLocalizationConfig()
		{
			var localizationConfigLoaded = false;

			// Load the localization configuration file
			var localizationFile = Resources.Load("Localization/cvb_localization") as TextAsset;
			if(localizationFile)
			{
				var jsonData = localizationFile.text;
				m_localizationConfig = JsonMapper.ToObject<Dictionary<string, string>>(jsonData);
				if(Debug.isDebugBuild)
				{
					Debug.Log("Localization configuration file, localization.json, loaded and contains: " + jsonData);
				}

				// success!
				localizationConfigLoaded = true;

				// Dictionary keys are unique, so at most one entry matches. With no match the
				// English defaults are kept, and LoadStringTable logs the fallback.
				foreach(var pair in m_localizationConfig)
				{
					if(pair.Key == CurrentLanguage)
					{
						if(Debug.isDebugBuild)
						{
							Debug.Log("Localization system using device current language: " + CurrentLanguage);
						}

						m_locFileName = pair.Value;
						m_gameLanguage = pair.Key;
					}
				}
			}
			// Cannot find/load the localization configuration file, default to English
			else
			{
                m_locFileName = "cvb_english";
				m_gameLanguage = "English";

				if(Debug.isDebugBuild)
				{
					Debug.LogError("localization.json not found! Supposed to be in Resources/Localization/cvb_localization.json, try to use " + m_gameLanguage);
				}
			}

			return localizationConfigLoaded;
		}

		public bool LoadStringTable()
		{
			bool stringTableLoaded = false;

			// The file is loaded by bare name through Resources, so the table must sit in a
			// Resources/Localization folder under the name taken from the config.
			var localizationFile = Resources.Load("Localization/" + m_locFileName) as TextAsset;
			// Load the localization file
			if(localizationFile)
			{
				var jsonData = localizationFile.text;
				m_stringTable = JsonMapper.ToObject<Dictionary<string, string>>(jsonData);

				// success!
				stringTableLoaded = true;

				if(Debug.isDebugBuild)
				{
					Debug.Log("Localization string table " + m_locFileName + ".json loaded, contains: " + m_stringTable.Count.ToString() + " strings.");
				}
			}
			else
			{
				if(Debug.isDebugBuild)
				{
					Debug.LogError("FATAL - Localization string table " + m_locFileName + ".json not found! Supposed to be in Resources/Localization directory!");
				}
			}

			if((CurrentLanguage != m_gameLanguage) && Debug.isDebugBuild)
			{
				Debug.Log(CurrentLanguage + " is not supported, defaulting to : " + m_gameLanguage);
			}

			return stringTableLoaded;
		}

		public string GetLocalizedString(string key)
		{
			// A missing key returns this marker text rather than null, so the gap shows on screen
			// instead of breaking the caller.
			string value = "locKeyNotFound!";
			if(m_stringTable.ContainsKey(key))
			{
				value = m_stringTable[key];
			}
			else if(Debug.isDebugBuild)
			{
				Debug.LogWarning("Loc key not found: " + key);
			}

			return value;
		}

		public string GetLocalizedString(string key, params object[] values)
		{
			// The localized text acts as the format pattern: a value of "Lives: {0}" with 3 gives
			// "Lives: 3". A missing key yields the marker, which has no placeholders, so the
			// values are dropped.
			return string.Format(GetLocalizedString(key), values);
		}
	}
}
