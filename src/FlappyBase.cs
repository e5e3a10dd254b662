/*
 * Bindable record holding the owner's username, a transaction id and timestamp strings.
 */
using UnityEngine;

public class FlappyBase : PMBindable {
	public string username;
	public int transaction_id;
	public string created_at;
	public string updated_at;
}
