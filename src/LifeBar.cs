using UnityEngine;
using System.Linq;

// runtime script for the LifeBar prefab
public class LifeBar : MonoBehaviour
{
    public GameObject _yellowBar; // yellow bar that is animated to follow the red
    public GameObject _textFeedBack;
    public GameObject _bigTextFeedBack;
    public bool _useDangerColor;

    public Color _currentColor;
    public Color _mainColor;
    public Color _colorToFlashNormal;
    public Color _lowDangerColor;
    public Color _colorToFlashLow;
    public Color _highDangerColor;
    public Color _colorToFlashHigh;
    public Color _backBarColor;

    public float _healingBarFactor =1f; // use this to make the healing progress bar faster(>1)/slower(<1)
    public bool _warningBlink;
    public bool _blink=true;
    public float _dangerRatioLow = 0.5f; //the trigger for blinking alert on low life
    public float _dangerRatioHigh = 0.2f; // the trigger for blinking alert on critical life
    public float _blinkTimmer1 = 0.3f; //rate of blinking on low life
    public float _blinkTimmer2 = 0.1f; //rate of blinking on critical life
    public bool _flipText; // use this when the bar is upsidedown (e.g. for the POVs) to make the text fly correctly
    // animation vars
    public float _animationToggleSwitch = 0.1f; // seconds to switch the color in the damage animation
    public float _totalAnimationTime = 1; // seconds the damage animation will be played for
    
    //vars to get the values on the bar layers
    private UIProgressBar _myBar;
    private UIProgressBar _myYellowBar;
    //vars to track life changes
    private float _amountOfLife;
    private bool _isHealing;
    private float _barRatio;
    private float _timeWrapFactor; // used to animate the yellow bar regardless of the framerate
    // animation vars
    private float _animationToggleTimmer;// seconds since last filling from fore to back
    private float _animationElapsedTime; // total time animation is going on
    private bool _animatePulse;

    public void Awake()
    {
        // sets additional layers
        _myBar = GetComponent<UIProgressBar>();
        _myBar.Value = 1;
        _myBar.SetColor(_mainColor);
        _currentColor = _mainColor;
        
        _myYellowBar = _yellowBar.GetComponent<UIProgressBar>();
        _myYellowBar.Value = 1;
        _myYellowBar.SetColor(_backBarColor);

    }

    /// <summary>
    /// Caller passes absolute hit points; the change is measured against the value from the
    /// previous call, so the first call after Awake compares against zero and reports the whole
    /// amount as damage.
    /// </summary>
    public void ChangeLife(float currentHitPoints, float maxHitPoints, bool useBigTextFeedback)
    {
        // Example: previous 80, current 65 gives 15 (damage); current 95 gives -15 (healing).
        float amountToChangeF = (_amountOfLife - currentHitPoints); //negative means healing, 0 means no change, positive means damage
        // Any tag other than "Stamina" counts as a health bar; stamina bars never enter the
        // slow-fill healing path.
        bool healthBar = gameObject.tag == "Stamina" ? false : true; // if this is a healthBar make it true, else make it false

        #region healing/taking damage check
        if (amountToChangeF < 0)
        {
            _isHealing = true; //if negative progress bar should be filling up
        }
        else if ((_isHealing && _myBar.Value >= _myYellowBar.Value) || !healthBar)
        {
            _isHealing = false; // if bigger zero progress bar should get smaller	
        }
        #endregion

        //now do some math
        float barPoints = currentHitPoints / maxHitPoints; // ratio between current and max HP
       
        float barValueInterest = 0; // value that will be compared to the current value on the bar
        if (_isHealing)
        {
            // While healing the yellow bar holds the target, so the gap is measured from it rather
            // than from the red bar.
            barValueInterest = (_myYellowBar.Value - barPoints);
        }
        else
        {
            barValueInterest = (_myBar.Value - barPoints);
        }

        _amountOfLife = currentHitPoints;

        #region  if this is not a tie do the animation and update the bar

        // Runs on any loss, or on any change while healing; a no-change call skips popups and
        // keeps the old animation speed.
        if ((barValueInterest > 0) || (barValueInterest < 0 && _isHealing))
        {
            if (!_isHealing)
            {
                _animationElapsedTime = 0;
                _animatePulse = true;
            }
            // Stamina bars show a popup only for damage; health bars show one for both directions.
            if (amountToChangeF > 0 || healthBar)
            {
                GameObject textFeedback;
                if (useBigTextFeedback)
                {
                    textFeedback = (GameObject)Instantiate(_bigTextFeedBack, Vector3.zero, Quaternion.identity);
                }
                else
                {
                    textFeedback = (GameObject)Instantiate(_textFeedBack, Vector3.zero, Quaternion.identity);
                }
                textFeedback.transform.parent = gameObject.transform;
                textFeedback.transform.localPosition = Vector3.zero;
                textFeedback.transform.localRotation = Quaternion.identity;
                if(_flipText)
                {
                textFeedback.transform.Rotate(0, 0, 180);
                }

                if (amountToChangeF <= 0)
                {
                    // Popup sits at the midpoint of vertices 2 and 3 of the bar quad, which is its
                    // moving end.
                    textFeedback.transform.localPosition = (_myYellowBar.GetVertices()[2] + _myYellowBar.GetVertices()[3]) / 2 + new Vector3(0, 0, 0);
                    // Sign is flipped so the popup reads "+15", not "+-15"; the cast truncates, so
                    // 14.9 shows as 14.
                    amountToChangeF = amountToChangeF * -1;
                    textFeedback.GetComponentInChildren<TextFeedback>().SetText("+" + (int)amountToChangeF);
                    textFeedback.GetComponentInChildren<TextFeedback>().GetComponent<SpriteText>().Color = Color.blue;
                }
                else
                {
                    if (_isHealing)
                    {
                        textFeedback.transform.localPosition = (_myYellowBar.GetVertices()[2] + _myYellowBar.GetVertices()[3]) / 2 + new Vector3(0, 0, 0);
                    }
                    else
                    {
                        textFeedback.transform.localPosition = (_myBar.GetVertices()[2] + _myBar.GetVertices()[3]) / 2 + new Vector3(0, 0, 0);
                    }
                    textFeedback.GetComponentInChildren<TextFeedback>().SetText("-" + ((int)amountToChangeF).ToString());
                    textFeedback.GetComponentInChildren<TextFeedback>().GetComponent<SpriteText>().Color = Color.red;
                }

                textFeedback.GetComponentInChildren<TextFeedback>().Show();
                textFeedback.GetComponentInChildren<SpriteText>().renderCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
            }
            // The yellow bar later shrinks in proportion to this gap, so a large hit drains
            // faster; each later hit overwrites it.
            _timeWrapFactor = barValueInterest;
        }
        //this is for bar values smaller than the current one
        if (_isHealing && healthBar)
        {
            _myYellowBar.Value = barPoints;
        }
        else
        {
            _myBar.Value = barPoints;
        }
        #endregion

        // now reset the bar color to normal
        _barRatio = currentHitPoints / maxHitPoints;

        // At or below the low ratio with danger colours off, the previous colour is kept rather
        // than reset to main.
        if (_barRatio > _dangerRatioLow)
        {
            _currentColor = _mainColor;
        }

        if (_useDangerColor)
        {
            if (_barRatio > _dangerRatioHigh && _barRatio <= _dangerRatioLow)
            {
                _currentColor = _lowDangerColor;
            }
            else if (_barRatio <= _dangerRatioHigh)
            {
                _currentColor = _highDangerColor;
            }
        }
        _myBar.SetColor(_currentColor);
    }

