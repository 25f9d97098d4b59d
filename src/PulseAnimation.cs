/*
 * Pulses the alpha of whichever sprite or text component the object carries, fading down to zero
 * and back up to one in a loop.
 */
using UnityEngine;

public class PulseAnimation : MonoBehaviour
{
	SpriteText _label;
	PackedSprite _packedSprite;
	SimpleSprite _simpleSprite;
	Color _curColor;

	public float _speed = 1f;

	bool _fadeState = false; // false -> fade out .. true -> fade in

	void Awake()
	{
		_label = GetComponent<SpriteText>();
		_packedSprite = GetComponent<PackedSprite>();
		_simpleSprite = GetComponent<SimpleSprite>();

		// Only the first component found supplies the starting color.
		if (_label != null)
		{
			_curColor = _label.Color;
		}
		else if (_packedSprite != null)
		{
			_curColor = _packedSprite.Color;
		}
		else if (_simpleSprite != null)
		{
			_curColor = _simpleSprite.Color;
		}
		else
		{
			Debug.LogError("PulseAnimation: There is no SpriteText/PackedSprite/SimpleSprite attached to GameObject " + gameObject.name + "!");
		}
	}

	void Update()
	{
		if (!_fadeState)
		{
			// Alpha moves by _speed per second, so a _speed of 1 takes about a second per fade; it
			// may overshoot 0 or 1 by one frame's step before reversing.
			_curColor.a -= _speed * Time.deltaTime;
			if (_curColor.a <= 0)
			{
				_fadeState = true;
			}
		}
		else
		{
			_curColor.a += _speed * Time.deltaTime;
			if (_curColor.a >= 1)
			{
				_fadeState = false;
			}
		}

		if (_label != null)
		{
			_label.Color = _curColor;
		}
		if (_packedSprite != null)
		{
			_packedSprite.Color = _curColor;
		}
		if (_simpleSprite != null)
		{
			_simpleSprite.Color = _curColor;
		}
	}
}
