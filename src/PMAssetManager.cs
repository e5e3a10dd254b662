/*
 * Keeps a registry per component type T that maps names to components, created on the first
 * get_instance call and shared by every caller using that same T. Entries come either from scene
 * objects found by name or from the caller directly, both overloads overwrite an existing key, and
 * get_asset returns null for a missing name.
 */
using System.Collections.Generic;
using UnityEngine;

public class PMAssetManager<T> where T : Component {
	public Dictionary<string, T> assets;
	
	private PMAssetManager() {
		this.assets = new Dictionary<string, T>();
	}
	
	/// <summary>
	/// Being a static field of a generic class, it exists once per closed type, so registries for
	/// two different T never share entries.
	/// </summary>
	protected static PMAssetManager<T> instance = null;
	
	/// <summary>
	/// Creates the instance on the first call; the private constructor leaves this as the only way
	/// to obtain one.
	/// </summary>
	public static PMAssetManager<T> get_instance() {
		if (PMAssetManager<T>.instance == null) {
			PMAssetManager<T>.instance = new PMAssetManager<T>();
		}
		return PMAssetManager<T>.instance;
	}
	
	public void clear() {
		this.assets.Clear();
	}
	
	/// <summary>
	/// GameObject.Find returns null when no object has that name, and the name is then skipped.
	/// </summary>
	public void add_asset(string asset_name) {
		GameObject asset_object = GameObject.Find(asset_name);
		// An object that is found but has no T component also leaves the registry untouched, so an
		// earlier entry under that name stays in place.
		T asset = asset_object != null ? asset_object.GetComponent<T>() : null;
		if (asset != null) {
			assets[asset_name] = asset;
		}
	}
	
	public void add_asset(string asset_name, T asset) {
		assets[asset_name] = asset;
	}
	
	public bool has_asset(string asset_name) {
		return assets.ContainsKey(asset_name);
	}
	
	public T get_asset(string asset_name) {
		if (this.has_asset(asset_name)) {
			return assets[asset_name];
		}
		return null;
	}
	
}
