// Stands in for the iPhone sign-in service (GameCenterControl); reached only on iPhone, it reports itself unavailable.
using System;

public class GameCenterControl
{
	static readonly GameCenterControl _instance = new GameCenterControl();

	public event Action PlayerAuthenticated;
	public event Action<string> PlayerFailedToAuthenticate;

	public static GameCenterControl Instance
	{
		get { return _instance; }
	}

	public bool IsGameCenterAvailable()
	{
		return false;
	}

	public bool IsAuthenticated()
	{
		return false;
	}

	public void Authenticate()
	{
		if (PlayerFailedToAuthenticate != null)
			PlayerFailedToAuthenticate("unavailable");
	}
}
