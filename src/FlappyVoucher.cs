/*
 * Server record of a reward voucher, with a model name, amount, level and reason. It maps the
 * model name to an icon and renders a four-cell row: gift box, reward icon, amount and reason
 * text.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlappyVoucher : FlappyBase {
	public int voucher_id;
	public bool exchanged;
	
	public string model_name;
	public int amount;
	public string level_field_name;
	public int level_id;
	
	public string reason_name;
	public int reason_id;
	
	/// <summary>
	/// Any unlisted or null model name falls through to "medal_background".
	/// </summary>
	public string get_icon_sprite() {
		switch( model_name ) {
		case "FlappyFish":
			return "food_0";
		case "FlappyBronze":
			return "medal_bronze";
		case "FlappySilver":
			return "medal_silver";
		case "FlappyGold":
			return "medal_gold";
		case "FlappyPlatinum":
			return "medal_platinum";
		}
		return "medal_background";
	}
	
	public override PMComponent convert( PMComponent parent ) {
		var layout = new PMLayout();
		layout.num_column = 4;
		// Column widths in the ratio 10:30:20:40 for the gift box, reward icon, amount and reason.
		layout.column_ratios = new List<float>() { 10.0f, 30.0f, 20.0f, 40.0f };
		layout.offsets = new List<float>() { 2.0f, 5.0f, 2.0f, 5.0f };
		layout.background_sprite = "status_frame_short";
		layout.background = true;

		layout.children.Add ( new PMElement { 
			button = false,
			icon = true,
			icon_layout = string.Empty,
			icon_size = new List<float>() { 160f, 160f },
			icon_sprite = "giftbox_closed",
		} );
		
		layout.children.Add ( new PMElement { 
			button = false,
			icon = true,
			icon_layout = string.Empty,
			icon_size = new List<float>() { 80f, 80f },
			icon_sprite = get_icon_sprite()
		} );
		
		layout.children.Add ( new PMElement {
			button = false,
			label_text = "+ " + amount.ToString(),
			label_size = 96,
			label_align = "left"
		} );
		
		layout.children.Add ( new PMElement {
			button = false,
			label_text = reason_name,
			label_size = 32,
			label_align = "left"
		} );
		return layout;
	}
}
