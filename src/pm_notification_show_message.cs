/*
 * State that plays a looping music track and otherwise initializes exactly as its base does.
 */
using Backbone;

using UnityEngine;

public class pm_notification_show_message : StateIdle
{
	public pm_notification_show_message(string state_name) : base(state_name)
	{
		music_asset_path = "Sounds/music/relax_05_CST_ARO_pure_luxury_L1";
		music_loop = true;
	}
	
	public override void init ()
	{
		base.init ();
	}
}
