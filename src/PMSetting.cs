/*
 * A toggleable user setting converts into an icon button. The button's command carries the
 * setting's index, and the enabled flag picks between the two sprites and between a green and a
 * grey background.
 */
using Backbone;
using simple_json;
using System.Collections.Generic;

public class PMSetting : PMBindable {
	public string name = string.Empty;
	public bool enabled = true;
	public string enabled_sprite = string.Empty;
	public string disabled_sprite = string.Empty;
	public string command = string.Empty;
	
	public PMSetting() {
	}
	public PMSetting(string name, bool enabled, string enabled_sprite, string disabled_sprite, int index, string command) {
		this.name = name;
		this.enabled = enabled;
		this.enabled_sprite = enabled_sprite;
		this.disabled_sprite = disabled_sprite;
		this.index = index;
		this.command = command;
	}
	/// <summary>
	/// The label wraps name in double braces, so "music" becomes "{{music}}", and index 0 yields
	/// the command string "on_setting_toggle user.settings.0".
	/// </summary>
	public override PMComponent convert(PMComponent parent) {
		PMElement setting = new PMElement {
			command = true,
			command_string = string.Format("on_setting_toggle user.settings.{0}", index),
			
			icon = true,
			icon_size = new List<float>() { 80, 80 },
			atlas_name = string.Empty,
			label_text = "{{" + name + "}}"
		};
		
		if (enabled) {
			setting.icon_sprite = enabled_sprite;
			setting.background_sprite = "icon_button_green";
		} else {
			setting.icon_sprite = disabled_sprite;
			setting.background_sprite = "icon_button_grey";
		}
		
		return setting;
	}

}
