/*
 * Holds the server's broadcast and message lists and merges them into one list published to the
 * view.
 */
using System.Collections.Generic;

public class Notification
{
	public List<BroadcastBox> broadcast_box;
	public List<MessageBox> message_box;

	public List<BoxBase> combined_box;

	public Notification () {}

	public void update_combined_box () 
	{
		// Rebuilt on each call with broadcasts first, then messages, numbered across both: with 3
		// broadcasts, the first message gets index 3.
		combined_box = new List<BoxBase>();
		int new_index = 0;
		foreach (BroadcastBox box in broadcast_box) {
			box.index = new_index;
			combined_box.Add(box);
			new_index++;
		}
		foreach (MessageBox box in message_box) {
			box.index = new_index;
			combined_box.Add(box);
			new_index++;
		}
	}

	public void update_view ()
	{
		var manager = PMModelManager.get_instance();
		manager.assign_to_bindable_data("notification.combined_box", combined_box);
		// Observers are notified only after the new list is assigned, so they read the current
		// combined_box.
		manager.notify_to_observers("notification.combined_box", true);
	}
}
