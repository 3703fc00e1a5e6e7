/*
 * On Awake, registers every inspector-listed dictionary with Lang, then offers langCode as a
 * starting language.
 */
using UnityEngine;
using System.Collections.Generic;

public class LangDictionaries : MonoBehaviour {

	[System.Serializable]
	public class LangDictionary {
		public string aliasName;
		public string assetPath;
	}

	public Lang.LanguageCode langCode;
	public List<LangDictionary> dictionaries = new List<LangDictionary>();
	
	void Awake()
	{
		foreach(LangDictionary dict in dictionaries) {
			Lang.AddDictionary(dict.aliasName, dict.assetPath);
		}

		// Fills only an unset selection, so an already chosen language is kept.
		if(langCode != Lang.LanguageCode.NONE && Lang.selectedLanguage == Lang.LanguageCode.NONE)
			Lang.selectedLanguage = langCode;
	}
}
