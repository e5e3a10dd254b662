/*
 * Builds tweener components on GameObjects from a plain-data description. attach_to dispatches on
 * tween_type to an attach method. Most attach methods find a named direct child with
 * get_child_by_name, add a tweener, apply the shared duration, delay, method and style through
 * update_common, and then set from and to. The static shortcuts return preconfigured instances
 * that the caller still has to attach.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class PMTween
{
	public string	tween_type;
	public float	duration = 1f;
	public string	method = "linear";
	public string	style = "once";
	public bool		is_attached = false;
	public string   direction = "up";
	public float	delay = 0.0f;
	
	//slide
	public bool use_from_as_default = false;
	public bool use_to_as_default = false;
	
	//alpha
	public float alpha_from;
	public float alpha_to;
	public bool recursive = true;
	public string target = "_background";
	
	//position
	public List<float> position_from;
	public List<float> position_to;
	public string collect_to_tag = string.Empty;
	public string collect_sprite_name = string.Empty;
	public string collect_sound = string.Empty;

	
	//scale
	public List<float> scale_from;
	public List<float> scale_to;
	
	//rotation
	public List<float> rotation_from;
	public List<float> rotation_to;
	
	//color
	public List<float> color_from;
	public List<float> color_to;
	
	//text
	public float	text_from;
	public float	text_to;

	public bool     force;
	
	public float collect_icon_size_x;
	public float collect_icon_size_y;
	public int collect_count;
	
	//generic
	public float generic_from;
	public float generic_to;
	public Action<float, Dictionary<string, GameObject>> generic_callback;
	
	public PMTween() {}	

	/// <summary>
	/// Dispatches on tween_type; an unrecognized type adds nothing to parent.
	/// </summary>
	public void attach_to(GameObject parent)
	{
		switch(tween_type)
		{
		case "position":
			attach_position_tween(parent);
			break;
			
		case "rotation":
			attach_rotation_tween(parent);
			break;
			
		case "scale":
			attach_scale_tween(parent);
			break;
			
		case "alpha":
			attach_alpha_tween(parent);
			break;
			
		case "color":
			break;
			
		case "slidein":
			attach_slidein_tween(parent);
			break;
			
		case "slideout":
			attach_slideout_tween(parent);
			break;
			
		case "text":
			attach_text_tween(parent);
			break;
			
		case "puni":
			attach_puni_tween(parent);
			break;
			
		case "generic":
			attach_generic_tween(parent);
			break;
			
		case "collect":
			attach_collect_tween(parent);
			break;
			
		default:
			break;
		}
	}
	
	/// <summary>
	/// Tweens the _background child from position_from to position_to; both lists need at least
	/// three entries, read as x, y and z. If there is no such child, force makes the parent itself
	/// the target; otherwise nothing is added.
	/// </summary>
	public void attach_position_tween(GameObject parent)
	{
		GameObject background = get_child_by_name(parent, "_background");
		
		if (background == null)
		{
			if (force)
			{
				background = parent;		
			}
			else
			{
				return;
			}
		}
		
		TweenPosition tween = background.AddComponent<TweenPosition>();
		
		update_common (tween);
		
		tween.from = new Vector3(position_from[0], position_from[1], position_from[2]);
		tween.to = new Vector3(position_to[0], position_to[1], position_to[2]);
		
		// Moves the object to the start position at once, instead of leaving it at its current
		// position until the tween first updates.
		if (use_from_as_default)
		{
			background.transform.localPosition = new Vector3(position_from[0], position_from[1], position_from[2]);
		}
	}
	
	/// <summary>
	/// Works like the position tween, using Euler angles in degrees, but has no force fallback: a
	/// missing _background child means nothing is added.
	/// </summary>
	public void attach_rotation_tween(GameObject parent)
	{
		GameObject background = get_child_by_name(parent, "_background");
		
		if (background == null) return;
		
		TweenRotation tween = background.AddComponent<TweenRotation>();
		
		update_common (tween);
		
		tween.from = new Vector3(rotation_from[0], rotation_from[1], rotation_from[2]);
		tween.to = new Vector3(rotation_to[0], rotation_to[1], rotation_to[2]);
		
		if (use_from_as_default)
		{
			background.transform.localRotation = Quaternion.Euler(tween.from);
		}
	}
	
	/// <summary>
	/// Scale values are factors of the target's current localScale, captured before the tweener is
	/// added. Example: localScale (2, 2, 1) with scale_from (0.9, 1, 1) gives from (1.8, 2, 1). The
	/// child searched for is named by the target field.
	/// </summary>
	public void attach_scale_tween(GameObject parent)
	{
		GameObject background = get_child_by_name(parent, target);
		
		if (background == null) return;
		
		Vector3 default_size = background.transform.localScale;
		
		TweenScale tween = background.AddComponent<TweenScale>();
		
		update_common (tween);
		
		tween.from = new Vector3(scale_from[0] * default_size.x, scale_from[1] * default_size.y, scale_from[2] * default_size.z);
		tween.to = new Vector3(scale_to[0] * default_size.x, scale_to[1] * default_size.y, scale_to[2] * default_size.z);
		
		if (use_from_as_default) 
		{
			background.transform.localScale = tween.from;
		}
	}
	
	/// <summary>
	/// With recursive set, which is the default, every direct child of parent gets its own alpha
	/// tween and target is ignored; grandchildren are not visited. Otherwise only the child named
	/// by target is tweened.
	/// </summary>
	public void attach_alpha_tween(GameObject parent)
	{
		if (recursive) 
		{
			foreach (Transform obj in parent.transform) 
			{
				GameObject background = obj.gameObject;
				
				attach_alpha_tween_each(background);
			}
		}
		else
		{
			GameObject background = get_child_by_name(parent, target);
			
			if (background == null) return;
			
			attach_alpha_tween_each(background);
		}
	}
	
	/// <summary>
	/// The target parameter here is the object being tweened, not the target field. When both
	/// default flags are set, use_to_as_default wins. An object without a UIWidget still gets the
	/// tween but no immediate alpha.
	/// </summary>
	private void attach_alpha_tween_each(GameObject target)
	{
		TweenAlpha tween = target.AddComponent<TweenAlpha>();
		
		update_common (tween);
		
		tween.from = alpha_from;
		tween.to = alpha_to;
		
		if (use_from_as_default || use_to_as_default)
		{
			UIWidget widget = target.GetComponent<UIWidget>();
			
			if (widget != null)
			{
				if (use_to_as_default) widget.alpha = tween.to;
				else widget.alpha = tween.from;
			}
		}
	}
	
	/// <summary>
	/// Both color lists need four entries, read as red, green, blue and alpha. With
	/// use_from_as_default, the start color goes to a UITexture and to a UISprite if the object has
	/// either.
	/// </summary>
	public void attach_color_tween(GameObject parent)
	{
		GameObject background = get_child_by_name(parent, "_background");
		
		if (background == null) return;
		
		TweenColor tween = background.AddComponent<TweenColor>();
		
		update_common (tween);
		
		tween.from = new Color(color_from[0], color_from[1], color_from[2], color_from[3]);
		tween.to = new Color(color_to[0], color_to[1], color_to[2], color_to[3]);
		
		if (use_from_as_default)
		{	
			UITexture texture = background.GetComponent<UITexture>();
			if (texture != null) texture.color = tween.from;
			
			UISprite sprite = background.GetComponent<UISprite>();
			if (sprite != null) sprite.color = tween.from;
		}
	}
	
	/// <summary>
	/// Counts a number on the _label child. That child must carry a UILabel, since the label is
	/// looked up on every update.
	/// </summary>
	public void attach_text_tween(GameObject parent)
	{
		GameObject label = get_child_by_name(parent, "_label");
		
		if (label == null) return;
		
		TweenGeneric tween = label.AddComponent<TweenGeneric>();
					
		update_common (tween);
		
		tween.from = text_from;
		tween.to = text_to;
		
		tween.on_update_callback = (v) =>
		{		
			// The int cast drops the fraction toward zero, so 41.7 shows as 41.
			label.GetComponent<UILabel>().text = ((int)v).ToString();
		};
	}
	
	/// <summary>
	/// Builds three separate pingpong scale tweens for the _background, _label and _icon children;
	/// a missing child is skipped by the null check in attach_scale_tween. Only duration and delay
	/// carry over from this instance.
	/// </summary>
	public void attach_puni_tween(GameObject parent)
	{
		add_puni_tween("_background", duration, delay).attach_scale_tween(parent);
		add_puni_tween("_label", duration, delay).attach_scale_tween(parent);
		add_puni_tween("_icon", duration, delay).attach_scale_tween(parent);
	}
	
	/// <summary>
	/// This tweener sits on parent itself. Its callback gets each tweened value along with a
	/// name-keyed snapshot of parent's direct children, taken when the tween is attached.
	/// </summary>
	public void attach_generic_tween(GameObject parent)
	{
		TweenGeneric tween = parent.AddComponent<TweenGeneric>();
		
		update_common (tween);
		
		Dictionary<string, GameObject> gameobjects = new Dictionary<string, GameObject>();
		
		foreach (Transform child in parent.transform)
		{
			// Dictionary.Add throws on a duplicate key, so two direct children with the same name
			// make this method fail.
			gameobjects.Add(child.gameObject.name, child.gameObject);
		}
		
		tween.from = generic_from;
		tween.to = generic_to;
		
		tween.on_update_callback = (v) =>
		{		
			// generic_callback is read on every update, so it may be assigned after attaching;
			// while it is null, updates do nothing.
			if (generic_callback != null) 
			{
				generic_callback(v, gameobjects);
			}
		};
	}
	
	/// <summary>
	/// Spawns a sprite under parent that flies to the tagged object's position and fades toward 0.7
	/// alpha; the sprite destroys itself when the move ends.
	/// </summary>
	public void attach_collect_tween(GameObject parent)
	{
		GameObject star_object = new GameObject(collect_sprite_name);
		
		star_object.transform.parent = parent.transform;
		star_object.transform.localPosition = Vector3.zero;
		star_object.transform.localScale = new Vector3(collect_icon_size_x, collect_icon_size_y, 1f);
		
		UISprite sprite = star_object.AddComponent<UISprite>();
		
		sprite.atlas = PMAssetManager<UIAtlas>.get_instance().get_asset("AtlasGame");
		sprite.spriteName = collect_sprite_name;
		sprite.depth = 500;
		
		// Each spawned sprite gets a random duration between half and all of the configured one,
		// for example 0.5 to 1 second when duration is 1.
		float duration = UnityEngine.Random.Range(this.duration * 0.5f, this.duration);
		
		// collect_to_tag must be registered with PMTagManager: get_tag returns null for an unknown
		// tag, and the .transform access then throws.
		Vector3 target = PMTagManager.get_instance().get_tag(collect_to_tag).transform.position;
		// Keeps the sprite's own z, so only x and y follow the tag's world position.
		Vector3 final_target = new Vector3(target.x, target.y, star_object.transform.position.z);
		
		// The last argument makes the tween run in world space, which matches the world position
		// read from the tag.
		TweenPosition tween = TweenPosition.Begin(star_object, duration, final_target, true);
		
		tween.method = UITweener.Method.EaseInOut;
		tween.delay = delay;
		
		tween.onFinished = delegate(UITweener t) 
		{
			UnityEngine.GameObject.Destroy(star_object);
		};
		
		TweenAlpha.Begin(star_object, duration, 0.7f);
	}
	
	/// <summary>
	/// With force the parent itself slides; otherwise its _background child does. The object ends
	/// at its current local position and starts one screen height or width away. Example: direction
	/// up, height 960 and position (0, 0, 0) give a start of (0, -960, 0). An unknown direction
	/// starts it at the local origin.
	/// </summary>
	public void attach_slidein_tween(GameObject parent)
	{
		GameObject background = null;
		
		if (force) background = parent;
		else background = get_child_by_name(parent, "_background");
		
		if (background == null) return;
		
		TweenPosition tween = background.AddComponent<TweenPosition>();
		
		update_common (tween);
		
		Vector3 from = Vector3.zero;
		
		switch (direction)
		{
		case "up":
			from = background.transform.localPosition - new Vector3(0f, application.height, 0f);
			break;
		case "down":
			from = background.transform.localPosition + new Vector3(0f, application.height, 0f);
			break;
		case "left":
			from = background.transform.localPosition - new Vector3(application.width, 0f, 0f);
			break;
		case "right":
			from = background.transform.localPosition + new Vector3(application.width, 0f, 0f);
			break;
		}
		
		tween.from = from;
		tween.to = background.transform.localPosition;
		
		// Places the object at the start right away, so it is not seen at its resting place before
		// the tween begins.
		background.transform.localPosition = from;
	}
	
	/// <summary>
	/// Picks the object the same way as the slide-in: the parent with force, else its _background
	/// child, and adds nothing if that child is missing.
	/// </summary>
	public void attach_slideout_tween(GameObject parent)
	{
		GameObject background = null;
		
		if (force) background = parent;
		else background = get_child_by_name(parent, "_background");
		
		if (background == null) return;
		
		TweenPosition tween = background.AddComponent<TweenPosition>();
		
		update_common (tween);
		
		Vector3 to = Vector3.zero;
		
		switch (direction)
		{
		case "up":
			to = background.transform.localPosition + new Vector3(0f, application.height, 0f);
			break;
		case "down":
			to = background.transform.localPosition - new Vector3(0f, application.height, 0f);
			break;
		case "left":
			to = background.transform.localPosition + new Vector3(application.width, 0f, 0f);
			break;
		case "right":
			to = background.transform.localPosition - new Vector3(application.width, 0f, 0f);
			break;
		}

		tween.from = to;
		tween.to = background.transform.localPosition;
	}
	
	/// <summary>
	/// Copies the settings that every attach method shares; unrecognized method or style strings
	/// fall back through get_method and get_style.
	/// </summary>
	public void update_common(UITweener tween)
	{
		tween.duration = duration;
		tween.delay = delay;
		tween.method = get_method();
		tween.style = get_style();
	}
	
	/// <summary>
	/// Matching is exact and case-sensitive; any other string, including null, gives Linear.
	/// </summary>
	public UITweener.Method get_method()
	{
		switch(method)
		{
		case "linear":
			return UITweener.Method.Linear;
			
		case "easeout":
			return UITweener.Method.EaseOut;
			
		case "easein":
			return UITweener.Method.EaseIn;
			
		case "easeinout":
			return UITweener.Method.EaseInOut;
		}
		
		return UITweener.Method.Linear;
	}
	
	/// <summary>
	/// Follows the same fallback rule as get_method: any unmatched string gives Once.
	/// </summary>
	public UITweener.Style get_style()
	{
		switch(style)
		{
		case "once":
			return UITweener.Style.Once;
			
		case "loop":
			return UITweener.Style.Loop;
			
		case "pingpong":
			return UITweener.Style.PingPong;
		}
		
		return UITweener.Style.Once;
	}
	
	/// <summary>
	/// Searches direct children only and returns the first exact name match, or null.
	/// </summary>
	public GameObject get_child_by_name(GameObject parent, string name)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.gameObject.name == name)
			{
				return child.gameObject;
			}
		}
		
		return null;
	}
	
	#region shortcut methods
	/// <summary>
	/// Returns a configured instance that is not yet attached; the caller attaches it, as
	/// attach_puni_tween does with attach_scale_tween. The from and to factors squash x and then y,
	/// relative to the target's current scale.
	/// </summary>
	public static PMTween add_puni_tween(string target, float duration, float delay=0f)
	{ 
		PMTween tween = new PMTween();
		tween.tween_type = "scale";
		tween.scale_from = new List<float>() { 0.9f, 1f, 1f };
		tween.scale_to = new List<float>() { 1f, 0.9f, 1f };
		
		tween.delay = delay;
		tween.duration = duration;
		tween.target = target;
		tween.method = "easeinout";
		tween.style = "pingpong";
		
		return tween;
	}
	
	/// <summary>
	/// Returns a collect tween that is not yet attached; each attach_to call on it spawns one
	/// flying sprite.
	/// </summary>
	public static PMTween add_collect_effect(string tag, string sprite_name, string collect_sound, float icon_size_x, float icon_size_y, int count, float duration, float delay)
	{
		PMTween tween = new PMTween();
		tween.tween_type = "collect";
		
		tween.collect_to_tag = tag;
		tween.collect_sprite_name = sprite_name;
		tween.collect_sound = collect_sound;
		tween.collect_icon_size_x = icon_size_x;
		tween.collect_icon_size_y = icon_size_y;
		tween.collect_count = count;
		tween.delay = delay;
		
		tween.duration = duration;
		tween.method = "easein";
		
		return tween;
	}
	
	/// <summary>
	/// Grows the target to focus_size and back over duration seconds each way. Each finished tweener
	/// destroys itself, so nothing is left behind.
	/// </summary>
	public static void add_appeal(GameObject target, float duration, float default_size, float focus_size)
	{
		// Only the x and y scale come from the sizes; z is fixed at 1 in both directions.
		TweenScale t = UITweener.Add<TweenScale>(target, duration);
		
		t.from = new Vector3(default_size, default_size, 1f);
		t.to = new Vector3(focus_size, focus_size, 1f);
		
		t.onFinished = delegate(UITweener t1) 
		{
			UnityEngine.GameObject.Destroy(t1);
			
			TweenScale t2 = UITweener.Add<TweenScale>(target, duration);
			
			t2.from = new Vector3(focus_size, focus_size, 1f);
			t2.to = new Vector3(default_size, default_size, 1f);
			
			t2.onFinished = (UITweener t3) =>
			{
				UnityEngine.GameObject.Destroy(t3);
			};
		};
	}
	
	#endregion
}
