/*
 * Ground strip built from a single obstacle. It moves left while the game runs, can be deleted
 * once it is fully off screen, and forwards hit tests to that obstacle.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlappyGround : FlappyExecutable {
	FlappyObstacle obstacle;
	
	float x;
	float y;
	
	public float width = 800;
	string sprite_name = "ground";
	int depth = 3;

	public FlappyGround( FlappyStage stage ) : base ( stage ) {
	}
	
	public FlappyGround( FlappyStage stage, float x ) : base ( stage ) {
		this.x = x;
		// Centres the ground strip so its bottom edge sits on the stage bottom, application.height
		// below the top.
		float ground_center = application.height - stage.ground_height / 2f;
		// Example: with ground_height 200, the centre is 100 above the stage bottom, so y is 100
		// minus application.height.
		obstacle = new FlappyObstacle(stage, x, -ground_center, width, stage.ground_height, sprite_name, depth);
	}
	
	public float get_x() {
		return obstacle.x;
	}
	
	public bool can_be_deleted() {
		// Deletable only once x passes -800, one strip width left of the origin.
		if( get_x() < -width ) {
			return true;
		}
		return false;
	}
	
	public void delete() {
		obstacle.delete();
	}
	
	/// <summary>
	/// Unlike pipes, ground also scrolls before the stage has started; it stops only at game over.
	/// </summary>
	public override void execute() {
		if( !stage.gameover ) {
			obstacle.execute();
		}
	}
	
	public override void check( List<Vector3> points ) {
		obstacle.check( points );
	}
}
