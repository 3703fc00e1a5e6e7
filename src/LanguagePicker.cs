/*
 * Flag picker for Lang.selectedLanguage, drawn with immediate-mode GUI. The constructor loads a
 * flag per code and finds the current one; RenderButton toggles Open, and RenderPicker shows a
 * grid whose pick closes it and sets the language.
 */
using UnityEngine;
using System;

public class LanguagePicker {

	private string[] _languageCodes;
	private string _selectedLanguage;
	private GUIContent _selectedContent;
	private GUIContent[] _listContent;

	public int SelectedIndex { get; set; }
	public bool Open { get; set; }

	public LanguagePicker () {
		// Each code's position matches its flag; codes are later parsed case-insensitively into
		// Lang.LanguageCode.
		_languageCodes = new string[] {"en", "zh", "es", "ja", "pt", "de", "ar", "fr", "ru", "ko"};
		_selectedContent = new GUIContent ();
		_listContent = new GUIContent[_languageCodes.Length];
		for (var i = 0; i < _languageCodes.Length; i++)
		{
			_listContent[i] = new GUIContent (Resources.Load<Texture2D>(_languageCodes[i]));
			// Compares against the lowercased enum name; with no match SelectedIndex stays 0, the
			// first code.
			if (_languageCodes[i] == Lang.selectedLanguage.ToString().ToLower())
			{
				SelectedIndex = i;
			}
		}
	}

	public void RenderButton (int height) {
		_selectedContent = _listContent[SelectedIndex];
		Open = GUILayout.Toggle (Open, _selectedContent, GUILayout.Height(height));
	}
	
	public void RenderPicker () {
		if (Open)
		{
			GUILayout.BeginVertical ();
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal ();
					GUILayout.FlexibleSpace();
					var wantedSelectedIndex = GUILayout.SelectionGrid(SelectedIndex, _listContent, 5, GUI.skin.FindStyle("Flag"));
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal ();
				GUILayout.FlexibleSpace();
			GUILayout.EndVertical ();

			// A click on the current flag returns the same index, leaving the grid open.
			if (wantedSelectedIndex != SelectedIndex)
			{
				SelectedIndex = wantedSelectedIndex;
				Open = false;

				Lang.selectedLanguage = (Lang.LanguageCode) Enum.Parse(typeof(Lang.LanguageCode), _languageCodes[SelectedIndex], true);
			}
		}
	}
}
