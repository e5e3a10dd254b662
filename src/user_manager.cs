/*
 * Per-device account and session singleton for server calls. Credentials come from the device
 * identifier and its hash. execute queues actions until a login succeeds, creating the account
 * first when login fails. The save, load and user-list requests each run through execute with a
 * final callback of their own. It also reads and writes the player's data file, which is encrypted
 * by default.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using simple_json;

/*
このファイルは変更しないでください。
最新のものへ更新する際に、すべてが更新されます。
*/

public class user_manager {
	private bool account_created = false;
	/// <summary>
	/// When true, each successful login leaves logined false, so every later execute logs in again.
	/// </summary>
	private bool always_try_login = false;
	private bool logined = false;
	private bool logging_in = false;

	private Dictionary<string, string> user_post_data ;
	private List<Action> waiting_callbacks = new List<Action>();
	private Action<string> failed_callback;	

	private string username = string.Empty;
	private string password = string.Empty;
	private string username_prefix = string.Empty;

	private string login_point = "user_login_formless/";
	private string create_account_point = "user_registration_formless/";
	private string user_save_point = "user_data_save";
	private string user_load_point = "user_data_load";
	private string get_users_point = "get_users";


	public string login_url = string.Empty;
	public string create_account_url = string.Empty;
	public string user_save_url = string.Empty;
	public string user_load_url = string.Empty;
	public string get_users_url = string.Empty;

	private user_manager () {
		// Order matters: get_password hashes the username field, so that field must be filled
		// first.
		username = get_username();
		password = get_password(); 	

		user_post_data = new Dictionary<string, string>();
		user_post_data["username"] = username;
		user_post_data["password"] = password;

		failed_callback = default_failed_callback;

		Backbone.CommunicatorAsync.login_required();

		// Each URL is application.endpoint followed directly by its path, with no separator added.
		login_url = application.endpoint + login_point;
		create_account_url = application.endpoint + create_account_point;
		user_save_url = application.endpoint + user_save_point;
		user_load_url = application.endpoint + user_load_point;
		get_users_url = application.endpoint + get_users_point;
	}
	private static user_manager instance = null;

	/// <summary>
	/// Callbacks made while a login is under way wait in turn and all run once it succeeds; only
	/// one login goes out.
	/// </summary>
	public bool execute(Action callback) {
		
		// Once logged in, the callback runs synchronously and true is returned.
		if (logined) {
			callback();
			return true;
		}

		waiting_callbacks.Add(callback);
		// If the login cannot be posted, logging_in stays false and the callback stays queued, so
		// the next execute tries again; otherwise a login already in flight just gains another
		// waiting callback.
		if (!logging_in) {
			logging_in = login ();
		}
		return logging_in;
	}

	/// <summary>
	/// Each post waits on login with its own url, data and callback.
	/// </summary>
	public bool post(string url, Dictionary<string, string> post_data, Action<string> result_callback) {
		// application.endpoint is prefixed here, so url is a relative path such as "report/".
		return execute(() => Backbone.CommunicatorAsync.post(application.endpoint + url, post_data, result_callback));
	}

	public bool login() {
		return Backbone.CommunicatorAsync.post(login_url, user_post_data, after_login_callback);
	}

	public void after_login_callback(string result) {
		json json_result = JsonMapper.loads(result);
		if(json_result.Dictionary().ContainsKey("status")) {
			string status = (string)json_result.Dictionary()["status"];
			if(status == "success") {
			
				// if always_try_login is true, logined stays false and the next request logs in again.
				if (!always_try_login) {
					logined = true;
				}
				logging_in = false;
				// The queue is swapped out before it runs, so a callback that calls execute lands
				// in the new list rather than the one being walked.
				List<Action> callbacks = waiting_callbacks;
				waiting_callbacks = new List<Action>();
				foreach (Action callback in callbacks) {
					callback();
				}
				return;
			}
		}
		// Any reply without a success status, including a failed login, is treated as a missing
		// account and starts account creation.
		failed_callback("login failed start create account");
		create_account ();
	}

	public void create_account() {
		Backbone.CommunicatorAsync.post(create_account_url, user_post_data, after_create_account_callback);
	}

	public void after_create_account_callback(string result) {
		json json_result = JsonMapper.loads(result);

		if(json_result.Dictionary().ContainsKey("status")) {
			string status = (string)json_result.Dictionary()["status"];
			if(status == "success") {
				// When creation succeeds, the code logs in again with the same credentials, which
				// leads back to after_login_callback.
				account_created = true;
				login();
			} else {
				// On failure the queued callbacks keep waiting, and a later execute starts a fresh
				// login.
				logging_in = false;
				failed_callback("account creation failed"); 
			}
		} else {
			logging_in = false;
			failed_callback("account creation failed"); 
		}
	}

