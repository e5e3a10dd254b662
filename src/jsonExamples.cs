/*
 * Loads a JSON text asset from Resources, fills a json_test_class from it, serializes that object
 * back to JSON, and shows the string on screen each GUI pass.
 */
using UnityEngine;
using simple_json;

public class json_test_class {
	public int int_value;
	public float float_value;
	public string string_value;
	public System.Collections.Generic.List<int> list_int_value;
	/// <summary>
	/// Same type as its parent, so the data can nest.
	/// </summary>
	public json_test_class child;
}

public class JsonSerializeTest: MonoBehaviour {
	private json_test_class deserialized;
	private string serialized = string.Empty;
	
	private void Start () {
		var text = (Resources.Load ("json/json_test_class_1") as TextAsset).text;
		deserialized = JsonFill.create<json_test_class>(text);
		serialized = JsonFill.instance_to_json_string(deserialized);
	}
	
	private void OnGUI () {
		GUILayout.Label(serialized);
	}
}
