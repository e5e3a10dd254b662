/*
 * Component holding a stamp's sender, recipient, level id and state flags, with no behavior.
 */
using UnityEngine;

public class StampBox : MonoBehaviour 
{
	public string from_username;
	public string to_username;

	public int stamp_level_id;

	//Flags
	public bool read;
	public bool like;
	public bool removed;
	public bool removed_after_read;
}
