/*
 * Scene type holding a private map of PMPanel objects keyed by name.
 */
using System.Collections.Generic;

using UnityEngine;

public class PMScene
{
	Dictionary<string, PMPanel> panels;
	
	public PMScene() {}
}
