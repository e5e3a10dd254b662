/*
 * Lazily created singleton: the private constructor forces every use through get_instance.
 */
using UnityEngine;

public class FlappyManager {
	private FlappyManager() { }
	private static FlappyManager instance = null;
	public static FlappyManager get_instance() {
		if( instance == null ) {
			instance = new FlappyManager();
		}
		return instance;
	}
}
