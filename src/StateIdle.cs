using UnityEngine;
using Backbone;
using System.Reflection;

/// <summary>
/// Base of every screen state: keeps its name and music, rebuilds its panel, moves between states and
/// runs the commands its panel's buttons send.
/// </summary>
public class StateIdle : State
{
	public string state_name;
	public string music_asset_path;
	public bool music_loop;
	public bool communicating = false;

	static AudioSource music_source;

	public StateIdle(string state_name)
	{
		this.state_name = state_name;
	}

	public override void init()
	{
		base.init();
		update_music();
	}

	public void reset()
	{
		PMManager.get_instance().reset_panel(state_name);
	}

	public void navigate(string name)
	{
		State next = StateManager.get_instance().get_state(name);
		StateManager.get_instance().navigate(name);
		if (next != null)
		{
			next.init();
		}
	}

	public void show_popup(string name)
	{
		StateManager manager = StateManager.get_instance();
		State popup = manager.get_state(name);
		if (popup == null) return;
		manager.set_panel_active_status(name, true, 1f, true);
		manager.popup_state = popup;
		popup.init();
	}

	public void close_popup()
	{
		StateManager manager = StateManager.get_instance();
		if (manager.popup_state != null)
		{
			manager.popup_state.set_active(false);
			manager.popup_state = null;
		}
	}

	/// <summary>
	/// "command NAME [ARG]" calls the public method NAME, "navigate NAME" and "popup NAME" move; anything
	/// else is ignored.
	/// </summary>
	public override void notify(object data)
	{
		string text = data as string;
		if (text == null) return;
		string[] words = text.Split(new char[] {' '}, 3);
		if (words.Length < 2) return;

		switch (words[0])
		{
		case "command":
			MethodInfo method = GetType().GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance);
			if (method == null) return;
			object[] args = method.GetParameters().Length == 1 ? new object[] { words.Length > 2 ? words[2] : string.Empty } : null;
			method.Invoke(this, args);
			break;
		case "navigate":
			navigate(words[1]);
			break;
		case "popup":
			show_popup(words[1]);
			break;
		}
	}

	public void start_communicate()
	{
		communicating = true;
	}

	public void end_communicate()
	{
		communicating = false;
	}

	/// <summary>
	/// Plays this state's music on one shared source while music is available and the user's "music"
	/// setting is on, and stops it otherwise.
	/// </summary>
	public void update_music()
	{
		if (music_source == null)
		{
			music_source = new GameObject("music").AddComponent<AudioSource>();
		}
		AudioClip clip = string.IsNullOrEmpty(music_asset_path) ? null : Resources.Load(music_asset_path, typeof(AudioClip)) as AudioClip;
		if (clip == null || !application.music_available || !music_enabled())
		{
			if (music_source.isPlaying) music_source.Stop();
			return;
		}
		if (music_source.isPlaying && music_source.clip.name == clip.name) return;
		if (music_source.isPlaying) music_source.Stop();
		music_source.clip = clip;
		music_source.loop = music_loop;
		music_source.Play();
	}

	bool music_enabled()
	{
		FlappyUser user = DataManager.get_instance().user;
		if (user == null || user.settings == null) return true;
		PMSetting music = user.settings.Find(s => s.name == "music");
		return music == null || music.enabled;
	}

	public void on_quit()
	{
		Application.Quit();
	}
}
