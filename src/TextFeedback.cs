using UnityEngine;

/// <summary>
/// A popup label: Show makes the text rise and fade for _lifeTime seconds, then hides it. SetText
/// takes a literal or a text id, as SpriteText.Text does.
/// </summary>
public class TextFeedback : MonoBehaviour
{
	public float _lifeTime = 1.0f;
	public float _riseSpeed = 0.5f;

	private SpriteText _label;
	private Vector3 _startPosition;
	private float _time;
	private bool _showing;

	void Awake()
	{
		_label = GetComponent<SpriteText>();
		_startPosition = transform.localPosition;
		_label.renderer.enabled = false;
	}

	public void SetText(string text)
	{
		_label.Text = text;
	}

	public void Show()
	{
		_time = 0.0f;
		_showing = true;
		transform.localPosition = _startPosition;
		SetAlpha(1.0f);
		_label.renderer.enabled = true;
	}

	public void Hide()
	{
		_showing = false;
		_label.renderer.enabled = false;
	}

	void Update()
	{
		if (!_showing)
			return;
		_time += Time.deltaTime;
		if (_time >= _lifeTime)
		{
			Hide();
			return;
		}
		transform.localPosition = _startPosition + Vector3.up * (_riseSpeed * _time);
		SetAlpha(1.0f - _time / _lifeTime);
	}

	private void SetAlpha(float alpha)
	{
		Color color = _label.Color;
		color.a = alpha;
		_label.Color = color;
	}
}
