/*
 * Drives the fight HUD and turns its buttons into InputController calls. Each button has its own
 * visible and enabled flags, indexed by CombatEnums.Buttons; ApplyButtons joins them with HUD
 * visibility, the enabled switch, the potion menu and stamina, and sets every button. Bar updates
 * made while the HUD is hidden are queued and replayed when it shows again. Presses on block,
 * dodge, special, potion menu and pause are held until released, while skip and potion buttons act
 * once on press. A potion that becomes ready makes the menu button blink for a set time.
 */
using System;
using UnityEngine;

/// <summary>
/// The fight's HUD: life, stamina and special bars, the action and potion buttons, buff icons, the
/// cinematics strip with its skip button, and pause. A button shows only while the HUD is visible
/// and the button itself is; potion buttons also need the potion menu open. The HUD buttons turn
/// into InputController presses.
/// </summary>
public class GuiController : MonoBehaviour
{
	public LifeBar _playerLifeBar;
	public LifeBar _enemyLifeBar;
	public LifeBar _staminaBar;
	public SpecialAttackButtonController _specialAttackMeter;
	/// <summary>
	/// Holds the bars, not the buttons.
	/// </summary>
	public GameObject _hud;
	public GameObject _cinematicsStrip;
	public GameObject _staminaBuffObject;

	public UIButton _blockButton;
	public UIButton _dodgeLeftButton;
	public UIButton _dodgeRightButton;
	public UIButton _specialAttackButton;
	public UIButton _potionMenuButton;
	public UIButton _healthPotionButton;
	public UIButton _attackPowerPotionButton;
	public UIButton _staminaPotionButton;
	public UIButton _pauseButton;
	public UIButton _skipButton;

	/// <summary>
	/// These three are indexed by PlayerPotionSystem.PotionTypes.
	/// </summary>
	public SpriteText[] _potionAmountTexts;
	public UIProgressBar[] _potionTimerBars;
	public GameObject[] _buffIcons;

	public Action EventPotionMenuShow;
	public Action EventPotionMenuHide;

	private InputController _inputController;
	/// <summary>
	/// Indexed by CombatEnums.Buttons.
	/// </summary>
	private UIButton[] _buttons;
	/// <summary>
	/// The button's own flags; ApplyButtons combines them with the shared state.
	/// </summary>
	private bool[] _buttonVisible;
	private bool[] _buttonEnabled;
	private bool _visible = true;
	private bool _enabled = true;
	/// <summary>
	/// Set by BlockStaminaOut; it disables block without changing the button's own flag.
	/// </summary>
	private bool _blockStaminaOut;
	private bool _potionMenuOpen;
	/// <summary>
	/// True between a press and its release; stops a second release from being passed on.
	/// </summary>
	private bool _buttonHeld;
	/// <summary>
	/// The last pressed button; its release is passed on whichever button sends it.
	/// </summary>
	private CombatEnums.Buttons _pressedButton;
	/// <summary>
	/// Last readiness per potion type, so the blink starts only when a potion becomes ready.
	/// </summary>
	private bool[] _potionReady = new bool[3];
	private float _potionBlinkTime;
	/// <summary>
	/// Bar updates made while hidden; SetVisible runs them in order, then clears the list.
	/// </summary>
	private Action _hiddenBarChanges;
	/// <summary>
	/// Counts down in Update; while positive the potion menu button blinks.
	/// </summary>
	private float _blinkTimer;

	/// <summary>
	/// The buttons' own enabled states, read for the gamepad indicators.
	/// </summary>
	public bool _isDodgeLeftEnabled
	{
		get { return _buttonEnabled[(int)CombatEnums.Buttons.DodgeLeft]; }
	}

	public bool _isDodgeRightEnabled
	{
		get { return _buttonEnabled[(int)CombatEnums.Buttons.DodgeRight]; }
	}

	public bool _isSpecialAttackEnabled
	{
		get { return _buttonEnabled[(int)CombatEnums.Buttons.SpecialAttack]; }
	}

