/*
 * Holds the player's currency counts fetched from the server and shows them as a four-column
 * status bar. sync stores a callback in a static field and starts the fetch. after_sync publishes
 * the first fetched object under "status_snapshot" and then runs that callback. get_status returns
 * the same object, or null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class FlappyStatus : PMBindable {
	public int fish_amount;
	public int bronze_amount;
	public int silver_amount;
	public int gold_amount;
	public int plemium_amount;
	
	/// <summary>
	/// Only one callback is kept, so a second sync before the first completes replaces the first
	/// callback.
	/// </summary>
	public static Action synced = null;

	public static bool sync( Action synced ) {
		FlappyStatus.synced = synced;
		return Server<FlappyStatus>.get_instance().get( null, after_sync, true );
	}

	public static void after_sync() {
		update_bind();
		if( synced != null ) {
			synced();
		}
	}
	
	public static void update_bind() {
		// Publishes the first fetched status, which is null when the list is empty, so views bound
		// to "status_snapshot" refresh.
		PMModelManager.get_instance().assign_and_notify_bindable_data( "status_snapshot", Server<FlappyStatus>.get_instance().objects().FirstOrDefault() );
	}

	public static FlappyStatus get_status() {
		// Returns null when the list is missing or empty, instead of failing.
		if( Server<FlappyStatus>.get_instance().objects() != null && Server<FlappyStatus>.get_instance().objects().FirstOrDefault() != null ) {
			return Server<FlappyStatus>.get_instance().objects().FirstOrDefault();
		}
		return null;
	}
	
	public override PMComponent convert( PMComponent parent ) {
		var layout = new PMLayout();
		// Four columns for four elements: fish, bronze, silver and gold, in that order.
		layout.num_column = 4;
		layout.offsets = new List<float>() { 0.0f, 10.0f, 0.0f, 10.0f };
		layout.background_sprite = "status_frame_short_top";
		layout.background = true;
		layout.enabled_color = new List<float>() {1f, 1f, 1f, 0.5f};
		
		// Slides the bar down into view after a one-second delay, taking half a second with
		// ease-out.
		var tween = new PMTween();
		tween.tween_type = "slidein";
		tween.delay = 1f;
		tween.direction = "down";
		tween.duration = 0.5f;
		tween.method = "easeout";
		tween.force = true;
		layout.tweens.Add( tween );

		layout.children.Add ( new PMElement {
			button = false,
			label_text = fish_amount.ToString(),
			label_size = 48,
			icon = true,
			icon_sprite = "food_0",
			icon_size = new List<float>() { 80, 80 },
			icon_layout = "top"
		} );
		
		layout.children.Add ( new PMElement {
			button = false,
			label_text = bronze_amount.ToString(),
			label_size = 48,
			icon = true,
			icon_sprite = "medal_bronze",
			icon_size = new List<float>() { 80, 80 },
			icon_layout = "top"
		} );
		
		layout.children.Add ( new PMElement {
			button = false,
			label_text = silver_amount.ToString(),
			label_size = 48,
			icon = true,
			icon_sprite = "medal_silver",
			icon_size = new List<float>() { 80, 80 },
			icon_layout = "top"
		} );
		
		layout.children.Add ( new PMElement {
			button = false,
			label_text = gold_amount.ToString(),
			label_size = 48,
			icon = true,
			icon_sprite = "medal_gold",
			icon_size = new List<float>() { 80, 80 },
			icon_layout = "top"
		} );
		return layout;
	}

}
