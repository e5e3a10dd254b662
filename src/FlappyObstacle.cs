/*
 * Owns one moving, collidable sprite rectangle under the tagged stage object. Ground strips and
 * each of a pipe's three parts use it. The constructor appends the stage's sprite postfix to the
 * name, copies stage.speed and builds the view. execute then moves x by speed each second and
 * writes the new position, check reports a crash to the stage when a point lies inside the
 * collider, and delete removes the objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class FlappyObstacle {	
	FlappyStage stage;
	
	public GameObject root_object;
	public GameObject body_object;
	public UISprite body_sprite;
	public GameObject stage_object;
	public PMComponent stage_comp;
	
	public BoxCollider collider;
	
	public float x;
	public float y;
	public float width;
	public float height;
	public string sprite_name;
	public int depth;
	
	public string stage_tag = "flappy_play.stage";
	
	/// <summary>
	/// The -1 default is replaced by stage.speed in the constructor.
	/// </summary>
	float speed = -1f;

	public FlappyObstacle( FlappyStage stage, float x, float y, float width, float height, string sprite_name, int depth ) {
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
		// Example: "ground" on a stage with postfix "_night" becomes "ground_night".
		this.sprite_name = sprite_name + stage.sprite_postfix;
		this.stage = stage;
		speed = stage.speed;
		this.depth = depth;
		init_view();
	}
	
	void init_view() {
		stage_comp = PMTagManager.get_instance().get_tag_component( stage_tag );
		stage_object = PMTagManager.get_instance().get_tag( stage_tag );
		
		root_object = new GameObject( "collision" );
		root_object.transform.parent = stage_object.transform;
		root_object.transform.localPosition = Vector3.zero;
		root_object.transform.localScale = Vector3.one;
		
		body_object = new GameObject( "frame" );
		body_object.transform.parent = root_object.transform;
		
		// The rectangle is centred on (x, y), and its scale is the width and height, as the pipe
		// offsets assume.
		body_object.transform.transform.localPosition = new Vector3( x, y, 1 );
		body_object.transform.transform.localScale = new Vector3( width, height, 1 );
		body_sprite = body_object.AddComponent<UISprite>();
		body_sprite.atlas = PMAssetManager<UIAtlas>.get_instance().get_asset( "AtlasGame" );
		body_sprite.spriteName = sprite_name;
		body_sprite.type = UISprite.Type.Sliced;
		body_sprite.depth = depth;

		// The collider sits on the scaled body, so its world bounds follow the sprite's position
		// and scale each frame.
		collider = body_object.AddComponent<BoxCollider>();
	}
	
	public void execute() {
		// Frame-rate independent: speed is in stage units per second.
		x += speed * Time.deltaTime;
		body_object.transform.transform.localPosition = new Vector3( x, y, 1 );
	}
	
	public void check( List<Vector3> points ) {
		if( stage.gameover ) {
			return;
		}
		if( collider != null ) {
			foreach( var point in points ) {
				// gameover is tested only before the loop, so one call can trigger on_crash once
				// for each contained point.
				if( collider.bounds.Contains( point ) ) {
					stage.on_crash();
				}
			}
		}
	}
	
	public void delete() {
		// Destroy is deferred to the end of the frame; the root's destruction also takes its
		// children.
		UnityEngine.GameObject.Destroy( body_object );
		UnityEngine.GameObject.Destroy( root_object );
	}
}