	void default_failed_callback(string message) {
		Debug.Log (message);	
	}

	public string get_username () {
		// The username is the optional prefix followed by the device's unique identifier.
		string uniqueid = SystemInfo.deviceUniqueIdentifier.ToString ();
		return username_prefix + uniqueid;
	}
	public string get_password () {
		return hash_manager.get_instance ().hash (username);
	}

	// -----------------------------
	// save and load
	// -----------------------------

	public void save_to_server(string contents, Action<string> final) {
		// Contents and final are kept in fields that are read when start_user_save runs, so a
		// second save before login completes sends the later contents and reports only to the
		// later final.
		user_save_final = final;
		user_save_contents = contents;
		// Runs at once when logged in, otherwise after a successful login.
		user_manager.get_instance ().execute (start_user_save);
	}

	string user_save_contents = string.Empty;

	void start_user_save() {
		// Its own dictionary, so the credentials that a later login sends are kept.
		Dictionary<string, string> post_data = new Dictionary<string, string> ();
		post_data ["contents"] = user_save_contents;
		post_data ["application_name"] = application.name;
		post_data["market"] = SystemInfoUnity.get_platform().ToString();
		post_data["device"] = SystemInfoUnity.get_device();
		post_data["language"] = SystemInfoUnity.get_language().ToString();
		post_data["os"] = SystemInfoUnity.get_os();
		post_data["version"] = application.version;

		Backbone.CommunicatorAsync.post(user_save_url, post_data, after_user_save);
	}

	Action<string> user_save_final;
	void after_user_save(string result){
		user_save_final (result);
	}

	Action<string> user_load_final;
	public void load_from_server(Action<string> final) {
		user_load_final = final;
		user_manager.get_instance ().execute (start_user_load);
	}

	void start_user_load () {
		Dictionary<string, string> post_data = new Dictionary<string, string> ();
		post_data ["application_name"] = application.name;
		Backbone.CommunicatorAsync.post(user_load_url, post_data, after_user_load);
	}

	void after_user_load (string result) {
		user_load_final (result);
	}


	Action<string> get_users_final;
	string get_users_mode = string.Empty;
	/// <summary>
	/// mode defaults to "random" and is posted as it is; as with save, the mode and final are kept
	/// in fields until the request starts.
	/// </summary>
	public void get_users(Action<string> final, string mode = "random") {
		get_users_final = final;
		get_users_mode = mode;
		user_manager.get_instance ().execute (start_get_users);
	}

	void start_get_users () {
		Dictionary<string, string> post_data = new Dictionary<string, string> ();
		post_data ["application_name"] = application.name;
		post_data ["mode"] = get_users_mode;
		Backbone.CommunicatorAsync.post(get_users_url, post_data, after_get_users);
	}

	void after_get_users (string result) {
		get_users_final (result);
	}

	// -------------------------------
	// save and load
	// -------------------------------
	string user_data_path = "UserData.txt";

	public void save_to_file(string contents, bool encrypt = true) {
		// When encrypt is true the contents go through encrypt_manager, so load_from_file must be
		// called with the same flag to read them back.
		if (encrypt) {
			contents = encrypt_manager.get_instance().encrypt(contents);
			file_io_unity.get_instance().WriteText(user_data_path, contents);
		} else {
			file_io_unity.get_instance().WriteText(user_data_path, contents);
		}
	}

	public T load_from_file<T> (bool encrypt = true) where T : new() {
		T t = default(T);
		
		// A missing file returns default(T), which is null for classes, and DataManager replaces
		// that with a new user.
		if (!file_io_unity.get_instance().Exists (user_data_path)) {
			return t;
		}

		try {		

			string json;
			if (encrypt) {
				json = file_io_unity.get_instance().ReadText(user_data_path);
				json = encrypt_manager.get_instance().decrypt(json);
			} else {
				json = file_io_unity.get_instance().ReadText(user_data_path);
			}

			t = JsonFill.create<T>(json);
	
		}
		catch {
			// Any read, decrypt or parse error is reported to the server, and default(T) is
			// returned.
			reporter.error ("user_manager.load_from_file() is failed");
		}
		return t;
	}

	public static user_manager get_instance() {
		if (instance == null) {
			instance = new user_manager ();
		}
		return instance;
	}
}