	public bool _isBlockEnabled
	{
		get { return _buttonEnabled[(int)CombatEnums.Buttons.Block]; }
	}

	private void Awake()
	{
		_inputController = GetComponent<InputController>();
		// Position i must hold the button whose CombatEnums.Buttons value is i, since both the
		// flags and the input delegates are indexed that way.
		_buttons = new UIButton[] { _blockButton, _dodgeLeftButton, _dodgeRightButton, _specialAttackButton, _potionMenuButton,
			_healthPotionButton, _attackPowerPotionButton, _staminaPotionButton, _pauseButton, _skipButton };
		_buttonVisible = new bool[_buttons.Length];
		_buttonEnabled = new bool[_buttons.Length];
		for (int i = 0; i < _buttons.Length; i++)
		{
			// A fresh local for each pass, so each delegate keeps its own button instead of
			// sharing the loop counter.
			CombatEnums.Buttons button = (CombatEnums.Buttons)i;
			// Unassigned buttons get no delegate and are skipped by ApplyButtons.
			if (_buttons[i] != null)
			{
				_buttons[i].AddInputDelegate(delegate(ref POINTER_INFO ptr) { ButtonInput(button, ptr.evt); });
			}
		}
		ResetButtons();
		DisableBuffIconRender();
	}

	private void Update()
	{
		if (_blinkTimer > 0f)
		{
			_blinkTimer -= Time.deltaTime;
			Renderer menuRenderer = _potionMenuButton.GetComponent<Renderer>();
			if (menuRenderer != null)
			{
				// Shown while (int)(timer × 4) is even: 0.6 s gives 2 (shown), 0.4 s gives 1
				// (hidden), so it toggles every 0.25 s and is left shown at the end.
				menuRenderer.enabled = _blinkTimer <= 0f || ((int)(_blinkTimer * 4f)) % 2 == 0;
			}
		}
	}

	public void Restart()
	{
		ResetButtons();
		DisableBuffIconRender();
		BuffStaminaBar(false);
	}

	private void ResetButtons()
	{
		for (int i = 0; i < _buttons.Length; i++)
		{
			_buttonVisible[i] = true;
			_buttonEnabled[i] = true;
		}
		// Skip starts hidden until CinematicsStrip asks for it.
		_buttonVisible[(int)CombatEnums.Buttons.Skip] = false;
		_blockStaminaOut = false;
		_potionMenuOpen = false;
		_buttonHeld = false;
		_blinkTimer = 0f;
		ApplyButtons();
	}

	private void ApplyButtons()
	{
		for (int i = 0; i < _buttons.Length; i++)
		{
			if (_buttons[i] == null)
			{
				continue;
			}
			CombatEnums.Buttons button = (CombatEnums.Buttons)i;
			bool shown = _buttonVisible[i];
			bool active = _buttonEnabled[i];
			// Skip follows only its own flags, so it works while the HUD is hidden or disabled.
			if (button != CombatEnums.Buttons.Skip)
			{
				bool potion = button >= CombatEnums.Buttons.HealthPotion && button <= CombatEnums.Buttons.StaminaPotion;
				// Potion buttons also need the potion menu open.
				shown = shown && _visible && (!potion || _potionMenuOpen);
				// Pause stays usable while the HUD is disabled; block is cut off when out of
				// stamina.
				active = active && (_enabled || button == CombatEnums.Buttons.Pause) && !(button == CombatEnums.Buttons.Block && _blockStaminaOut);
			}
			_buttons[i].Hide(!shown);
			// A hidden button also stops taking input.
			_buttons[i].controlIsEnabled = shown && active;
		}
	}

	private void SetButton(CombatEnums.Buttons button, bool[] states, bool value)
	{
		states[(int)button] = value;
		ApplyButtons();
	}

	private static CombatEnums.Buttons DodgeButton(CombatEnums.DodgeDirection direction)
	{
		return direction == CombatEnums.DodgeDirection.Left ? CombatEnums.Buttons.DodgeLeft : CombatEnums.Buttons.DodgeRight;
	}

