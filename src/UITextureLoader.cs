/*
 * Downloads an image from url on start, puts it on ui_texture, then destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;

public class UITextureLoader : MonoBehaviour 
{
	public UITexture ui_texture;
	public string url;
	IEnumerator Start ()
	{
		WWW www = new WWW(url);
		yield return www;
		ui_texture.mainTexture = www.texture;
		www.Dispose();
		Destroy(this.gameObject);
	}
	
}
