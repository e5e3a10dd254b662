/*
 * Feedback screen state. On init it publishes the user record to the model manager so bound views
 * show the draft message. On send it enters the communicating state and has user_manager run
 * send_feedback, which posts the message with device details as JSON. The reply callback ends
 * communication and moves to the thank-you state.
 */
using System;
using System.Collections.Generic;
using Backbone;

public class pm_feedback_send_message : StateIdle 
{
	/// <summary>
	/// Every field except message is filled when an instance is created, capturing device name,
	/// model, app version and screen size as strings at that moment.
	/// </summary>
	public class Feedback
	{
		public string message = string.Empty;
		public string device_name = UnityEngine.SystemInfo.deviceName;
		public string device_model = UnityEngine.SystemInfo.deviceModel;
		public string version = application.version;
		public string screen_width = UnityEngine.Screen.width.ToString();
		public string screen_height = UnityEngine.Screen.height.ToString();
	}
	
	public pm_feedback_send_message(string state_name) : base(state_name)
	{
		music_asset_path = application.default_music_path;
		music_loop = true;
	}
	
	public override void init ()
	{
		DataManager dm = DataManager.get_instance();
		PMModelManager pmm = PMModelManager.get_instance();
		
		// Assigning alone notifies no one, so the next call sends the key user.feedback_message to
		// refresh observers bound there.
		pmm.assign_to_bindable_data("user", dm.user);
		pmm.notify_to_observers("user.feedback_message", true);
		
		UnityEngine.Debug.Log("pm_feedback_send_message.init()");
		
		base.init ();
	}
	
	public void on_send()
	{
		start_communicate();
		
		user_manager.get_instance().execute(new Action(send_feedback));
	}

	public void send_feedback()
	{
		DataManager dm = DataManager.get_instance();
		PMModelManager pmm = PMModelManager.get_instance();
		
		Feedback feedback = new Feedback();
		
		feedback.message = dm.user.feedback_message;
		
		Dictionary<string, string> parms = new Dictionary<string, string>();
		
		parms["title"] = "User Feedback";
		// The whole Feedback object travels in this one field as a JSON string.
		parms["body"] = simple_json.JsonFill.instance_to_json_string(feedback);
		parms["application_name"] = application.name;
		
		Backbone.CommunicatorAsync.post(application.endpoint + "send_feedback/", parms, new Action<string>(after_send_feedback));
	}
	
	public void after_send_feedback(string result)
	{
		UnityEngine.Debug.Log(result);
		
		// The reply is only logged; navigation happens whatever it contains.
		end_communicate();
		
		navigate("pm_feedback_thankyou");
	}
}
