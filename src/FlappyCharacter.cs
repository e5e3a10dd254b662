/*
 * Runs the player character. The constructor rolls a seed from 0 to 99, and that seed picks both
 * the sprite and the reported level id. It then builds the sprite under the tagged stage object
 * and starts in a wait state. Each frame, execute hands control to the current state, which
 * returns the next one; on_tap swaps in a tap state directly. The animation_* methods change only
 * the motion fields, and update_position clamps y to the floor before writing it to the transform.
 * get_points gives four corner children's world positions for obstacle hit tests, and the static
 * OnGUI edits the shared tuning statics.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlappyCharacter {
	public FlappyState state;
	public GameObject root_object;
	public GameObject body_object;
	private UISprite body_sprite;
	private GameObject stage_object;
	private PMComponent stage_comp;
	private float elapsed_time;
	
	private BoxCollider collider;
	
	string stage_tag = "flappy_play.stage";
	/// <summary>
	/// Amplitude, in stage units, of the idle bob in animation_wait.
	/// </summary>
	float wait_width = 10;
	int depth = 4;
	
	List<GameObject> corners = new List<GameObject>();
	float corner_offset = 0.2f;
	
	float scale_bias = 1f;
	
	public FlappyStage stage;

	int seed;
	
	const float jump_rotation = 35f;
	
	float y;
	float velocity;
	float accel;
	
	float rotation_z;
	   	
	public static float sprite_width = 160.0f;
	public static float sprite_height = 120.0f;
	
	public static float jump_velocity = 1035.0f;
	public static float jump_accel = 0f;
	public static float gravity = -9000.0f;
	public static float accel_relax = 1.0f;
	public static float velocity_relax = 1.0f;
	public static float velocity_gain = -3157.0f;
	
	/// <summary>
	/// Order matters: seed must be set before init_view, because the sprite name depends on it, and
	/// the view must exist before any state runs.
	/// </summary>
	public FlappyCharacter( FlappyStage stage ) {
		this.stage = stage;
		// The int overload excludes the maximum, so seed is 0 to 99.
		seed = UnityEngine.Random.Range( 0, 100 );
		init_view();
		init_state();
	}
	
	/// <summary>
	/// State-machine step: the current state does its work and returns the state to use next frame,
	/// which may be itself.
	/// </summary>
	public void execute() {
		state = state.execute();
	}
	
	/// <summary>
	/// Tiers: 91 to 99 gives black on a night stage and tora otherwise, 81 to 90 gives tora, 51 to
	/// 80 gives mike, and 0 to 50 gives the default. Side effect: the black case shrinks
	/// corner_offset to 0.18, so this must run before the corners are placed. Example: seed 95 on a
	/// "_night" stage gives "character_black".
	/// </summary>
	public string get_sprite_name() {
		if( seed > 90 ) {
			if( stage.sprite_postfix == "_night" ) {
				corner_offset = 0.18f;
				return "character_black";
			}
			return "character_tora";
		}
		if( seed > 80 ) {
			return "character_tora";
		}
		if( seed > 50 ) {
			return "character_mike";
		}
		return "character";
	}
	
	/// <summary>
	/// Mirrors the branches of get_sprite_name, so the id sent with results matches the sprite
	/// shown; change both together. Example: seed 60 gives 1.
	/// </summary>
	public int get_level_id() {
		if( seed > 90 ) {
			if( stage.sprite_postfix == "_night" ) {
				return 3;
			}
			return 2;
		}
		if( seed > 80 ) {
			return 2;
		}
		if( seed > 50 ) {
			return 1;
		}
		return 0;
	}
	
	private void init_view() {
		stage_comp = PMTagManager.get_instance().get_tag_component( stage_tag );
		stage_object = PMTagManager.get_instance().get_tag( stage_tag );
		
		
		// Root sits at the stage origin with unit scale, so the body's local coordinates are plain
		// stage units.
		root_object = new GameObject( "character" );
		root_object.transform.parent = stage_object.transform;
		root_object.transform.localPosition = Vector3.zero;
		root_object.transform.localScale = Vector3.one;
		
		body_object = new GameObject( "frame" );
		body_object.transform.parent = root_object.transform;
		
		
		// Local y starts half the stage height below the stage top, at its centre, where the wait
		// animation also centres.
		body_object.transform.transform.localPosition = new Vector3( stage.character_x, -stage_comp.height / 2f, 1f );
		// Scaling the body by the sprite size makes its children's local offsets fractions of the
		// sprite box, not stage units.
		body_object.transform.transform.localScale = new Vector3( sprite_width, sprite_height, 1f );
		body_sprite = body_object.AddComponent<UISprite>();
		body_sprite.atlas = PMAssetManager<UIAtlas>.get_instance().get_asset( "AtlasGame" );
		body_sprite.spriteName = get_sprite_name();
		body_sprite.depth = depth;
		
		
		// With the body scale of 160 by 120, an offset of 0.2 puts each corner 32 units out in x
		// and 24 in y, or 28.8 and 21.6 at 0.18. The corners rotate with the body because they are
		// its children.
		var corner_0 = new GameObject( "corner_0" );
		corner_0.transform.parent = body_object.transform;
		corner_0.transform.transform.localScale = Vector3.one;
		corner_0.transform.localPosition = new Vector3( + corner_offset, + corner_offset, 0f );
		corners.Add( corner_0 );
		
		var corner_1 = new GameObject( "corner_1" );
		corner_1.transform.parent = body_object.transform;
		corner_1.transform.transform.localScale = Vector3.one;
		corner_1.transform.localPosition = new Vector3( + corner_offset, - corner_offset, 0f );
		corners.Add( corner_1 );

		var corner_2 = new GameObject( "corner_2" );
		corner_2.transform.parent = body_object.transform;
		corner_2.transform.transform.localScale = Vector3.one;
		corner_2.transform.localPosition = new Vector3( - corner_offset, - corner_offset, 0f );
		corners.Add( corner_2 );
		
		var corner_3 = new GameObject( "corner_3" );
		corner_3.transform.parent = body_object.transform;
		corner_3.transform.transform.localScale = Vector3.one;
		corner_3.transform.localPosition = new Vector3( - corner_offset, + corner_offset, 0f );
		corners.Add( corner_3 );
	}
	
	private void init_state() {
		state = new FlappyWaitState( this );
	}
	
	/// <summary>
	/// Replaces whatever state is current, so each tap restarts the jump. The clip is loaded on
	/// every tap and played at the world origin.
	/// </summary>
	public void on_tap() {
		state = new FlappyTapState( this );
		AudioClip clip = Resources.Load("Sounds/025838285-game-jump-sound-effect-3", typeof(AudioClip)) as AudioClip;
		AudioSource.PlayClipAtPoint( clip, Vector3.zero );
	}
	
	/// <summary>
	/// Bobs y around the stage centre by up to 10 units. The argument of Sin grows by 10 per
	/// second, so one cycle takes about 0.63 s.
	/// </summary>
	public void animation_wait() {
		elapsed_time += Time.deltaTime;
		y = -stage_comp.height / 2f + wait_width * Mathf.Sin( elapsed_time * 10 );
	}
	
	/// <summary>
	/// Only sets the starting values; the actual motion happens in animation_fall. Example: a tap
	/// gives velocity 1035 and a 35° tilt.
	/// </summary>
	public void animation_jump() {
		rotation_z = jump_rotation;
		velocity = jump_velocity;
		accel = jump_accel;
	}
	
	/// <summary>
	/// At 60 fps, velocity drops by about 52.6 per frame from 1035, so the rise ends after about 20
	/// frames, roughly a third of a second.
	/// </summary>
	public void animation_fall() {
		float dt = Time.deltaTime;
		// Only velocity_gain and velocity_relax act here; gravity and accel are not used in this
		// integration.
		velocity += velocity_gain * dt;
		velocity *= velocity_relax;
		y = y + velocity * dt;
		// The nose tips down only while falling, at 300° per second, and stops at -90°. From 35°
		// that takes about 0.42 s.
		if( velocity < 0 ) {
			rotation_z -= dt * 300f;
		}
		if( rotation_z < -90f ) {
			rotation_z = -90f;
		}
	}
	
	public void update_position() {
		// Floor clamp: ground height plus 90% of the corner half-height, shifted down by the
		// stage height, so measured from the stage bottom as in FlappyGround.
		float lower = stage.ground_height + sprite_height * corner_offset * 0.9f - application.height;
		if( y < lower ) {
			y = lower;
		}
		// x stays at the stage's character_x, and z matches the 1 used in init_view, so only y and
		// the tilt change here.
		body_object.transform.localPosition = new Vector3( stage.character_x, y, 1 );
		body_object.transform.localRotation = Quaternion.Euler( 0, 0, rotation_z );
	}
	
	/// <summary>
	/// Reads world positions on each call, so the points include the current rotation and the
	/// stage's placement. They are listed in the order corner_0 to corner_3.
	/// </summary>
	public List<Vector3> get_points() {
		var result = new List<Vector3>();
		foreach( var corner in corners ) {
			result.Add( corner.transform.position );
		}
		return result;
	}
	
	/// <summary>
	/// Immediate-mode tuning panel. This class isn't a MonoBehaviour, so this must be called from
	/// some component's OnGUI. Each row is 40 high and holds a name, the current value and a
	/// slider, in 200-wide columns.
	/// </summary>
	public static void OnGUI() {
		
		float sx = 0;
		float sy = 0;
		float sw = 200;
		float sh = 40;
		GUI.Label( new Rect( sx, sy, sw, sh ), "jump_velocity" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), jump_velocity.ToString() );
		// The slider returns the edited value, and that value is written back to the static, so
		// the change applies to every character at once.
		jump_velocity = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), jump_velocity, 500, 2000 );
		
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "jump_accel" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), jump_accel.ToString() );
		jump_accel = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), jump_accel, 0, 1000 );
		
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "gravity" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), gravity.ToString() );
		gravity = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), gravity, -20000, 0 );
		
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "accel_relax" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), accel_relax.ToString() );
		accel_relax = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), accel_relax, 0.0f, 2.0f );
		
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "velocity_relax" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), velocity_relax.ToString() );
		velocity_relax = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), velocity_relax, 0.0f, 2.0f );
		
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "velocity_gain" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), velocity_gain.ToString() );
		velocity_gain = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), velocity_gain, -10000, 0 );
		
		
		// init_view reads the sprite size, so size changes apply only to characters built
		// afterwards. update_position, however, also reads sprite_height every frame for the
		// floor.
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "sprite_width" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), sprite_width.ToString() );
		sprite_width = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), sprite_width, 0, 160 );
		
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "sprite_height" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), sprite_height.ToString() );
		sprite_height = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), sprite_height, 0, 120 );
		
		// These rows edit statics of FlappyStage and FlappyPipe through the same slider pattern.
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "obstacle_initial" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), FlappyStage.obstacle_initial.ToString() );
		FlappyStage.obstacle_initial = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), FlappyStage.obstacle_initial, 0, 15000 );
		
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "obstacle_distance" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), FlappyStage.obstacle_distance.ToString() );
		FlappyStage.obstacle_distance = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), FlappyStage.obstacle_distance, 0, 1500 );

		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "top_margin" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), FlappyPipe.top_margin.ToString() );
		FlappyPipe.top_margin = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), FlappyPipe.top_margin, 0, 500 );
		
		sy += sh;
		GUI.Label( new Rect( sx, sy, sw, sh ), "bottom_margin" );
		GUI.Label( new Rect( sx + sw, sy, sw, sh ), FlappyPipe.bottom_margin.ToString() );
		FlappyPipe.bottom_margin = GUI.HorizontalSlider( new Rect( sx + sw + sw, sy, sw, sh ), FlappyPipe.bottom_margin, 0, 500 );
	}
}
