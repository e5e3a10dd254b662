/*
 * Fetches badges from the server, binds each one to the model manager, then runs the caller's
 * callback.
 */
using UnityEngine;
using System;


public class FlappyBadge : PMBindable {
	
	public static Action synced = null;
	public string model_name;
	public int count;

	public static bool sync(Action synced) {
		FlappyBadge.synced = synced;
		return Server<FlappyBadge>.get_instance().get(null, after_sync, true);
	}

	public static void after_sync() {
		PMModelManager manager = PMModelManager.get_instance();
		foreach (FlappyBadge badge in Server<FlappyBadge>.get_instance().objects()) {
			// A badge whose model_name is "coin" is bound under "coin_badge".
			manager.assign_and_notify_bindable_data(badge.model_name + "_badge", badge);
		}
		if (synced != null) {
			synced ();
		}
	}
}