	private static CombatEnums.Buttons PotionButton(PlayerPotionSystem.PotionTypes type)
	{
		// PotionTypes value n maps to the n-th button from HealthPotion onward, so both enums must
		// keep the same order.
		return CombatEnums.Buttons.HealthPotion + (int)type;
	}

	#region bars
	/// <summary>
	/// A bar change while the HUD is hidden waits until it shows again, as a hidden bar cannot
	/// show its popups.
	/// </summary>
	private void BarChange(Action change)
	{
		if (_visible)
		{
			change();
		}
		else
		{
			// Changes pile up in the delegate and replay in the order they came.
			_hiddenBarChanges += change;
		}
	}

	public void SetupStaminaBar(float stamina)
	{
		BarChange(delegate { _staminaBar.setFullLife(stamina); });
	}

	public void StaminaChangedHandler(float curStamina, float maxStamina)
	{
		BarChange(delegate { _staminaBar.ChangeLife(curStamina, maxStamina, false); });
	}

	public void SpecialAttackChangedHandler(float currentPoints, float maxPoints, int level)
	{
		// The special meter is updated at once, even while the HUD is hidden.
		_specialAttackMeter.setBarValues(currentPoints, maxPoints, level);
	}

	public void PlayerLifeBarChanged(float currentHitPoints, float maxHitPoints, bool flash)
	{
		BarChange(delegate { _playerLifeBar.ChangeLife(currentHitPoints, maxHitPoints, flash); });
	}

	public void EnemyLifeBarChanged(float currentHitPoints, float maxHitPoints, bool flash)
	{
		BarChange(delegate { _enemyLifeBar.ChangeLife(currentHitPoints, maxHitPoints, flash); });
	}

	public void SetupEnemyEnergyBar(float maxHitPoints)
	{
		BarChange(delegate { _enemyLifeBar.setFullLife(maxHitPoints); });
	}

	public void BuffStaminaBar(bool buff)
	{
		_staminaBuffObject.SetActiveRecursively(buff);
	}
	#endregion

	#region visibility
	public void Enable(bool enable)
	{
		_enabled = enable;
		ApplyButtons();
	}

	/// <summary>
	/// Showing the bars again re-activates every child, so the special meter is set back to its
	/// level afterwards.
	/// </summary>
	public void SetVisible(bool visible)
	{
		_visible = visible;
		// Activating the HUD turns on every child object, which is why the meter is restored
		// below.
		_hud.SetActiveRecursively(visible);
		if (visible)
		{
			_specialAttackMeter.restoreState();
			// Taken and cleared before running, so each queued change runs only once.
			Action changes = _hiddenBarChanges;
			_hiddenBarChanges = null;
			if (changes != null)
			{
				changes();
			}
		}
		ApplyButtons();
	}

	/// <summary>
	/// The pause button stays usable while paused, shown pressed, and resumes the fight.
	/// </summary>
	public void TogglePause(bool paused)
	{
		ShowPressed(_pauseButton, paused);
	}

	public void CinematicsStrip(bool enable, bool showSkip)
	{
		_cinematicsStrip.SetActiveRecursively(enable);
		// Skip shows only while the strip is on and skipping is allowed.
		SetButton(CombatEnums.Buttons.Skip, _buttonVisible, enable && showSkip);
	}

	public void HideCinematicsStrip()
	{
		CinematicsStrip(false, false);
	}
	#endregion

	#region buttons
	public void EnableDodge(CombatEnums.DodgeDirection direction, bool enable)
	{
		SetButton(DodgeButton(direction), _buttonEnabled, enable);
	}

	public void EnableBlock(bool enable)
	{
		SetButton(CombatEnums.Buttons.Block, _buttonEnabled, enable);
	}

	public void EnableSpecialAttack(bool enable)
	{
		_specialAttackMeter.setEnableButton(enable);
		SetButton(CombatEnums.Buttons.SpecialAttack, _buttonEnabled, enable);
	}

