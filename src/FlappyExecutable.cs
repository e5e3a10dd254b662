/*
 * Base for per-frame stage items; execute and check are no-ops unless overridden.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlappyExecutable {
	public FlappyStage stage;
	
	public FlappyExecutable( FlappyStage stage ) {
		this.stage = stage;
	}
	
	public virtual void execute() {
	}
	
	public virtual void check( List<Vector3> points ) {
	}
}
