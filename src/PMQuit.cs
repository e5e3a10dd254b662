/*
 * A menu element that sends the "on_quit" command, showing an 80 by 80 quit icon and a templated
 * label on a green button.
 */
using UnityEngine;

public class PMQuit : PMBindable 
{

	public PMQuit (){}

	public override PMComponent convert (PMComponent parent)
	{
		return new PMElement {command = true, command_string = "on_quit", icon = true, label_text = "{{candy_top.quit}}", icon_sprite = "icon_quit_80", icon_size = new System.Collections.Generic.List<float>{80f,80f}, atlas_name = string.Empty, background_sprite = "icon_button_green"};
	}
}