	public void EnableMenuPotion(bool enable)
	{
		SetButton(CombatEnums.Buttons.PotionMenu, _buttonEnabled, enable);
	}

	public void EnablePotion(bool enable, PlayerPotionSystem.PotionTypes type)
	{
		SetButton(PotionButton(type), _buttonEnabled, enable);
	}

	public void SetDodgeButtonVisible(CombatEnums.DodgeDirection direction, bool visible)
	{
		SetButton(DodgeButton(direction), _buttonVisible, visible);
	}

	public void SetBlockButtonVisible(bool visible)
	{
		SetButton(CombatEnums.Buttons.Block, _buttonVisible, visible);
	}

	public void SetSpecialAttackButtonVisible(bool visible)
	{
		SetButton(CombatEnums.Buttons.SpecialAttack, _buttonVisible, visible);
	}

	public void SetMenuPotionButtonVisible(bool visible)
	{
		SetButton(CombatEnums.Buttons.PotionMenu, _buttonVisible, visible);
	}

	public void SetPotionButtonVisible(bool visible, PlayerPotionSystem.PotionTypes type)
	{
		SetButton(PotionButton(type), _buttonVisible, visible);
	}

	public void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed)
	{
		// Finds the dodge button through the array, by the same mapping that DodgeButton returns.
		ShowPressed(_buttons[(int)DodgeButton(direction)], pressed);
	}

	public void BlockPressed(bool pressed)
	{
		ShowPressed(_blockButton, pressed);
	}

	public void SetMenuPotionHandled(bool handled)
	{
		ShowPressed(_potionMenuButton, handled);
	}

	private void ShowPressed(UIButton button, bool pressed)
	{
		button.SetControlState(pressed ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.NORMAL);
	}

	public void BlockDamage()
	{
		Animation blockAnimation = _blockButton.GetComponent<Animation>();
		if (blockAnimation != null)
		{
			blockAnimation.Play();
		}
	}

	/// <summary>
	/// Out of stamina the block button stays shown but cannot be used, whatever its own state.
	/// </summary>
	public void BlockStaminaOut(bool outOfStamina)
	{
		_blockStaminaOut = outOfStamina;
		ApplyButtons();
	}
	#endregion

	#region potions
	public void HandlePotionMenu()
	{
		_potionMenuOpen = !_potionMenuOpen;
		// Buttons are updated before listeners hear that the menu opened or closed.
		ApplyButtons();
		Action menuEvent = _potionMenuOpen ? EventPotionMenuShow : EventPotionMenuHide;
		if (menuEvent != null)
		{
			menuEvent();
		}
	}

	public void CancelPotionMenuDrop()
	{
		// Closes the menu only if it is open; otherwise this does nothing.
		if (_potionMenuOpen)
		{
			HandlePotionMenu();
		}
	}

	public void HandleHealthPotion(float currentTimer, float maxTimer, int amount, bool ready)
	{
		ShowPotion(PlayerPotionSystem.PotionTypes.Health, currentTimer, maxTimer, amount, ready);
	}

	public void HandleAttackPowerPotion(float currentTimer, float maxTimer, int amount, bool ready)
	{
		ShowPotion(PlayerPotionSystem.PotionTypes.AttackPowerBuff, currentTimer, maxTimer, amount, ready);
	}

	public void HandleStaminaPotion(float currentTimer, float maxTimer, int amount, bool ready)
	{
		ShowPotion(PlayerPotionSystem.PotionTypes.StaminaBuff, currentTimer, maxTimer, amount, ready);
	}

	/// <summary>
	/// A potion that becomes ready makes the potion menu button blink for the blink time.
	/// </summary>
	private void ShowPotion(PlayerPotionSystem.PotionTypes type, float currentTimer, float maxTimer, int amount, bool ready)
	{
		int index = (int)type;
		_potionAmountTexts[index].Text = amount.ToString();
		// A zero max timer shows a full bar; 3 of 12 seconds shows 0.25.
		_potionTimerBars[index].Value = maxTimer > 0f ? currentTimer / maxTimer : 1f;
		// Repeated calls with ready already true do not restart the blink.
		if (ready && !_potionReady[index])
		{
			_blinkTimer = _potionBlinkTime;
		}
		_potionReady[index] = ready;
		// The potion button is usable exactly while the potion is ready.
		EnablePotion(ready, type);
	}

	public void SetPotionBlinkTime(float blinkTime)
	{
		_potionBlinkTime = blinkTime;
	}

	public void HealthPotionActive(bool active)
	{
		SetBuffIcon(PlayerPotionSystem.PotionTypes.Health, active);
	}

	public void AttackPowerPotionActive(bool active)
	{
		SetBuffIcon(PlayerPotionSystem.PotionTypes.AttackPowerBuff, active);
	}

	public void StaminaPotionActive(bool active)
	{
		SetBuffIcon(PlayerPotionSystem.PotionTypes.StaminaBuff, active);
	}

	public void DisableBuffIconRender()
	{
		for (int i = 0; i < _buffIcons.Length; i++)
		{
			// The index is cast to a potion type, so the icons follow the PotionTypes order.
			SetBuffIcon((PlayerPotionSystem.PotionTypes)i, false);
		}
	}

	private void SetBuffIcon(PlayerPotionSystem.PotionTypes type, bool active)
	{
		// Each icon needs a Renderer on its own object.
		_buffIcons[(int)type].GetComponent<Renderer>().enabled = active;
	}
	#endregion

	#region input
	private void ButtonInput(CombatEnums.Buttons button, POINTER_INFO.INPUT_EVENT evt)
	{
		if (evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			buttonPressed(button);
		}
		else if (evt == POINTER_INFO.INPUT_EVENT.RELEASE || evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			// A release off the button also counts, so a drag-off does not leave a hold running.
			buttonReleased();
		}
	}

	public void buttonPressed(CombatEnums.Buttons buttonType)
	{
		// A second press before a release replaces the recorded button, and its release goes to
		// the new one.
		_buttonHeld = true;
		_pressedButton = buttonType;
		if (HoldButton(buttonType, true))
		{
			return;
		}
		if (buttonType == CombatEnums.Buttons.Skip)
		{
			_inputController.SkipStage();
		}
		else
		{
			// The potion type is the offset from HealthPotion: AttackPowerPotion gives 1.
			_inputController.UsePotion((PlayerPotionSystem.PotionTypes)(buttonType - CombatEnums.Buttons.HealthPotion));
		}
	}

	/// <summary>
	/// Releases the button pressed last.
	/// </summary>
	public void buttonReleased()
	{
		// Ignores a release with no recorded press, such as a second release event.
		if (!_buttonHeld)
		{
			return;
		}
		_buttonHeld = false;
		// Releasing skip or a potion button does nothing here, since HoldButton returns false for
		// them.
		HoldButton(_pressedButton, false);
	}

	/// <summary>
	/// Passes a press or a release of a button that acts while held; false for the others.
	/// </summary>
	private bool HoldButton(CombatEnums.Buttons button, bool pressed)
	{
		switch (button)
		{
			case CombatEnums.Buttons.Block:
				_inputController.BlockPressed(pressed);
				return true;
			case CombatEnums.Buttons.DodgeLeft:
				_inputController.DodgePressed(CombatEnums.DodgeDirection.Left, pressed);
				return true;
			case CombatEnums.Buttons.DodgeRight:
				_inputController.DodgePressed(CombatEnums.DodgeDirection.Right, pressed);
				return true;
			case CombatEnums.Buttons.SpecialAttack:
				_inputController.SpecialAttack(pressed);
				return true;
			case CombatEnums.Buttons.PotionMenu:
				_inputController.PotionMenu(pressed);
				return true;
			case CombatEnums.Buttons.Pause:
				_inputController.Pause(pressed);
				return true;
			default:
				return false;
		}
	}
	#endregion
}
