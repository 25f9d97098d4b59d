using UnityEngine;

/// <summary>
/// Full-screen black fade. FadeOut darkens the screen, holds it dark and Idle for one frame, so a
/// caller waiting for Idle can reset the scene behind it, then fades back in.
/// </summary>
public class HudFade : MonoBehaviour
{
	public enum State
	{
		Idle,
		FadingOut,
		FadingIn
	}

	public GameObject _texture;
	public float _fadeTime = 0.5f;

	private GUITexture _guiTexture;
	private State _state = State.Idle;
	private bool _holdDark;
	private float _currentTime;

	public State FadeState
	{
		get { return _state; }
	}

	void Awake()
	{
		GameObject textureInstance = GameObject.Instantiate(_texture) as GameObject;
		_guiTexture = textureInstance.GetComponent<GUITexture>();
		_guiTexture.enabled = false;
		_guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		textureInstance.transform.position = new Vector3(0.0f, 0.0f, 6.0f);
	}

	public void FadeOut()
	{
		_state = State.FadingOut;
		_holdDark = false;
		_currentTime = 0.0f;
		_guiTexture.enabled = true;
		SetAlpha(0.0f);
	}

	void Update()
	{
		if (_holdDark)
		{
			_holdDark = false;
			_state = State.FadingIn;
			_currentTime = 0.0f;
			return;
		}
		if (_state == State.Idle)
			return;

		_currentTime += Time.deltaTime;
		float progress = Mathf.Clamp01(_currentTime / _fadeTime);
		if (_state == State.FadingOut)
		{
			SetAlpha(progress);
			if (progress >= 1.0f)
			{
				_state = State.Idle;
				_holdDark = true;
			}
		}
		else
		{
			SetAlpha(1.0f - progress);
			if (progress >= 1.0f)
			{
				_state = State.Idle;
				_guiTexture.enabled = false;
			}
		}
	}

	private void SetAlpha(float alpha)
	{
		Color color = Color.black;
		color.a = alpha;
		_guiTexture.color = color;
	}
}
