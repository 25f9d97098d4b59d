using UnityEngine;

/// <summary>
/// Bounces the sprite's alpha between _minAlpha and 1 while enabled; disabling restores full alpha.
/// </summary>
public class BounceAlpha : MonoBehaviour
{
	public float _speed = 2.0f;
	public float _minAlpha = 0.3f;

	private SpriteRoot _sprite;
	private float _time;

	void Awake()
	{
		_sprite = GetComponent<SpriteRoot>();
	}

	void Update()
	{
		_time += Time.deltaTime;
		SetAlpha(Mathf.Lerp(_minAlpha, 1.0f, Mathf.PingPong(_time * _speed, 1.0f)));
	}

	void OnDisable()
	{
		_time = 0.0f;
		SetAlpha(1.0f);
	}

	private void SetAlpha(float alpha)
	{
		Color color = _sprite.Color;
		color.a = alpha;
		_sprite.Color = color;
	}
}
