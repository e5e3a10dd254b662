/*
 * Keeps a displayed element in step with bound values. When it is notified of a key that appears
 * in its binding path, it first copies the bound value into the element according to the value's
 * type, then swaps in the model's element if that differs, and each change is pushed through
 * PMManager.update_element onto this game object. The UI callbacks write user input back to the
 * bound data and mark the main state dirty.
 */
using UnityEngine;
using Backbone;
using simple_json;
using System.Linq;
using System;

public class PMElementObserver : PMObserver {
	public PMElement element;
	
	public PMElementObserver() : base() {
		
	}
	
	/// <summary>
	/// The match is by substring: updated_key "user" matches bind_data "user.settings", and the
	/// default empty key matches every observer.
	/// </summary>
	public override void notify(string updated_key = "") {
		if (bind_data.Contains(updated_key)) {
			this.update_with_data();
			this.update_with_model();
		}
	}
	
	protected void update_with_data() {
		if (bind_data == string.Empty) return;
		
		object obj = get_bind_data();
		if (obj == null) return;
		
		Type type = obj.GetType();
		
		// Dispatch is on the runtime type's short name. A string or int goes to the public
		// PMElement field named by bind_data_assignment, which is set through reflection, or else
		// to the label text, so an int 5 becomes "5".
		if (type.Name == "String") {
			if (element.bind_data_assignment != string.Empty) {
				element.GetType().GetField(element.bind_data_assignment).SetValue(element, (string)obj);
			} else {
				element.label_text = (string)obj;
			}
		}
		else if (type.Name == "Int32") {
			if (element.bind_data_assignment != string.Empty) {
				element.GetType().GetField(element.bind_data_assignment).SetValue(element, (int)obj);
			} else {
				element.label_text = ((int)obj).ToString();
			}
		}
		else if (type.Name == "Single") {
			// A float always sets slider_value, regardless of bind_data_assignment.
			element.slider_value = (float)obj;
		}
		else if (type.Name == "Boolean") {
			// A bool goes to the named field if one is set, otherwise to checkbox_checked for a
			// checkbox element, otherwise to the button flag.
			if (element.bind_data_assignment != string.Empty) {
				element.GetType().GetField(element.bind_data_assignment).SetValue(element, (bool)obj);
			} else if (element.checkbox) {
				element.checkbox_checked = (bool)obj;
			} else {
				element.button = (bool)obj;
			}
		}
		else if (element.bind_data_assignment == "this") {
			PMBindable bindable = obj as PMBindable;
			if (bindable != null) {
				element = (PMElement)bindable.convert(null);
			} else {
				element.label_text = obj.ToString();
			}
		}
		else {
			Debug.Log (type.Name);
			element.label_text = obj.ToString();
		}
		
		// Reached for every non-null bound value, so the element is redrawn after whichever branch
		// ran.
		PMManager.get_instance().update_element(element, this.gameObject);
	
	}
	
	protected void update_with_model() {
		
		if (bind_model == string.Empty) return;
		
		PMModelManager model_manager = PMModelManager.get_instance();
		if (model_manager.elements.ContainsKey(bind_model)) {
			if (!element.Equals(model_manager.elements[bind_model])) {
				element = model_manager.elements[bind_model];
				PMManager.get_instance().update_element(element, this.gameObject);
			}
		}
	}
	
	public void OnSubmit(string input_string) {
		this.update_bind_data(input_string);
		StateManager.get_instance().main_state.set_dirty(true);
	}
	
	public void OnActivate(bool enable) {
		this.update_bind_data(enable);
		StateManager.get_instance().main_state.set_dirty(true);
	}
	
	public void OnSliderChange(float v) {
		this.update_bind_data(v);
		StateManager.get_instance().main_state.set_dirty(true);
		
	}

}
