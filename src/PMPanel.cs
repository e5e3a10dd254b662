/*
 * Plain data describing a panel: its name, depth and layout.
 */
using UnityEngine;

public class PMPanel
{
	public string name = string.Empty;
	public float depth;
	public PMLayout layout;
	
	public PMPanel() {}	
};
