/*
 * Draws a GUITexture meter whose width follows current divided by total, scaled to the full width
 * read in Awake. A second texture trails the main bar each frame, and a GUIText can show the
 * current value rounded up. The bar's starting inset must be its full width, because Awake stores
 * that width as the 100% value.
 */
using UnityEngine;


public class Bar : MonoBehaviour {

	public GUITexture _bar;
	public GUITexture _barPost;
	public GUITexture _barBG;
	public GUIText _showCurrentValue;
	public Color _numberColor;
	private float _width;
	private float _current;
	private float _total;
	
	private bool _updateNumberValue;
	
	// Use this for initialization
	public void Awake () {
		_width = _bar.pixelInset.width;
		if(_showCurrentValue)
		{
			_updateNumberValue = true;
		}else
		{
			_updateNumberValue = false;
		}
		// Setup only stores the values and text and does not resize the bar, so the width changes
		// on the next Add, Decrease or Set.
		Setup(100,100);
	}
	
	public void Setup (float current, float total) {
		_current = current;
		_total = total;
		if(_updateNumberValue)
		{
			_showCurrentValue.text = "" + Mathf.Ceil(_current);
		}
	}
	
	public void Add (float amount) {
		_current += amount;
		_current = Mathf.Min (_current, _total);
		// Add clamps only at the total. Example: with total 100, width 200 and current 40, the bar
		// becomes 80 pixels wide.
		_bar.pixelInset = ChangeWidth(_bar.pixelInset, (_current / _total) * _width);
		if(_updateNumberValue)
		{
			_showCurrentValue.text = "" + Mathf.Ceil(_current);
		}
	}
	
	public void Decrease(float amount) {
		_current -= amount;
		_current = Mathf.Max(_current, 0);
		_bar.pixelInset = ChangeWidth(_bar.pixelInset, (_current / _total) * _width);
		if(_updateNumberValue)
		{
			_showCurrentValue.text = "" + Mathf.Ceil(_current);
		}
	}
	
	public void Set(float val) {
		_current = Mathf.Min(val, _total);
		_current = Mathf.Max(_current, 0);
		_bar.pixelInset = ChangeWidth(_bar.pixelInset, (_current / _total) * _width);
		if(_updateNumberValue)
		{
			_showCurrentValue.text = "" + Mathf.Ceil(_current);
		}
	}
	
	public void Update() {
		// Each frame the trailing bar closes deltaTime*1.8 of the gap, about 3% per frame at 60
		// fps.
		_barPost.pixelInset = ChangeWidth(_barPost.pixelInset, Mathf.Lerp (_barPost.pixelInset.width, _bar.pixelInset.width, Time.deltaTime*1.8f));
        
		float post  = _barPost.pixelInset.width / _width;
		float val   = _bar.pixelInset.width / _width;
		
		// This also holds whenever the main bar is wider, so the trailing bar only eases down and
		// snaps straight up when the bar grows.
		if (post - val <= 0.005f) {
			_barPost.pixelInset = ChangeWidth(_barPost.pixelInset, _bar.pixelInset.width);
		}
	}
	
	private Rect ChangeWidth(Rect original, float widthValue) {
		Rect newRect = original;
		newRect.width = widthValue;
		return newRect;
	}
}
