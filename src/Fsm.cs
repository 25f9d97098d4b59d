/// <summary>
/// A generic state machine. The constructor hands the owner and the machine to every listed state
/// and enters the initial one. SetState exits and enters at once, while SetNextState only records a
/// state that Update switches to before updating. Pause makes Update do nothing.
/// </summary>
public class Fsm<T>
{
	public class StateBase
	{
		protected T _owner;
		protected Fsm<T> _fsm;

		public virtual void Init(T owner, Fsm<T> fsm)
		{
			_owner = owner;
			_fsm = fsm;
		}

		public virtual void OnEnterState()
		{
		}

		public virtual void OnExitState()
		{
		}

		public virtual void Update()
		{
		}
	}

	private StateBase _currentState;
	private StateBase _nextState;
	private bool _paused;

	public StateBase CurrentState
	{
		get { return _currentState; }
	}

	public Fsm(T owner, StateBase[] states, StateBase initialState)
	{
		foreach (StateBase state in states)
		{
			state.Init(owner, this);
		}
		_currentState = initialState;
		_currentState.OnEnterState();
	}

	public void SetState(StateBase state)
	{
		// Cleared first, so a direct switch drops any pending one.
		_nextState = null;
		_currentState.OnExitState();
		_currentState = state;
		_currentState.OnEnterState();
	}

	public void SetNextState(StateBase state)
	{
		_nextState = state;
	}

	public void Update()
	{
		if (_paused)
		{
			return;
		}
		if (_nextState != null)
		{
			SetState(_nextState);
		}
		_currentState.Update();
	}

	public void Pause()
	{
		_paused = true;
	}

	public void Resume()
	{
		_paused = false;
	}
}
