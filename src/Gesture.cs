using UnityEngine;

/// <summary>
/// Turns one touch, from where it began to where it ended, into a tap or a swipe in one of eight
/// directions. Screen y grows upward, so a swipe up has angle 0 and angles grow clockwise.
/// </summary>
public class Gesture
{
	public class GestureData
	{
		/// <summary>
		/// None for a tap.
		/// </summary>
		public CombatEnums.Direction Direction = CombatEnums.Direction.None;
		/// <summary>
		/// Degrees clockwise from up.
		/// </summary>
		public float Angle;
	}

	private float _minSwipeDistance;
	private Vector2 _startPosition;
	private bool _started;

	public bool Started
	{
		get { return _started; }
	}

	public Gesture(float minSwipeDistance)
	{
		_minSwipeDistance = minSwipeDistance;
	}

	public void Begin(Vector2 position)
	{
		_startPosition = position;
		_started = true;
	}

	public void Cancel()
	{
		_started = false;
	}

	public GestureData End(Vector2 position)
	{
		_started = false;
		GestureData data = new GestureData();
		Vector2 delta = position - _startPosition;
		if (delta.magnitude >= _minSwipeDistance)
		{
			data.Angle = Mathf.Atan2(delta.x, delta.y) * Mathf.Rad2Deg;
			if (data.Angle < 0f)
			{
				data.Angle += 360f;
			}
			data.Direction = (CombatEnums.Direction)(Mathf.RoundToInt(data.Angle / 45f) % 8);
		}
		return data;
	}
}
