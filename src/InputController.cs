using UnityEngine;

/// <summary>
/// Gathers the player's fight input: touches become gestures, and the HUD buttons and the gamepad
/// keys become presses. Everything goes to the player's IPlayerInput; pause and skip go to the
/// registered delegates.
/// </summary>
public class InputController : MonoBehaviour
{
	public delegate void pauseDelegate();
	public delegate void skipDelegate();

	public enum PossibleInputs
	{
	}

	public float _minSwipeDistance = 30f;

	private IPlayerInput _playerInput;
	private GuiController _guiController;
	private pauseDelegate _pauseEvent;
	private skipDelegate _skipEvent;
	private Gesture _gesture;
	private bool _canPause = true;

	public bool CanPause
	{
		get { return _canPause; }
		set { _canPause = value; }
	}

	private void Awake()
	{
		_gesture = new Gesture(_minSwipeDistance);
		_guiController = GetComponent<GuiController>();
	}

	public GuiController getGuiController()
	{
		return _guiController;
	}

	public void SetPlayerInterface(IPlayerInput playerInput)
	{
		_playerInput = playerInput;
	}

	public void registerPauseEvent(pauseDelegate pauseEvent)
	{
		_pauseEvent = pauseEvent;
	}

	public void registerSkipStageEvent(skipDelegate skipEvent)
	{
		_skipEvent = skipEvent;
	}

	public void Restart()
	{
		_canPause = true;
		_gesture.Cancel();
	}

	/// <summary>
	/// Only the first finger makes gestures.
	/// </summary>
	private void Update()
	{
		if (_playerInput == null || Input.touches.Length == 0)
		{
			return;
		}
		Touch touch = Input.touches[0];
		if (touch.phase == TouchPhase.Began)
		{
			_gesture.Begin(touch.position);
		}
		else if (touch.phase == TouchPhase.Canceled)
		{
			_gesture.Cancel();
		}
		else if (touch.phase == TouchPhase.Ended && _gesture.Started)
		{
			_playerInput.HandleGesture(_gesture.End(touch.position));
		}
	}

	public void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed)
	{
		_playerInput.HandleDodge(direction, pressed);
	}

	public void BlockPressed(bool pressed)
	{
		_playerInput.HandleBlock(pressed);
	}

	/// <summary>
	/// The special attack, the potion menu and pause act on the press.
	/// </summary>
	public void SpecialAttack(bool pressed)
	{
		if (pressed)
		{
			_playerInput.HandleSpecialAttack();
		}
	}

	public void PotionMenu(bool pressed)
	{
		_playerInput.MenuPotionHandled(pressed);
		if (pressed)
		{
			_playerInput.HandlePotionMenu();
		}
	}

	public void Pause(bool pressed)
	{
		if (pressed && _canPause && _pauseEvent != null)
		{
			_pauseEvent();
		}
	}

	public void UsePotion(PlayerPotionSystem.PotionTypes type)
	{
		switch (type)
		{
			case PlayerPotionSystem.PotionTypes.Health:
				_playerInput.UseHealthPotion();
				break;
			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				_playerInput.UseAttackPowerPotion(false);
				break;
			case PlayerPotionSystem.PotionTypes.StaminaBuff:
				_playerInput.UseStaminaPotion(false);
				break;
		}
	}

	public void SkipStage()
	{
		if (_skipEvent != null)
		{
			_skipEvent();
		}
	}
}
