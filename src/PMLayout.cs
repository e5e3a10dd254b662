/*
 * Splits a layout's rectangle into a grid of child rectangles. evaluate maps a child index to its
 * cell after trimming percentage offsets, honoring optional column and row ratios and two
 * overrides based on screen aspect. PMLayoutInfo carries a layout on a GameObject, and
 * PMLayoutObserver redraws its layout through PMManager when bound data changes or when the model
 * holds a different layout.
 */
using simple_json;
using System.Collections.Generic;
using UnityEngine;

public class PMLayout : PMComponent {
	public const string class_name = "PMLayout";
	public int num_column;
	public int num_row;
	
	public List<float> column_ratios;
	public List<float> row_ratios;
	
	// left, top, right, bottom offsets in percentage
	public List<float> offsets;
	
	public bool collider = false;
	
	/// <summary>
	/// These start at zero and keep the values from the last evaluate call that had four offsets; a
	/// later call without a four-entry list reuses them instead of resetting.
	/// </summary>
	private float offset_left;
	private float offset_top;
	private float offset_right;
	private float offset_bottom;
	
	public bool scrollable = false;
	public string scroll_direction = "vertical";
	public float scroll_momentum_amount = 130f;

	public bool scrollable_scroll_bar = false;
	public float scrollable_scroll_bar_size = 30f;

	public string scroll_clipping = "hard";
	public List<float> scroll_clip_softness = new List<float>{1, 40};

	
	public PMLayout() : base() {
		num_column = 1;
		num_row = 1;
		class_type = "PMLayout";
	}
	
	/// <summary>
	/// Cells fill row by row: with num_column 3, index 4 is column 1, row 1. num_column must be
	/// positive, because zero makes the integer % throw DivideByZeroException.
	/// </summary>
	public Rect evaluate(int i, PMComponent child) {
		if (offsets != null && offsets.Count == 4) {
			// Offsets are percentages, with left and right taken from width and top and bottom
			// from height: width 400 with offsets[0] 10 gives offset_left 40.
			offset_left = width*offsets[0]/100.0f;
			offset_top = height*offsets[1]/100.0f;
			offset_right = width*offsets[2]/100.0f;
			offset_bottom = height*offsets[3]/100.0f;
		}
		
		float width_after_offset = width - offset_left - offset_right;
		float height_after_offset = height - offset_top - offset_bottom;
		
		int column_index = i % num_column;
		int row_index = i / num_column;
		
		// For an equal share, width_after_offset 300 over 3 columns gives each column 100, and
		// column 2 starts at offset_left + 200.
		float element_width = width_after_offset * (1.0f/(float)num_column);
		float element_x = offset_left + element_width*column_index;
		
		// Ratios are percentages of the width after offsets; ratios 20,30,50 put column 2 at x =
		// offset_left + 0.5 * width_after_offset. Columns past the list keep the equal share.
		if (column_ratios != null && column_index < column_ratios.Count) {
			element_width = width_after_offset * column_ratios[column_index] / 100.0f;
			
			float sum = 0;
			for ( int u=0; u<column_index; u++) {
				sum += column_ratios[u]; 
			}
			element_x = offset_left + width_after_offset * sum / 100.0f;
		}

		// Rows mirror columns using height: row_ratios are percentages of height_after_offset, and
		// y adds up the ratios of the earlier rows.
		float element_height = height_after_offset * (1.0f/(float)num_row);
		float element_y = offset_top + element_height*row_index;
		if (row_ratios != null && row_index < row_ratios.Count) {
			element_height = height_after_offset * row_ratios[row_index] / 100.0f;
			float sum = 0;
			for ( int u=0; u<row_index; u++) {
				sum += row_ratios[u]; 
			}
			element_y = offset_top+ height_after_offset * sum / 100.0f; 
		}
		
		// The width follows the layout's full height at screen aspect, with no offsets applied,
		// while x stays at the cell's position: height 180 on a 1920x1080 screen gives 320.
		if (child.absolute_width > 0) {
			element_width = height*Screen.width/Screen.height;
			Debug.Log (element_width);
		}
		
		if (child.absolute_height_based_on_width > 0) {
			// Derived from the layout's width the other way round; width 300 on a 1920x1080
			// screen gives about 168.8.
			element_height = width*Screen.height/Screen.width;
			Debug.Log (element_height);
		}
		
		return new Rect(element_x, element_y, element_width, element_height);
	}
	
}

/// <summary>
/// A MonoBehaviour holder, so a scene object can carry its PMLayout description.
/// </summary>
public class PMLayoutInfo : MonoBehaviour {
	public PMLayout info;
}

public class PMLayoutObserver : PMObserver {
	public PMLayout layout;
	
	public PMLayoutObserver() : base() {
		
	}
	
	public override void notify(string updated_key = "") {
		if (bind_data.Contains(updated_key)) {
			this.update_with_data();
			this.update_with_model();
		}
	}
	
	protected void update_with_data() {
		// Unlike the element observer, no bound value is read here; any non-empty binding simply
		// redraws the current layout.
		if (bind_data != string.Empty) {
			PMManager.get_instance().update_layout(layout, this.gameObject);
		}
	}
	
	protected void update_with_model() {
		if (bind_model != string.Empty) {
			PMModelManager model_manager = PMModelManager.get_instance();
			if (model_manager.layouts.ContainsKey(bind_model)) {
				// Neither PMLayout nor PMComponent defines Equals, so this is reference equality:
				// the layout is replaced and redrawn whenever the model holds a different
				// instance, even one with identical fields.
				if (!layout.Equals(model_manager.layouts[bind_model])) {
					layout = model_manager.layouts[bind_model];
					PMManager.get_instance().update_layout(layout, this.gameObject);
				}
			}
		}
	}
}
