/*
 * Full-screen white overlay that fades out after a flash in one of three strengths.
 */
using UnityEngine;

public class HudFlash : MonoBehaviour {
	public GameObject _texture;

	public float _quickFlashLifeTime		= 0.05f;
	public float _quickFlashInitialAlpha	= 0.3f;

	public float _regularFlashLifeTime		= 0.15f;
	public float _regularFlashInitialAlpha	= 0.5f;

	public float _longFlashLifeTime			= 0.4f;
	public float _longFlashInitialAlpha		= 1.0f;

	private float			_lifeTime;
	private float			_initialAlpha;
	private GameObject		_textureInstance;
	private GUITexture		_guiTexture;
	private float			_currentTime;

	public enum Type{
		Quick,
		Regular,
		Long
	}

	/// <summary>
	/// Creates one overlay copy per component, hidden and sized to the screen as it is at Awake.
	/// </summary>
	void Awake(){
		_textureInstance			= GameObject.Instantiate(_texture) as GameObject;
		_guiTexture					= _textureInstance.GetComponent<GUITexture>();
		_guiTexture.enabled			= false;
		_guiTexture.pixelInset		= new Rect(0, 0, Screen.width, Screen.height);

		_textureInstance.transform.position = Vector3.zero + new Vector3(0.0f,0.0f,5.0f);
	}

	/// <summary>
	/// With no argument, this plays the quick flash.
	/// </summary>
	public void Flash(){
		SetupFlash(_quickFlashInitialAlpha, _quickFlashLifeTime);
	}

	public void Flash(Type type){
		switch(type){
			case Type.Quick:
				SetupFlash(_quickFlashInitialAlpha, _quickFlashLifeTime);
				break;
	
			
			case Type.Regular:
				SetupFlash(_regularFlashInitialAlpha, _regularFlashLifeTime);
				break;

			case Type.Long:
				SetupFlash(_longFlashInitialAlpha, _longFlashLifeTime);
				break;
		}
	}

	/// <summary>
	/// A new flash restarts the fade even if one is still running.
	/// </summary>
	private void SetupFlash(float initialAlpha, float lifeTime){
		_initialAlpha		= initialAlpha;
		_lifeTime			= lifeTime;

		_guiTexture.enabled	= true;
		Color color			= Color.white;
		// Every alpha is half the configured value, so a long flash starts at 0.5.
		color.a				= _initialAlpha*0.5f;
		_guiTexture.color	= color;

		_currentTime		= 0;
	}

	void Update(){
		if(_guiTexture.enabled){
			Color color = Color.white;
			_currentTime	+= Time.deltaTime;
			// Linear fade. Example: the regular flash starts at 0.25 and is 0.125 after 0.075
			// seconds. The overlay hides only once the time goes past the lifetime and alpha turns
			// negative.
			float alpha		= (1.0f - (_currentTime/_lifeTime)) * _initialAlpha*0.5f;
			if(alpha < 0){
				_guiTexture.enabled = false;
			} else {
				color.a				= alpha;
				_guiTexture.color	= color;
			}
		}
	}
}
