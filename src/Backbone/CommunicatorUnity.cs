/*
 * Sends GET and form POST requests through Unity's WWW class inside a coroutine, one new
 * GameObject per request. The coroutine waits for the download, passes its text to the callback
 * when one was given, then destroys the object. No timeout or retry is applied here.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Net;
using System.Collections;

namespace Backbone
{
	public class CommunicatorUnity : MonoBehaviour
	{
		public static CookieContainer cookie = new CookieContainer();

		public static void get(string url, Action<string> callback)
		{
			GameObject communicator_object = new GameObject("backbone_communicator");
			CommunicatorUnity communicator = communicator_object.AddComponent<CommunicatorUnity>();
			communicator.start_get (url, callback);
		}
		
		public static void post(string url, Dictionary<string, string> post_data, Action<string> callback)
		{
			GameObject communicator_object = new GameObject("backbone_communicator");
			CommunicatorUnity communicator = communicator_object.AddComponent<CommunicatorUnity>();
			communicator.start_post (url, post_data, callback);
		}

		public float wait_time = 0.1f;

		public void start_get(string url, Action<string> callback)
		{
			StartCoroutine(http_get(url, callback));
		}
		
		public void start_post(string url, Dictionary<string,string> post_data, Action<string> callback = null)
		{
			StartCoroutine(http_post(url, post_data, callback));
		}

		private IEnumerator http_get(string url, Action<string> callback = null)
		{
			WWW communication = new WWW(url);
			// Yielding the WWW object suspends the coroutine until the download finishes, so the
			// callback runs on the main thread.
			yield return communication;
			if (callback != null)
			{
				callback(communication.text);
			}
			Destroy(this.gameObject);
		}

		private IEnumerator http_post(string url, Dictionary<string,string> post_data, Action<string> callback = null)
		{
			WWWForm form = new WWWForm();
			// WWWForm encodes each pair; the dictionary is only read here, unlike
			// CommunicatorAsync.post, which adds keys to it.
			foreach (KeyValuePair<string, string> post_arg in post_data)
			{
				form.AddField(post_arg.Key, post_arg.Value);
			}
			WWW communication = new WWW(url, form);
			yield return communication;
			if (callback != null)
			{
				callback(communication.text);
			}
			Destroy(this.gameObject);
		}
	}
}
