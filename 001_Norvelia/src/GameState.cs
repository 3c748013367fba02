/// <summary>
/// Lists app running states from startup through loading, errors and shutdown, plus a
/// sender-and-args handler delegate for completed game operations.
/// </summary>
public enum GameRunningState
{
	Startup,
	Authentication,
	GameServerConnecting,
	DeviceRegistration,
	InstanceRegistration,
	GameMetadataLoad,
	AccountDataLoad,
	NetworkError,
	FatalException,
	NeedUpdateToPlay,
	AutoSocialLogin,
	LoginScreen,
	Running,
	Shutdown,
	ZombieApocalypse
}

public delegate void GameOperationCompletedHandler(object sender, GameOperationCompletedEventArgs e);
