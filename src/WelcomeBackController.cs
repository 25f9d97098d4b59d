/*
 * Downloads an image from _urlImage and shows it on _displayImage, retrying on failure and falling
 * back to _fallBackTexture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WelcomeBackController : MonoBehaviour 
{
    public string _urlImage;
    public SimpleSprite _displayImage;
    public Texture2D _fallBackTexture;

	IEnumerator Start()
	{
        int tries = 0;

        // Allows up to four attempts (tries 0 through 3). A success breaks out with tries still at
        // 3 or below.
        while(tries <= 3)
        {
            using (WWW www = new WWW(_urlImage))
            {
                yield return www;
                // Each read of www.texture makes a new texture, so it is read once.
                Texture2D texture = www.error == null ? www.texture : null;
                if (texture != null )
                {
                    texture.wrapMode = TextureWrapMode.Repeat;
                    _displayImage.renderer.material.mainTexture = texture;
                    _displayImage.renderer.material.mainTextureScale = Vector2.one;
                    break;
                }
            }
            ++tries;
        }

        // Reached only after all four attempts failed, when tries has become 4.
        if (tries > 3)
        {
            _fallBackTexture.wrapMode = TextureWrapMode.Repeat;
            _displayImage.renderer.material.mainTexture = _fallBackTexture;
            _displayImage.renderer.material.mainTextureScale = Vector2.one;
        }
	}
}
