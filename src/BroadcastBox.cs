/*
 * A broadcast notification that, when read, posts a history record carrying its own id to
 * broadcast_box_history/ and logs the server reply.
 */
using UnityEngine;

public class BroadcastBox : BoxBase
{
	public BroadcastBox ()	
	{
	}

	public override void on_read ()
	{
		var history = new BroadcastBoxHistory();
		history.broad_cast_box_id = id;
		notification_manager.get_instance().add<BroadcastBoxHistory>("broadcast_box_history/", on_read_received, history);
	}

	void on_read_received (string result)
	{
		Debug.Log(result);
	}
}
