/*
 * Describes a UI node shared by elements and layouts: names and binding strings, geometry,
 * background, colors, animation lists and a parent/child tree, with the constructor filling the
 * defaults. PMEffect adds a component, looked up by its type name, to a GameObject only when that
 * object lacks it.
 */
using Backbone;
using simple_json;
using System.Collections.Generic;
using UnityEngine;

public class PMComponent {
	public string class_type;
	
	public string panel_name;
	public string name;
	public string bind_model;
	public string bind_data;
	public string bind_data_assignment;
	
	public bool modal = false;
	
	public PMComponent parent;
	public List<PMComponent> children;
	
	public string atlas_name;
	public string font_name;

	public float width = 0.0f;
	public float height = 0.0f;
	
	public float x = 0.0f;
	public float y = 0.0f;
	
	public int index;
	public Rect rect = new Rect();
	public float absolute_width = 0.0f;
	/// <summary>
	/// Any positive value makes the layout derive this child's height from its own width and the
	/// screen aspect ratio.
	/// </summary>
	public float absolute_height_based_on_width = 0.0f;
	
	// background
	public float depth;
	public bool background = false;
	public string background_sprite = "Highlight - Shadowed";
	public string background_sprite_type = "sliced";
	public string background_image_path = string.Empty;
	public bool background_make_pixel_perfect = false;
	public float background_depth_offset = 0;
	/// <summary>
	/// Colors are four floats in r, g, b, a order from 0 to 1; the disabled default halves the RGB
	/// channels and keeps full alpha.
	/// </summary>
	public List<float> enabled_color = new List<float> {1f, 1f, 1f, 1f};
	public List<float> disabled_color = new List<float> {0.5f, 0.5f, 0.5f, 1f};
	
	// event
	public string tag;
	
	// animation
	public List<PMTween> tweens = new List<PMTween>();
	public List<PMEffect> effects;
	public List<PMMovie> movies;
	
	// draggable panel
	public bool draggable_contents = false;
	
	// evaluation
	public bool evaluation = true;
	
	/// <summary>
	/// Several fields are set again here to the same values as their initializers, so the defaults
	/// hold either way; children and tweens start as empty lists while effects and movies stay
	/// null.
	/// </summary>
	public PMComponent() {
		class_type = "PMComponent";
		panel_name = string.Empty;
		name = string.Empty;
		bind_model = string.Empty;
		bind_data = string.Empty;
		bind_data_assignment = string.Empty;
		atlas_name = "AtlasGame";
		font_name = "FontGame";
		background_sprite = "Highlight - Shadowed";
		background_sprite_type = "sliced";
		background_image_path = string.Empty;
		enabled_color = new List<float> {1f, 1f, 1f, 1f};
		disabled_color = new List<float> {0.5f, 0.5f, 0.5f, 1f};
		tag = string.Empty;
		evaluation = true;
		children = new List<PMComponent>();
		tweens = new List<PMTween>();
	}
	
	/// <summary>
	/// Returns the tag written by the most derived constructor, for example "PMLayout" for a
	/// PMLayout, because derived constructors run after this one and overwrite it.
	/// </summary>
	public string GetClassType() {
		return class_type;
	}
	
}

public class PMEffect {
	public bool is_attached = false;
	
	public string component_name = string.Empty;
	
	public PMEffect() {
	}
	
	public void attach_to(GameObject parent) {
		// System.Type.GetType resolves the string as a type name; when nothing resolves, only a
		// log line is written and the parent is left unchanged.
		if (System.Type.GetType(component_name) == null) {
			Debug.Log(component_name + " is not Avaialble");
			return;
		}
		// Adding only when the parent has no such component keeps repeated calls from stacking
		// duplicates.
		if (parent.GetComponent(component_name) == null) {
			parent.AddComponent(component_name);
		}
	}
}
