/*
 * Keeps one shared set of per-language string tables and fonts, and applies them to NGUI labels.
 * The tables are filled from JSON text, either loaded from Resources or passed in as a string.
 * set_language_code chooses which table lookups read and, if one was registered, the font to use.
 * localize walks a GameObject and its children, replacing every {{key}} placeholder in label text
 * with the result of get_localized_text and swapping label fonts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using System.Text.RegularExpressions;

public class LocalizerNGUI
{
	/// <summary>
	/// Lookups read the table stored under this code, so a table must exist for it before
	/// get_localized_text or localize runs.
	/// </summary>
	private string active_language_code = "Japanese";
	private Dictionary<string, Dictionary<string, string> > dictionaries = 
		new Dictionary<string, Dictionary<string, string> >();
	
	private Dictionary<string, UIFont> fonts = new Dictionary<string, UIFont>();
	
	/// <summary>
	/// Private, so the only instance is the one get_instance creates on its first call.
	/// </summary>
	private LocalizerNGUI() {}
	
	private static LocalizerNGUI instance = null;
	public static LocalizerNGUI get_instance()
	{
		if(instance == null)
		{
			instance = new LocalizerNGUI();
		}
		return instance;
	}
	
	public void add_dictionary_from_resources(string language_code, string resource_path = "Dictionary/")
	{
		var text_asset = Resources.Load(resource_path + language_code) as TextAsset;
		if(text_asset == null)
		{	return;	}
	
		var text = text_asset.text;
		// add_to_dictionary writes into an existing inner table, so it is created here before
		// parsing; calling add_dictionary_from_string directly needs the table present already.
		if(!dictionaries.ContainsKey(language_code))
		{
			dictionaries[language_code] = new Dictionary<string, string>();
		}
		add_dictionary_from_string(language_code, text);
	}
	
	public void add_dictionary_from_string(string language_code, string dictionary_string)
	{
		var j = simple_json.JsonMapper.loads(dictionary_string); 
		foreach(var item in j.Dictionary())
		{
			// Each JSON value is cast to string, so the loaded object must map keys to text.
			add_to_dictionary(language_code, item.Key, (string)item.Value);
		}
	}
	
	public void add_to_all_dictionary(string key, string v)
	{
		foreach(string language_code in application.supported_languages)
		{
			add_to_dictionary(language_code, key, v);
		}
		
	}
	
	public void add_to_dictionary(string language_code, string key, string v)
	{
		dictionaries[language_code][key] = v;
	}
	
	public void add_font(string language_code, UIFont font)
	{
		fonts[language_code] = font;
	}
	
	public UIFont active_font;
	public void set_language_code(string language_code)
	{
		active_language_code = language_code;
		if(fonts.ContainsKey(language_code))
		{
			active_font = fonts[language_code];
		}
	}
	
	public void localize(GameObject game_object, bool recursive = true, bool font = true, UIFont font_override = null)
	{
		// The lazy match stops at the first closing braces, so "{{a}} and {{b}}" yields keys "a"
		// and "b" rather than one key spanning both.
		var regex = new Regex(@"{{(?<key>.*?)}}");
		
		var label = game_object.GetComponent("UILabel") as UILabel;
		if(label != null)
		{
			var replaced = false;
			var text = label.text;
			foreach(Match m in regex.Matches(label.text)) 
			{
				var key = m.Groups["key"].Value;
				var replaced_text = get_localized_text(key);
				var full_key = "{{" + key + "}}";
				
				// Replace swaps every copy of the placeholder, so a key repeated in the text is
				// handled by any one of its matches.
				text = text.Replace(full_key, replaced_text);
				
				replaced = true;
			}
			
			if(replaced)
			{
				label.text = text;
			}

			// font_override is only applied when font is true and an active font has been set.
			if(font && active_font)
			{
				if(font_override != null)
				{
					label.font = font_override;
				}
				else if(label.font != active_font)
				{
					label.font = active_font;
				}
			}
		}			
		
		if(recursive)
		{
			foreach(Transform transform in game_object.transform)
			{
				// Children get the same arguments, so the font flag and override reach every level.
				localize(transform.gameObject, recursive, font, font_override);
			}
		}
	}
	
	public string get_localized_text(string key)
	{
		if(dictionaries[active_language_code].ContainsKey(key))
		{	return dictionaries[active_language_code][key];	}
		
		// For key "title" missing from the table, this tries "title_" plus the platform name
		// before falling back to "(N/A)".
		var key_platform = key + "_" + SystemInfoUnity.get_platform().ToString();
		if(dictionaries[active_language_code].ContainsKey(key_platform))
		{	return dictionaries[active_language_code][key_platform];	}
		
		return "(N/A)";
	}
}
