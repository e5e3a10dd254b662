/*
 * Mail entry with sender, recipient and state flags, adding no behavior.
 */
using UnityEngine;

public class MailBox : BoxBase
{
	public string from_username;
	public string to_username;
	public string contents;

	//Flags
	public bool read;
	public bool like;
	public bool removed;
	public bool removed_after_read;
	
}
