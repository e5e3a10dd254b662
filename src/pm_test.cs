/*
 * Test component that sets the atlas and loads dictionaries and fonts for the languages whose
 * fonts are assigned. It then builds one localized panel from a JSON resource.
 */
using UnityEngine;
using System.Collections.Generic;
using simple_json;

#pragma warning disable 0414
#pragma warning disable 0162

public class pm_test : MonoBehaviour {
	public UIAtlas atlas;
	public UIFont font_ja_JP;
	public UIFont font_en_US;

	string json_string = string.Empty;
	Dictionary<string, PMPanel> pm_panels = new Dictionary<string, PMPanel>();
	Dictionary<string, GameObject> go_panels = new Dictionary<string, GameObject>();

	private void Start() {
		initialize();
	}

	private void initialize() {
		PMManager.get_instance().set_atlas(atlas);
		
		initialize_localizer();
		initialize_panels_with_json();
	}

	private void initialize_localizer() {
		LocalizerNGUI localizer = LocalizerNGUI.get_instance ();
		// A language without an assigned font gets neither its dictionary nor its font.
		if (font_ja_JP != null) {
			localizer.add_dictionary_from_resources ("Japanese", "Dictionary/");
			localizer.add_font("Japanese", font_ja_JP);
		}
		
		if (font_en_US != null) {
			localizer.add_dictionary_from_resources ("English", "Dictionary/");		
			localizer.add_font("English", font_en_US);
		}
		
		string initial_language = SystemInfoUnity.get_language ().ToString();
		localizer.set_language_code (initial_language);	
	}

	private void initialize_panels_with_json() {
		PMPanel pm_panel = JsonFill.create_from_resource<PMPanel>("pm/5f_top");
		
		// Both maps are keyed by the panel's own name, so a later panel with the same name would
		// replace the earlier entries.
		pm_panels [pm_panel.name] = pm_panel;
		// Builds the game object with the missing parts filled in, then localizes the whole
		// object.
		go_panels [pm_panel.name] = PMManager.get_instance ().get_panel_object_with_filling_missing(pm_panel);
		LocalizerNGUI.get_instance ().localize(go_panels [pm_panel.name]);
	}
	private void OnGUI() {
	}
}
