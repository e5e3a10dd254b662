/*
 * Keeps one shared prompt dialog and shows or hides it. set_prompt_dialog must run first, and the
 * message is never displayed.
 */
using Backbone;
using UnityEngine;

public class CommonUnity
{
	public static GameObject prompt_dialog = null;

	public static void open_prompt_dialog(string message)
	{
		prompt_dialog.SetActive (true);
	}

	public static void close_prompt_dialog()
	{
		prompt_dialog.SetActive (false);
	}

	public static void set_prompt_dialog(GameObject given_object)
	{
		prompt_dialog = given_object;
	}
}
