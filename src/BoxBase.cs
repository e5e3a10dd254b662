/*
 * Holds a notification entry whose raw JSON text in contents is parsed into a title and body, and
 * turns it into a view element for the panel that asks. convert picks a list row or a single view
 * by panel name, and both views call evaluate first, so contents is parsed again on every render.
 */
using UnityEngine;
using simple_json;

public class BoxContentsGeneric
{
	public string title = "<title>";
	public string body = "<boday>";
	
	public BoxContentsGeneric (){}
}

public class BoxBase : PMBindable
{
	public string contents;

	public BoxContentsGeneric expaned_contents;

	public int id = -1;
	public string application_name = string.Empty;
	public string username = string.Empty;
	public string language_code = string.Empty;
	public string created_at = string.Empty;
	public string updated_at = string.Empty;

	public BoxBase(){}

	public virtual void evaluate ()
	{
		try {
			expaned_contents = JsonFill.create<BoxContentsGeneric>(contents);
		} catch { expaned_contents = new BoxContentsGeneric(); }
	}

	public override PMComponent convert (PMComponent parent)
	{
		// Substring match, so any panel name containing "list" gets the row form.
		if (parent.panel_name.Contains("list")) { return this.on_list(); }
		else return this.on_single(); 
	}

	public virtual PMComponent on_list ()
	{	
		evaluate();
		Debug.Log("on_list");
		// The command embeds index: row 2 sends "on_selected notification.combined_box.2", so
		// index must match the entry's position in combined_box.
		return new PMElement {
			label_text = expaned_contents.title,
			background_sprite = "icon_button_grey",
			command = true,
			command_string = "on_selected notification.combined_box."+index.ToString()
		};
	}

	public virtual PMComponent on_single ()
	{
		evaluate();
		return new PMElement {
			label_text = this.label_text
		};
	}

	public virtual void on_read () {}
}
