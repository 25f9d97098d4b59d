using UnityEngine;

public class ItemThumb : MonoBehaviour {
	public Texture2D _thumb;
	// Use this for initialization
	void Awake () {
		// Done in Awake so the thumbnail is on the material before the first frame.
		renderer.material.mainTexture = _thumb;
	}
	
}
