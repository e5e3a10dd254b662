/*
 * A single interactive UI element is described as a flat set of feature switches: button, label,
 * checkbox, input, progress, slider, scroll bar, icon, lock, badge, navigation, popup, command and
 * click hint. Each switch is followed by its own sprite, size, color and depth settings. Label
 * size, color and outline defaults are read from the application class when each element is
 * constructed. Equals compares only a few fields, which observers use to decide whether to redraw.
 */
using simple_json;
using System.Collections.Generic;
using UnityEngine;

public class PMElement : PMComponent {
	/// <summary>
	/// Matches the class_type string the constructor assigns.
	/// </summary>
	public const string class_name = "PMElement";
	public bool button = true;
	public bool button_enabled = true;
	
	public bool label = false;
	public string label_text = string.Empty;
	public float label_size = application.default_label_size;
	public int label_line_width = 0;
	public int label_line_count = 0;
	
	public string label_align = "center";
	
	public List<float> label_color = new List<float>{ 
		application.default_label_color.r,
		application.default_label_color.g,
		application.default_label_color.b,
		application.default_label_color.a
	};
	
	public bool label_outline = application.default_label_outline;
	public List<float> label_outline_color = new List<float>{0f, 0f, 0f, 1f};
	public bool label_shadow = false;
	public List<float> label_shadow_color = new List<float>{0f, 0f, 0f, 1f};
	
	public int label_depth = -2;
	
	public bool checkbox = false;
	public bool checkbox_checked = true;
	public string checkbox_sprite = "Checkmark";
	public float checkbox_size = 64.0f;
	
	public bool input = false;
	
	public bool progress = false;
	public string progress_sprite = string.Empty;
	public string progress_direction = "horizontal";
	public float progress_fill_amount = 0.4f;
	public List<float> progress_color = new List<float>{1f, 1f, 0f, 1f};
	public List<float> progress_size = new List<float>{32f, 32f};
	public int progress_depth = -2;
	
	public bool slider = false;
	public string slider_sprite_foreground = "Button";
	public string slider_sprite_handle = "Emoticon - Smile";
	public float slider_sprite_handle_size = 64.0f;
	public float slider_value = 0.4f;
	
	public bool scroll_bar = false;
	public string scroll_bar_sprite_foreground = "icon_button_blue";
	public bool scroll_bar_vertical = false;
	
	public bool icon = false;
	public string icon_sprite = string.Empty;
	public string icon_image_path = string.Empty;
	public List<float> icon_color = new List<float>{1f, 1f, 1f, 1f};
	public List<float> icon_size = new List<float>{32f, 32f};
	public bool icon_make_pixel_perfect = false;
	public string icon_layout = "bottom";
	public int icon_depth = -1;
	
	public bool locked = false;
	public string locked_sprite = string.Empty;
	public List<float> locked_size = new List<float>{32f, 32f};
	public int locked_depth = -5;
	
	public bool badge = false;
	public int badge_count = 0;
	public float badge_label_size = 32f;
	public List<float> badge_sprite_size = new List<float>{80f, 80f};
	public string badge_sprite = "default_frame_red";
	public int badge_depth = -5;
	public List<float> badge_color = new List<float>{1f, 1f, 1f, 1f};
	
	public float badge_puni_duration = 0.5f;
	
	public bool navigate = false;
	public string navigate_state = string.Empty;
	
	public bool popup = false;
	public string popup_state = string.Empty;
	
	public bool command = false;
	public string command_string = string.Empty;
	
	public bool click_me = false;
	public string click_me_image_path = "Textures/nofilter/click_me_right_bottom";
	
	/// <summary>
	/// Runs after the PMComponent constructor and replaces its "PMComponent" class_type.
	/// </summary>
	public PMElement() {
		class_type = "PMElement";
	}
	
	/// <summary>
	/// Compares only button_enabled, label_text, the icon flag and background_image_path, so two
	/// elements that differ only in other fields such as icon_sprite, colors or checkbox_checked
	/// count as equal, and an observer then skips update_element. A null argument throws
	/// NullReferenceException at the first comparison.
	/// </summary>
	public bool Equals(PMElement obj) {
		if (obj.button_enabled != this.button_enabled)
			return false;
		if (obj.label_text != this.label_text)
			return false;
		if (obj.icon != this.icon)
			return false;
		if (obj.background_image_path != this.background_image_path)
			return false;
		return true;
	}
}
