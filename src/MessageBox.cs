/*
 * A direct message that, once read, posts itself to message_box/ as an update.
 */
using UnityEngine;

public class MessageBox : BoxBase
{
	public bool read;
	public bool like;

	public override void on_read ()
	{
		// Set before posting, so the serialized message carries read as true.
		read = true;
		notification_manager.get_instance().update<MessageBox>("message_box/", on_read_received, this);
	}
	
	void on_read_received (string result)
	{
		Debug.Log(result);
	}
}
