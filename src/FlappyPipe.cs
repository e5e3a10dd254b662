/*
 * Builds one pipe pair as three obstacles: an upper pipe, a lower pipe and a tall block above the
 * upper one, separated by a random gap. The pieces move while the stage runs, and the pipe scores
 * once when it passes the character. Callers run execute and check on it, and use can_be_deleted
 * before delete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlappyPipe : FlappyExecutable {
	FlappyObstacle top;
	FlappyObstacle bottom;
	FlappyObstacle sky;

	float x;
	float y;
	
	float width = 200;
	float height = 1280f;
	float distance = 350f;

	public static float top_margin = 50;
	public static float bottom_margin = 300;

	string top_sprite_name = "pipe_top";
	string bottom_sprite_name = "pipe_bottom";
	int depth = 2;
	bool passed;
	
	public FlappyPipe( FlappyStage stage ) : base( stage ) {
	}
	
	public FlappyPipe( FlappyStage stage, float x ) : base( stage ) {
		this.x = x;
		
		float half_height = height / 2f;
		
		// Int overload: width is 158 to 316, and the upper bound is excluded.
		width = UnityEngine.Random.Range( 158, 317 );
		// The upper bound shrinks by 20 per point, so the gaps tighten as the score rises, for
		// example 350 to 499 at score 10. The clamp keeps the gap at least 350 once the bound
		// falls toward the minimum.
		distance = UnityEngine.Random.Range( 350, 700 - stage.score * 20 );
		if( distance < 350f ) {
			distance = 350f;
		}
		// y is the bottom edge of the upper pipe. Example: with distance 350 and default margins,
		// y lies in [-630, -50], and the gap runs from y - distance up to y.
		y = -UnityEngine.Random.Range( top_margin, height - distance - bottom_margin );
		
		// Each piece is 1280 high and centred, so adding half_height puts the upper pipe's bottom
		// edge at y. The lower pipe's top edge lands at y - distance.
		top    = new FlappyObstacle( stage, x, y + half_height, width, height, 		 top_sprite_name, depth );
		bottom = new FlappyObstacle( stage, x, y + half_height - distance - height, width, height, bottom_sprite_name, depth );
		// The block is 6400 high and centred at 3840 + y + 640, so its bottom edge is at y + 1280,
		// the top of the upper pipe. This closes the route over the pipe.
		sky    = new FlappyObstacle( stage, x, height * 3 + y + half_height, width, height*5, bottom_sprite_name, depth );
	}
	
	public float get_x() {
		return top.x;
	}

	public bool can_be_deleted() {
		// The width differs per pipe, so each pipe waits until it has fully cleared x = 0 before
		// it can be removed.
		if( get_x() < -width ) {
			return true;
		}
		return false;
	}
	
	public bool is_passed() {
		// Scoring line at the character's x; the passed flag makes each pipe score once.
		return get_x() < stage.character_x;
	}
	
	public void delete() {
		top.delete();
		bottom.delete();
		sky.delete();
	}
	
	public override void execute() {
		if( stage.started ) {
			if( !stage.gameover ) {
				top.execute();
				bottom.execute();
				sky.execute();
			}
			// The score check stays outside the game-over test, but the pieces stop moving at game
			// over, so no further pass can occur.
			if( !passed ) {
				if( is_passed() ) {
					passed = true;
					stage.increment_score();	
				}
			}
		}
	}
	
	public override void check( List<Vector3> points ) {
		top.check( points );
		bottom.check( points );
		sky.check( points );
	}
}
