using System.Collections.Generic;
using UnityEngine;
using System;
using System.Net;
using System.IO;
using System.Text;
using simple_json;
using System.Collections;

namespace Backbone
{
	/// <summary>
	/// Despite its name, each request blocks the main thread inside a coroutine until the response
	/// has been read.
	/// </summary>
	public class CommunicatorSync : MonoBehaviour
	{
		/// <summary>
		/// One cookie jar is shared by all CommunicatorSync requests, separate from the jars of the
		/// other communicators.
		/// </summary>
		public static CookieContainer cookie = new CookieContainer();

		public static void get(string url, Action<string> callback)
		{
			GameObject communicator_object = new GameObject("backbone_communicator");
			CommunicatorSync communicator = communicator_object.AddComponent<CommunicatorSync>();
			communicator.start_get (url, callback);
		}
		
		public static void post(string url, Dictionary<string, string> post_data, Action<string> callback)
		{
			GameObject communicator_object = new GameObject("backbone_communicator");
			CommunicatorSync communicator = communicator_object.AddComponent<CommunicatorSync>();
			communicator.start_post (url, post_data, callback);
		}

		public float wait_time = 0.1f;

		public void start_get(string url, Action<string> callback)
		{
			StartCoroutine(http_get_native(url, callback));
		}
		
		public void start_post(string url, Dictionary<string,string> post_data, Action<string> callback = null)
		{
			StartCoroutine(http_post_native(url, post_data, callback));
		}

		
		/// <summary>
		/// An error status such as not found still carries the server's reply, which the callback
		/// is given like any other.
		/// </summary>
		static WebResponse get_response(HttpWebRequest request)
		{
			try
			{
				return request.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				return e.Response;
			}
		}

		private IEnumerator http_get_native(string url, Action<string> callback = null)
		{
			HttpWebRequest request = WebRequest.Create (url) as HttpWebRequest;
			request.CookieContainer = cookie;
			WebResponse response = get_response(request);
			Stream response_stream = response.GetResponseStream();
			Encoding encoding = Encoding.GetEncoding("utf-8");
			StreamReader stream_reader = new StreamReader( response_stream, encoding);
			string response_string = string.Empty;
			int counter = 0;
			
			response_string = stream_reader.ReadToEnd ();
			stream_reader.Close();
			response.Close();
			
			// The callback runs inside the coroutine, and the object is destroyed after it, as
			// the POST one is, so the wait below never finishes.
			callback (response_string);
			Destroy (this.gameObject);
			yield return new WaitForSeconds (wait_time);
		}
		/// <summary>
		/// Builds the same form-encoded key=value&amp; body as the async post, then blocks until the
		/// full reply has been read.
		/// </summary>
		private IEnumerator http_post_native (string url, Dictionary<string,string> post_data, Action<string> callback = null)
		{
			string parameter = string.Empty;
			foreach (string key in post_data.Keys)
			{
				parameter += Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(post_data[key]) + "&";
			}
			byte[] data = Encoding.ASCII.GetBytes(parameter);
			
			// Prepare web request...
			HttpWebRequest request = WebRequest.Create (url) as HttpWebRequest;
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = data.Length;
			request.CookieContainer = cookie;
			Stream stream = request.GetRequestStream();
			stream.Write(data, 0, data.Length);
			stream.Close();
			
			WebResponse response = get_response(request);
			Stream response_stream = response.GetResponseStream();
			Encoding encoding = Encoding.GetEncoding("utf-8");
			StreamReader stream_reader = new StreamReader( response_stream, encoding);
			string response_string = stream_reader.ReadToEnd();
			stream_reader.Close();
			response.Close();
			
			if (callback != null)
			{
				callback (response_string);
			}
			// The object is destroyed after the callback runs, so the wait below never finishes.
			Destroy (this.gameObject);
			yield return new WaitForSeconds (wait_time);
		}
	}
}
