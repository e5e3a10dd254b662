/*
 * Collects messages passed in from Java into one text, numbering the lines from zero, as in "0 :
 * loaded".
 */
using UnityEngine;

public class AdmobUnity : MonoBehaviour {
	public string message;
	int counter;
	
	public void JavaMessageReceiver(string java_message)
	{
		update_message(java_message);
	}

	void update_message(string another)
	{
		message = message + counter.ToString() + " : " + another+ "\n";
		counter++;
	}
}
