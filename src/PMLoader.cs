/*
 * Shows an animated loading label, a remaining-time label and an optional tips label under the
 * panel registered for a tag. The constructor only stores the tag. init looks up the tag's
 * component and object and creates the labels. update is called repeatedly to advance the dots and
 * refresh the time, and end shrinks every label to nothing before destroying it.
 */
using UnityEngine;

public class PMLoader : PMBindable {
	private string tag;

	System.Action after_end;

	GameObject end_label_game_object;
	UILabel end_label;

	GameObject progress_game_object;
	UILabel progress_label;

	GameObject tips_game_object;
	UILabel tips_label;

	/// <summary>
	/// Counts update calls; text derives the number of dots from it.
	/// </summary>
	int loading;
	int max_loading = 5;
	private int depth = 201;
	private float size = 150f;
	private float progress_size = 70f;
	private float tips_size = 24f;
	/// <summary>
	/// Fraction of the panel height, measured down from the top, where the main label sits.
	/// </summary>
	private float loader_position = 0.4f;

	static System.Func<string> on_tips_callback;
    public PMLoader(string tag) {
        this.tag = tag;
        this.after_end = after_end;
    }

	public void update() {
		loading++;
		if (end_label != null) {
			end_label.text = text ();
		}
		if (progress_label != null) {
			progress_label.text = progress ();
		}
	}

    /// <summary>
    /// Must run before update can show anything and before end, which animates the object created
    /// here.
    /// </summary>
    public void init() {
        PMComponent pm_comp = PMTagManager.get_instance().get_tag_component(this.tag);

		end_label_game_object = new GameObject("label");
		end_label_game_object.transform.parent = PMTagManager.get_instance().get_tag(tag).transform;
		// Labels are centred horizontally; with a panel 500 high, the main label sits at y -200,
		// the progress label at -340 and the tips label at -480.
		end_label_game_object.transform.transform.localPosition = new Vector3(pm_comp.width / 2f, -pm_comp.height * loader_position, -depth);
		end_label_game_object.transform.transform.localScale = new Vector3(size, size, 1f);
		end_label = end_label_game_object.AddComponent <UILabel>();
		end_label.font = PMAssetManager<UIFont>.get_instance().get_asset("FontGame");
		end_label.depth = depth;
		end_label.text = text ();

		progress_game_object = new GameObject("label");
		progress_game_object.transform.parent = PMTagManager.get_instance().get_tag(tag).transform;
		progress_game_object.transform.transform.localPosition = new Vector3(pm_comp.width / 2f, -pm_comp.height * loader_position - progress_size * 2, -depth);
		progress_game_object.transform.transform.localScale = new Vector3(progress_size, progress_size, 1f);
		progress_label = progress_game_object.AddComponent <UILabel>();
		progress_label.font = PMAssetManager<UIFont>.get_instance().get_asset("FontGame");
		progress_label.depth = depth;
		progress_label.text = progress ();

		// The tips label exists only when the static callback is set and returns a non-empty
		// string.
		string tips = on_tips ();
		if (tips != string.Empty) {
			tips_game_object = new GameObject("tips");
			tips_game_object.transform.parent = PMTagManager.get_instance().get_tag(tag).transform;
			tips_game_object.transform.transform.localPosition = new Vector3(pm_comp.width / 2f, -pm_comp.height * loader_position - progress_size * 4, -depth);
			tips_game_object.transform.transform.localScale = new Vector3(tips_size, tips_size, 1f);
			tips_label = tips_game_object.AddComponent <UILabel>();
			tips_label.depth = depth;
			tips_label.text = tips;
			LocalizerNGUI.get_instance().localize(tips_game_object);
		}

	}

	string text() {
		string base_text = "loading";
		// Adds one dot per 60 updates, cycling from 0 to 4: loading 130 gives 2 dots, and loading
		// 300 gives none again.
		for (int i = 0; i < (loading / 60) % max_loading; i++) {
			base_text += ".";
		}

		return base_text;
	}

	string progress() {
		string base_text = string.Empty;
		// Stays empty when no asynchronous communicator is active.
		if (Backbone.CommunicatorAsync.active_communicator != null) {
			base_text = Backbone.CommunicatorAsync.active_communicator.get_remained_time_string ();
		}

		return base_text;
	}

	string on_tips() {
		string base_text = string.Empty;

		if (on_tips_callback != null) {
			base_text = on_tips_callback();
		}

		return base_text;
	}


	public void end(System.Action ended) {

		float loader_animation_time = 0.5f;

		// loader animation
		TweenScale tween_scale = UITweener.Add<TweenScale>(end_label_game_object, loader_animation_time);
		tween_scale.from = new Vector3 (size, size, 1f);
		tween_scale.to = Vector3.zero;
		// Only the main label's tween calls ended, so the caller is told when that label finishes
		// shrinking over 0.5 seconds.
		tween_scale.onFinished = (t1)=> {
			GameObject.Destroy(end_label_game_object);
			if (ended != null) {
				ended();
			}
		};

		// The other labels are checked for null, since the tips label may never have been created.
		if (progress_game_object != null) {
			TweenScale progress_tween_scale = UITweener.Add<TweenScale>(progress_game_object, loader_animation_time);
			progress_tween_scale.from = new Vector3 (progress_size, progress_size, 1f);
			progress_tween_scale.to = Vector3.zero;
			progress_tween_scale.onFinished = (t1)=> {
				GameObject.Destroy(progress_game_object);
			};
			
		}

		if (tips_game_object != null) {
			TweenScale tips_tween_scale = UITweener.Add<TweenScale>(tips_game_object, loader_animation_time);
			tips_tween_scale.from = new Vector3 (tips_size, tips_size, 1f);
			tips_tween_scale.to = Vector3.zero;
			tips_tween_scale.onFinished = (t1)=> {
				GameObject.Destroy(tips_game_object);
			};
			
		}


	}

}