    public void Update()
    {
        
        bool healthBar = gameObject.tag == "Stamina" ? false : true;

        #region Adjust yellow bar
        if (_isHealing && healthBar)
        {
            if (_myBar.Value < _myYellowBar.Value)
            {
                // At a factor of 1 this fills 1/30 of the bar per second, so a full refill takes
                // 30 seconds.
                _myBar.Value += (Time.deltaTime / 30) * _healingBarFactor;
            }
            else if (_myBar.Value > _myYellowBar.Value)
            {
                // Overshoot is snapped to the target and healing ends.
                _myBar.Value = _myYellowBar.Value;
                _isHealing = false;
            }
        }
        else if (_myYellowBar.Value > _myBar.Value)
        {
            // Per second this drains 0.7/0.3 ≈ 2.33 times the last gap; a 0.3 gap drains at 0.7
            // per second, reaching the red bar in about 0.43 s.
            _myYellowBar.Value -= 0.7f * (Time.deltaTime / 0.3f) * _timeWrapFactor;
        }
        else if (_myYellowBar.Value < _myBar.Value)
        {
            // Yellow never stays below red; it is lifted to match at once.
            _myYellowBar.Value = _myBar.Value;
        }
        #endregion

        #region animation
        if (_animatePulse && _blink)
        {
            _animationElapsedTime += Time.deltaTime;
            _animationToggleTimmer += Time.deltaTime;

            if (_animationToggleTimmer > _animationToggleSwitch)
            {
                _animationToggleTimmer = 0;
                BlinkLifeBar();
            }

            if (_animationElapsedTime >= _totalAnimationTime)
            {
                _myBar.SetColor(_currentColor);
                _animatePulse = false;
            }
        }
        #endregion animation
        // Warning blink shares the pulse timers, so both running together blink faster and shorten
        // the pulse.
        if (_warningBlink)
        {
            _animationElapsedTime += Time.deltaTime;
            _animationToggleTimmer += Time.deltaTime;
            if (_barRatio > _dangerRatioHigh && _barRatio <= _dangerRatioLow)
            {
                if (_animationToggleTimmer > _blinkTimmer1)
                {
                    _animationToggleTimmer = 0;
                    BlinkLifeBar();
                }
            }
            else if (_barRatio <= _dangerRatioHigh)
            {
                if (_animationToggleTimmer > _blinkTimmer2)
                {
                    _animationToggleTimmer = 0;
                    BlinkLifeBar();
                }

            }

        }
    }



    //switches the colors of the lifeBar (for animation)
    private void BlinkLifeBar()
    {
        // Compares the bar's current colour to toggle between the flash colour and the base
        // colour.
        if (_myBar.Color == _currentColor)
        {
            // At exactly the low ratio this branch wins, so that value flashes the normal colour
            // even though it is shown in the low danger colour.
            if (_barRatio >= _dangerRatioLow)
            {
                _myBar.SetColor(_colorToFlashNormal);
            }
            else if (_barRatio > _dangerRatioHigh && _barRatio <= _dangerRatioLow)
            {
                _myBar.SetColor(_colorToFlashLow);

            }
            else if (_barRatio <= _dangerRatioHigh)
            {
                _myBar.SetColor(_colorToFlashHigh);
            }
        }
        else
        {
            _myBar.SetColor(_currentColor);
        }
    }

    //set the bar to 1 of value
    public void setFullLife(float maxHitPoints)
    {
        _myBar.Value = 1;
        _myYellowBar.Value = 1;
        _amountOfLife = maxHitPoints;
    }
}
