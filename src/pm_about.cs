/*
 * State with a looping music track whose review action opens an external web address built from
 * application.name.
 */
using Backbone;

using UnityEngine;

public class pm_about : StateIdle
{
	public pm_about(string state_name) : base(state_name)
	{
		music_asset_path = "Sounds/music/relax_05_CST_ARO_pure_luxury_L1";
		music_loop = true;
	}
	
	public void on_review()
	{
		string url = "http://www.amazon.com/gp/mas/dl/android?p=" + application.name;
		Application.OpenURL(url);
	}
}
