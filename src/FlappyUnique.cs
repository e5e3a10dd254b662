/*
 * Bindable record holding the owner's username and timestamp strings, without a transaction id.
 */
using UnityEngine;

public class FlappyUnique : PMBindable {
	public string username;
	public string created_at;
	public string updated_at;
}
