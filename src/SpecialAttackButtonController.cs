/*
 * Drives a special-attack meter made of a progress bar fill, a level number and a set of level
 * sprites of which one is shown. setBarValues is the entry point: it stores the amounts, calls
 * triggerNewLevel when the level changes and sets the fill ratio. Effects on the focus object play
 * only when the level rises. Update rewrites the level text only on frames where the level
 * changed. setEnableButton dims or restores the meter, and restoreState re-shows the current level
 * sprite.
 */
using UnityEngine;

public class SpecialAttackButtonController : MonoBehaviour
{
    public GameObject _focusObject;
    public GameObject _blinkObject;

    /// <summary>
    /// Indexed directly by level, so every level passed in must lie in 0 to _barLevels.Length - 1.
    /// </summary>
    public GameObject[] _barLevels;
    /// <summary>
    /// Indexed by level minus one, floored at zero: levels 0 and 1 both use entry 0, and level 3
    /// uses entry 2.
    /// </summary>
    public Color[] _TextLevelColors;
    public GameObject _progressBarObject;
    public GameObject _progressBarNumberObject;

    public GameObject _focusInSprite;

    private UIProgressBar _progressBar;
    private SpriteText _progressBarNumber;
    private float _barMaxAmount;
    private float _barCurrentAmount;
    /// <summary>
    /// Compared with _barLevel in Update, so the number text is rewritten only after a change.
    /// </summary>
    private int _previousBarLevel;
    private int _barLevel;
    /// <summary>
    /// Stays true until the first level-up. While true, restoreState keeps the blink and focus-in
    /// renderers off.
    /// </summary>
    private bool _hiddenFocus;

    private void Awake()
    {
        _barMaxAmount = 0;
        _barCurrentAmount = 0;
        _progressBarNumber = _progressBarNumberObject.GetComponent<SpriteText>();

        //just initialized, deactivate all bar levels but the first
        for (int i = 1; i < _barLevels.Length; ++i)
        {
            _barLevels[i].SetActiveRecursively(false);
        }

        _progressBar = _progressBarObject.GetComponent<UIProgressBar>();
        _progressBar.Value   = 0f;
        _barLevel            = 0;
        _progressBarNumber.Text = _barLevel.ToString();

        _hiddenFocus = true;
		_blinkObject.GetComponent<Renderer>().enabled = false;
        _focusInSprite.GetComponent<Renderer>().enabled = false;
    }

    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (_previousBarLevel != _barLevel)
        {            
            _progressBarNumber.Text = _barLevel.ToString();
        }

        _previousBarLevel = _barLevel;
    }

    /// <summary>
    /// Hides every level sprite, then shows the one for the stored level.
    /// </summary>
    public void restoreState()
    {
        for (int i = 0; i < _barLevels.Length; ++i)
        {
            _barLevels[i].SetActiveRecursively(false);
        }

        //fire the correct Level
        _barLevels[_barLevel].SetActiveRecursively(true);

        if (_hiddenFocus)
        {
            _blinkObject.GetComponent<Renderer>().enabled = false;
            _focusInSprite.GetComponent<Renderer>().enabled = false;
        }
    }

    public void setEnableButton(bool enabled)
    {
        if (enabled)
        {
            PackedSprite barLevelSprite = _barLevels[_barLevel].GetComponent<PackedSprite>();
            barLevelSprite.PlayAnim("enable");

            Color newColor = _progressBar.color;
            // Full alpha when enabled. The disabled branch below halves it to 0.5 on both the bar
            // and the number.
            newColor.a = 1f;
            _progressBar.SetColor(newColor);
            newColor = _progressBarNumber.Color;
            newColor.a = 1f;
            _progressBarNumber.SetColor(newColor);
        }
        else
        {
            PackedSprite barLevelSprite = _barLevels[_barLevel].GetComponent<PackedSprite>();
            barLevelSprite.PlayAnim("disable");

            Color newColor = _progressBar.color;
            newColor.a = 0.5f;
            _progressBar.SetColor(newColor);
            newColor = _progressBarNumber.Color;
            newColor.a = 0.5f;
            _progressBarNumber.SetColor(newColor);
        }
    }

    public void triggerNewLevel(int newLevel, bool lvlUp)
    {
        // When the object is inactive nothing is shown here, yet setBarValues still stores the new
        // level, so restoreState can display it later.
        if (gameObject.active)
        {
            //turnoff the old level
            _barLevels[_barLevel].SetActiveRecursively(false);
            //fire the new one
            _barLevels[newLevel].SetActiveRecursively(true);
            PackedSprite fillSprite = (PackedSprite)_progressBar.filledLayers[0];
            int animIndex = newLevel;
            // The fill animation uses level minus one, floored at zero, just like the text
            // colours.
            if (animIndex > 0) --animIndex;
            fillSprite.PlayAnim(animIndex);

            if (lvlUp)
            {
                _hiddenFocus = false;
                _blinkObject.GetComponent<Renderer>().enabled = true;
                _focusInSprite.GetComponent<Renderer>().enabled = true;
                var anims = _focusObject.GetComponentsInChildren<Animation>();
                for (int i = 0; i < anims.Length; ++i)
                {
                    anims[i].Play();
                }
            }
        }
    }

    public void setBarValues(float currentAmount, float maxAmount, int barLevel)
    {
        _barCurrentAmount = currentAmount;
        _barMaxAmount     = maxAmount;

        // The comparison must come before _barLevel is overwritten, because triggerNewLevel turns
        // off the sprite at the old _barLevel.
        if (_barLevel != barLevel)
        {
            // only fire the effects if gaining level
            if (_barLevel < barLevel)
            {
                triggerNewLevel(barLevel, true);
            }
            else
            {
                triggerNewLevel(barLevel, false);
            }
        }

        _barLevel         = barLevel;

        int textIndex = _barLevel;
        if (textIndex > 0) --textIndex;
        _progressBarNumberObject.GetComponent<SpriteText>().color = _TextLevelColors[textIndex];

        // Fill is the plain ratio: 30 of 120 gives 0.25.
        _progressBar.Value = _barCurrentAmount/_barMaxAmount;
    }
}
