/*
 * Maps between parsed JSON values and objects by reflection over their public instance fields.
 * create and create_from_resource parse text with JsonMapper and build the requested type,
 * recursing through fill for each matching field. instance_to_json walks an object the other way
 * into a json tree, which ToJson turns back into text. Both directions use Fields, which builds
 * each type's field list once and keeps it in a shared cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace simple_json {
	/// <summary>
	/// Moves JSON to and from the public instance fields of objects. A key without a field is
	/// ignored and a field without a key keeps the value its constructor gave it.
	/// </summary>
	public static class JsonFill {
		static readonly Dictionary<Type, Dictionary<string, FieldInfo>> field_cache =
			new Dictionary<Type, Dictionary<string, FieldInfo>>();

		public static void fill(object target, json j) {
			var fields = Fields(target.GetType());
			foreach (var member in j.Dictionary()) {
				FieldInfo field;
				if (fields.TryGetValue(member.Key, out field)) {
					field.SetValue(target, create(field.FieldType, member.Value));
				}
			}
		}

		public static T create<T>(string text) {
			return (T)create(typeof(T), JsonMapper.loads(text));
		}

		public static T create_from_resource<T>(string path) {
			var asset = Resources.Load(path) as TextAsset;
			if (asset == null) { throw new JsonException("no text resource " + path); }
			return create<T>(asset.text);
		}

		public static json instance_to_json(object instance) {
			if (instance == null) { return new json(JsonType.None); }
			if (instance is string) { return new json(JsonType.String, instance); }
			if (instance is bool) { return new json(JsonType.Boolean, instance); }
			// float must come before the primitive branch, where Convert.ToInt64 would round it to
			// a whole number; going through the "R" text keeps 0.1f as 0.1 rather than the longer
			// double it widens to.
			if (instance is float) {
				string text = ((float)instance).ToString("R", CultureInfo.InvariantCulture);
				return new json(JsonType.Double, double.Parse(text, CultureInfo.InvariantCulture));
			}
			if (instance is double) { return new json(JsonType.Double, instance); }
			// The remaining primitives, such as int, long, byte and char, become integers.
			if (instance.GetType().IsPrimitive) { return json.Integer(Convert.ToInt64(instance, CultureInfo.InvariantCulture)); }
			json result;
			if (instance is IList) {
				result = new json(JsonType.Array);
				foreach (object item in (IList)instance) { result.List().Add(instance_to_json(item)); }
				return result;
			}
			result = new json(JsonType.Dictionary);
			foreach (var field in Fields(instance.GetType())) {
				result.Dictionary()[field.Key] = instance_to_json(field.Value.GetValue(instance));
			}
			return result;
		}

		public static string instance_to_json_string(object instance) {
			return instance_to_json(instance).ToJson();
		}

		public static Dictionary<string, string> json_to_post_data(json j) {
			return j.PostData();
		}

		static object create(Type type, json j) {
			// JSON null gives the default of a value type, so 0 for an int field, and null for any
			// other type.
			if (j.GetJsonType() == JsonType.None) { return type.IsValueType ? Activator.CreateInstance(type) : null; }
			// A string field takes the value's form text, so a number 5 gives "5" and an object
			// gives its JSON text.
			if (type == typeof(string)) { return j.Text(); }
			if (type.IsPrimitive) {
				if (j.Scalar == null) { throw new JsonException("expected a " + type.Name + ": " + j.ToJson()); }
				// Convert accepts numbers, booleans and numeric strings, so "12" fills an int with
				// 12 and 2.7 fills it with 3; objects and arrays have no scalar and are refused
				// just above.
				return Convert.ChangeType(j.Scalar, type, CultureInfo.InvariantCulture);
			}
			Type list_type = type.GetInterface("IList`1");
			if (list_type != null) {
				var list = (IList)Activator.CreateInstance(type, true);
				Type item_type = list_type.GetGenericArguments()[0];
				foreach (json item in j.List()) { list.Add(create(item_type, item)); }
				return list;
			}
			object instance = Activator.CreateInstance(ConcreteType(type, j), true);
			fill(instance, j);
			return instance;
		}

		// A class with a class_type field is made as the class its JSON class_type names.
		static Type ConcreteType(Type declared, json j) {
			json name;
			if (Fields(declared).ContainsKey("class_type") && j.Dictionary().TryGetValue("class_type", out name)
				&& name.GetJsonType() == JsonType.String) {
				Type named = declared.Assembly.GetType((string)name);
				if (named != null && declared.IsAssignableFrom(named)) { return named; }
			}
			return declared;
		}

		// Public instance fields by name, base class first; a field hidden by a subclass gives way.
		static Dictionary<string, FieldInfo> Fields(Type type) {
			Dictionary<string, FieldInfo> fields;
			// The lock covers only the lookup and the store, so two threads may both build one
			// type's fields; their results are equal.
			lock (field_cache) {
				if (field_cache.TryGetValue(type, out fields)) { return fields; }
			}
			fields = type.BaseType == null ? new Dictionary<string, FieldInfo>()
				: new Dictionary<string, FieldInfo>(Fields(type.BaseType));
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
				fields[field.Name] = field;
			}
			lock (field_cache) { field_cache[type] = fields; }
			return fields;
		}
	}
}
