/*
 * Sends HTTP requests without blocking the frame loop. Each static entry point returns false when
 * the device is offline. Otherwise it creates a fresh GameObject carrying one CommunicatorAsync
 * and stores the send call as trial so it can be repeated. The reply is read on the thread that
 * completes BeginGetResponse and left in result_string. Update, on the main thread, polls that
 * field, hands it to the caller's callback and destroys the object. Update also counts elapsed
 * time; past the limit it resends through trial until the retry count is spent, then runs the
 * error path.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Net;
using System.IO;
using System.Text;

namespace Backbone
{
	public class Communicator
	{
		/// <summary>
		/// This reflects only Unity's reachability flag: a reachable network does not mean the
		/// server will answer.
		/// </summary>
		public static bool is_internet_available()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				return false;
			}
			return true;
		}
	}

	public class CommunicatorAsync : MonoBehaviour
	{
		/// <summary>
		/// GET and form POST requests attach this container, while JSON and DELETE requests do not.
		/// While it is null, those requests send and keep no cookies.
		/// </summary>
		public static CookieContainer cookie = null;

		public static bool get(string url, Action<string> callback)
		{
			if (! Communicator.is_internet_available ())
			{
				return false;
			}

			CommunicatorAsync new_communicator = create_new_communicator (callback);
			// The closure captures url, so a retry sends the identical request on the same object,
			// which keeps the original callback.
			new_communicator.trial = () =>
			{
				new_communicator.start_get(url);
			};
			new_communicator.trial ();

			return true;
		}

		public static bool post(string url, Dictionary<string, string> post_data, Action<string> callback)
		{
			if (! Communicator.is_internet_available ())
			{
				return false;
			}

			// These keys are written into the caller's own dictionary, overwriting same-named
			// entries, so the caller sees them after the call.
			post_data["application_name"] = application.name;
			post_data["language_code"] = SystemInfoUnity.get_language().ToString ();

			CommunicatorAsync new_communicator = create_new_communicator (callback);
			new_communicator.trial = () => 
			{
				new_communicator.start_post (url, post_data);
			};
			new_communicator.trial ();

			return true;
		}

		public static bool post_json(string url, string json_string, Action<string> callback)
		{
			if (! Communicator.is_internet_available ())
			{
				return false;
			}

			CommunicatorAsync new_communicator = create_new_communicator (callback);
			new_communicator.trial = () => 
			{
				new_communicator.start_post_json(url, json_string);
			};
			new_communicator.trial ();

			return true;
		}

		public static bool put_json(string url, string json_string, Action<string> callback)
		{
			if (! Communicator.is_internet_available ())
			{
				return false;
			}

			CommunicatorAsync new_communicator = create_new_communicator (callback);
			new_communicator.trial = () => 
			{
				new_communicator.start_put_json(url, json_string);
			};
			new_communicator.trial ();

			return true;
		}

		public static bool delete(string url, Action<string> callback)
		{
			if (! Communicator.is_internet_available ())
			{
				return false;
			}

			CommunicatorAsync new_communicator = create_new_communicator (callback);
			new_communicator.trial = () =>
			{
				new_communicator.start_delete(url);
			};
			new_communicator.trial ();

			return true;
		}

		public static bool login_required()
		{
			if (cookie != null)
			{
				cookie = null;
			}
			if (cookie == null)
			{
				cookie = new CookieContainer();
				return true;
			}
			return false;
		}

		public Action<string> local_callback;
		public int tried_count;
		public float elapsed_time = 0f;
		string result_string = string.Empty;
		
		/// <summary>
		/// Always refers to the most recently created communicator; earlier ones still run to
		/// completion on their own objects.
		/// </summary>
		public static CommunicatorAsync active_communicator;
		public static Action on_communication_error_callback;
		public Action trial;
		/// <summary>
		/// One object per request means concurrent requests each keep their own timer, retry count
		/// and result.
		/// </summary>
		public static CommunicatorAsync create_new_communicator(Action<string> callback)
		{
			GameObject communicator_object = new GameObject("backbone_communicator");
			CommunicatorAsync communicator = communicator_object.AddComponent<CommunicatorAsync>();
			communicator.local_callback = callback;
			active_communicator = communicator;
			return communicator;
		}

		public void start_get(string url)
		{
			start_get_web_request(url);
		}

		public void start_post(string url, Dictionary<string, string> post_data)
		{
			start_post_web_request(url, post_data);
		}

		public void start_post_json(string url, string json_string)
		{
			start_post_json_web_request(url, json_string);
		}

		public void start_put_json(string url, string json_string)
		{
			start_put_json_web_request(url, json_string);
		}

		public void start_delete(string url)
		{
			start_delete_web_request(url);
		}

		public void start_get_web_request(string url)
		{
			HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
			request.CookieContainer = cookie;
			request.BeginGetResponse (complete_web_request, request);
		}

		public void start_post_web_request(string url, Dictionary<string, string> post_data)
		{
			string parameter = string.Empty;
			foreach (string key in post_data.Keys)
			{
				// Keys and values are form-encoded (non-ASCII as UTF-8 escapes), so the ASCII
				// bytes below keep every character; a trailing "&" is left.
				parameter += Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(post_data[key]) + "&";
			}
			// For example, the single pair name = "a b" becomes "name=a%20b&", which is 11 bytes.
			byte[] data = Encoding.ASCII.GetBytes(parameter);
 
			// Prepare web request...
			HttpWebRequest request = WebRequest.Create (url) as HttpWebRequest;
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			// This is set before the request stream is opened and must match the number of bytes
			// written to it.
			request.ContentLength = data.Length;
			request.CookieContainer = cookie;

			try
			{
				Stream stream = request.GetRequestStream();
				stream.Write(data, 0, data.Length);
				stream.Close();
			}
			catch 
			{
				// If sending the body fails, "{}" is stored so the next Update hands the callback
				// an empty JSON object rather than waiting for the timeout.
				result_string = "{}";
			}
			
			request.BeginGetResponse(complete_web_request, request);
		}

		public void start_post_json_web_request(string url, string json_string)
		{
			byte[] bodyRaw = Encoding.ASCII.GetBytes(json_string);
			// Prepare web request...
			HttpWebRequest request = WebRequest.Create (url) as HttpWebRequest;
			request.Method = "POST";
			request.ContentType = "application/json";
			// StreamWriter encodes as UTF-8 by default, so non-ASCII characters in the JSON are
			// sent intact.
			var streamWriter = new StreamWriter (request.GetRequestStream ());
			streamWriter.Write (json_string);
			streamWriter.Flush ();
			streamWriter.Close();
			request.BeginGetResponse(complete_web_request, request);
		}
		

		public void start_put_json_web_request(string url, string json_string)
		{
			byte[] bodyRaw = Encoding.ASCII.GetBytes(json_string);
			// Prepare web request...
			HttpWebRequest request = WebRequest.Create (url) as HttpWebRequest;
			request.Method = "PUT";
			request.ContentType = "application/json";
			
			var streamWriter = new StreamWriter (request.GetRequestStream ());
			streamWriter.Write (json_string);
			streamWriter.Flush ();
			streamWriter.Close();
			request.BeginGetResponse(complete_web_request, request);
		}


		
		public void start_delete_web_request(string url)
		{
			HttpWebRequest request = WebRequest.Create (url) as HttpWebRequest;
			request.Method = "DELETE";			
			request.BeginGetResponse(complete_web_request, request);
		}

		
		/// <summary>
		/// This runs on the thread that finishes the asynchronous request, not on Unity's main
		/// thread, so it only stores text in result_string for Update to pick up.
		/// </summary>
		public void complete_web_request(IAsyncResult result)
		{
			HttpWebRequest request = result.AsyncState as HttpWebRequest;
			
			WebResponse response;
			try
			{
				// A WebException with no response, such as a failed connection, is not caught
				// here. result_string then stays empty, and only the timeout in
				// update_elapsed_time can end the request.
				response = request.EndGetResponse(result);
			}
			catch (WebException e) when (e.Response != null)
			{
				// An error status such as not found still carries the server's reply, which the
				// callback is given like any other.
				response = e.Response;
			}
			
			HttpWebResponse http_response = response as HttpWebResponse;
			if (http_response == null)
			{
				UnityEngine.Debug.Log("response is null");
			}
			
			Stream response_stream = http_response.GetResponseStream();
			// The body is always decoded as UTF-8, whatever charset the response declares.
			StreamReader stream_reader = new StreamReader( response_stream, Encoding.GetEncoding("utf-8"));
			string response_string = stream_reader.ReadToEnd();
			stream_reader.Close();
			response.Close();
			
			// An empty body leaves result_string empty, which update_result cannot tell apart from
			// no reply yet, so such a reply ends only through the timeout.
			result_string = response_string;
		}
		
		private void Update()
		{
			update_elapsed_time ();
			update_result ();
		}

		/// <summary>
		/// When the limit is reached and retries are used up, the object is destroyed and the error
		/// path runs once: the custom error callback if set, else the default route.
		/// </summary>
		private void update_elapsed_time()
		{
			elapsed_time += UnityEngine.Time.deltaTime;
			// Time.deltaTime is scaled frame time, so setting Time.timeScale to 0 also stops this
			// clock.
			if (elapsed_time > application.communication_max_elapsed_time_in_seconds)
			{
				if (tried_count < application.communication_max_trial_count)
				{
					UnityEngine.Debug.Log("tried_count:" + tried_count);
					// With a maximum trial count of 2, the request is sent three times in all:
					// tried_count goes 0 to 1 to 2, and at 2 the error path runs.
					tried_count++; 
					retry ();
				}
				else
				{
					if (on_communication_error_callback != null)
					{
						Destroy (this.gameObject);
						on_communication_error_callback();
					}
					else
					{
						default_communication_error ();
					}
				}
			}
		}

		public string get_remained_time_string()
		{
			// The cast truncates. For example, a limit of 10 and 3.4 s elapsed gives (int)6.6 = 6,
			// shown as "6/10".
			int remained = (int)(application.communication_max_elapsed_time_in_seconds - elapsed_time);
			return remained + "/" + application.communication_max_elapsed_time_in_seconds;
		}

		private void retry()
		{
			// The reset comes first so the resend gets a full time window. A late reply to an
			// earlier attempt writes the same field and is delivered just like the new one.
			elapsed_time = 0f;
			trial ();
		}

		private void update_result()
		{
			if (result_string != string.Empty)
			{
				// The field is read and cleared in one atomic step, so no write from the worker
				// thread falls between them, and before the callback runs, so the callback is
				// called once even if it starts another request.
				string result_copied = System.Threading.Interlocked.Exchange(ref result_string, string.Empty);
				local_callback (result_copied);
				UnityEngine.Object.Destroy(this.gameObject);
			}
		}
		private void default_communication_error()
		{
			Destroy (this.gameObject);
			// The error route goes to the current main state as the text "navigate " followed by
			// application.on_error_state; that state's notify decides what to do with it.
			StateManager.get_instance ().main_state.notify ("navigate " + application.on_error_state);
		}
	}
}
