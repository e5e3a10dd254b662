/*
 * Holds a movie path and offers attach_to, which takes a parent GameObject.
 */
using UnityEngine;

public class PMMovie
{
	public string movie_path = string.Empty;
	
	public PMMovie() {}
	
	public void attach_to(GameObject parent)
	{

	}
}
