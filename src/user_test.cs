/*
 * Debug GUI that starts a login through user_manager and shows a message once the queued callback
 * runs.
 */
using UnityEngine;
using Backbone;

public class user_test : MonoBehaviour {

	string message = string.Empty;

	void OnGUI () {
		GUILayout.Label(SystemInfo.deviceUniqueIdentifier);

		if (GUILayout.Button ("Execute")) {
			user_manager.get_instance().execute(user_test_callback);	
		}

		GUILayout.Label (message);
	}

	void user_test_callback () {
		message = "login, account creation is succeeed";
	}

}
