/*
 * Holds the player's authentication state in one static AuthClientConfigModel, persisted as a
 * serialized file under Application.persistentDataPath. Awake creates an empty config. Init must
 * then run to set the file path, replace the config with the stored one (or write a fresh one) and
 * request game validation. StartPlayerAuthentication picks the next game state from the stored
 * guids, SetAuthSessionInfo copies a server response into the config and saves it, and the clear
 * methods reset it. The static properties read straight from AuthConfig, so most of them need it
 * to be non-null.
 */
using System;
using System.IO;
using TorlaNex.MightAndMayhem.Client.Auth;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;
using UnityEngine;

public class AuthManager : MonoBehaviour
{
	private static string AUTH_CONFIG = "selrolin_auth_config.txt";

	private static Guid _applicationGuid = new Guid("00000000-0000-0000-0000-000000000000");
	public static AuthClientConfigModel AuthConfig;

	internal static string AUTH_CONFIG_FILE;

	public void Awake()
	{
		AuthConfig = new AuthClientConfigModel();
	}

	public static void Init()
	{
		AUTH_CONFIG_FILE = Application.persistentDataPath + "/" + AUTH_CONFIG;

		LoadAuthConfig();
		GameOperations.RequestGameValidation();
	}

	public static void StartPlayerAuthentication()
	{
		// A stored session takes priority. Without one, an empty device guid leads to device
		// registration, and any other device guid leads to the login screen.
		if (AuthConfig.SessionGuid != Guid.Empty)
		{
			Game.TransitionGameState(GameRunningState.InstanceRegistration);
		}
		else
		{
			if (AuthConfig.DeviceGuid == Guid.Empty)
			{
				Game.TransitionGameState(GameRunningState.DeviceRegistration);
			}
			else
			{
				Debug.Log("AuthConfig.DeviceGuid != Guid.Empty: Going to Login Screen");
				Game.TransitionGameState(GameRunningState.LoginScreen);
			}
		}
	}

	/// <summary>
	/// Copies each response field, then saves, so the next launch's LoadAuthConfig restores these
	/// values before StartPlayerAuthentication checks them.
	/// </summary>
	public static void SetAuthSessionInfo(AuthSessionResponseModel authData)
	{
		AuthConfig.DeviceGuid = authData.DeviceGuid;
		AuthConfig.AccountGuid = authData.AccountGuid;
		AuthConfig.SessionGuid = authData.SessionGuid;
		AuthConfig.IsRegistered = authData.IsRegistered;
		AuthConfig.DisplayName = authData.DisplayName;
		AuthConfig.AccountEmail = authData.AccountEmail;
		AuthConfig.AccountID = authData.AccountID;
		AuthConfig.IsTempPassword = authData.IsTempPassword;
		AuthConfig.Role = authData.Role;

		SaveConfig();
	}

	/// <summary>
	/// Needs AUTH_CONFIG_FILE from Init. Serialization or write failures are only logged, and the
	/// in-memory config stays as it is.
	/// </summary>
	public static void SaveConfig()
	{
		try
		{
			var serializedAuthConfigData = OpSerializer<AuthClientConfigModel>.Serialize(AuthConfig);
			File.WriteAllBytes(AUTH_CONFIG_FILE, serializedAuthConfigData);
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	/// <summary>
	/// Returns true only when an existing file was read. A missing or unreadable file is replaced
	/// by a fresh config, which is written straight back, and false is returned.
	/// </summary>
	private static bool LoadAuthConfig()
	{
		try
		{
			if (File.Exists(AUTH_CONFIG_FILE))
			{
				var serializedAuthConfigData = File.ReadAllBytes(AUTH_CONFIG_FILE);
				AuthConfig = OpSerializer<AuthClientConfigModel>.Deserialize(serializedAuthConfigData);
				return true;
			}

			AuthConfig = new AuthClientConfigModel();
			SaveConfig();
		}
		catch
		{
			AuthConfig = new AuthClientConfigModel();
			SaveConfig();
		}

		return false;
	}

	public static void ClearAuthData(bool clearDevice = false)
	{
		var deviceGuid = Guid.Empty; // don't wipe previous device guid unless that's what we desire
		if (!clearDevice && AuthConfig != null && AuthConfig.DeviceGuid != Guid.Empty)
		{
			deviceGuid = AuthConfig.DeviceGuid;
		}

		// The config is rebuilt rather than edited, so every field other than DeviceGuid takes a
		// new model's values, and the result is saved at once.
		AuthConfig = new AuthClientConfigModel
		{
			AccountGuid = Guid.Empty,
			DeviceGuid = deviceGuid,
		};

		SaveConfig();
	}

	public static void WipeDevData()
	{
		ClearAuthData(true);
	}

	public static void WipeAuthData()
	{
		ClearAuthData();
	}
    
	public static void AuthenticateUser(string Username, string Password)
	{
		GameOperations.RequestAuthenticateUser(Username, Password);
	}
    
	public static void RegisterUserAccount(string Email, string DisplayName, string Password)
	{
		GameOperations.RequestRegisterUser(Email, DisplayName, Password);
	}

	public static void AuthenticateSocialUser(SocialNetworkProviders provider)
	{
		GameOperations.RequestAuthenticateSocialUser(provider);
	}

	public static bool IsRegistered
	{
		get
		{
			// This is the only property that checks for a null AuthConfig; the others throw
			// NullReferenceException in that case.
			if (AuthConfig == null)
				return false;
			return AuthConfig.IsRegistered;
		}
	}

	public static string displayName
	{
		get { return AuthConfig.DisplayName; }
		set { AuthConfig.DisplayName = value; }
	}

	public static Guid accountGuid
	{
		get { return AuthConfig.AccountGuid; }
	}

	public static Guid deviceGuid
	{
		get { return AuthConfig.DeviceGuid; }
	}

	public static string accountEmail
	{
		get { return AuthConfig.AccountEmail; }
	}

	public static int accountID
	{
		get { return AuthConfig.AccountID; }
	}

	public static Guid ApplicationGuid
	{
		get { return _applicationGuid; }
	}

	public static Guid authSessionGuid
	{
		get { return AuthConfig.SessionGuid; }
	}

	public static bool HaveAuthData
	{
		get { return AuthConfig.AccountGuid != Guid.Empty; }
	}

	public static string SocialLoginToken
	{
		get { return AuthConfig.SocialLoginToken; }
	}

	public static string SocialAccountID
	{
		get { return AuthConfig.SocialAccountID; }
	}
	
	public static SocialNetworkProviders SocialNetworkProvider
	{
		get { return AuthConfig.SocialTokenProvider; }
	}

	public static bool IsModOrAdmin
	{
		get
		{
			// The role is lowercased and tested as a substring of "moderatoradministrator". So
			// "Moderator" and "ADMINISTRATOR" match, and so does any shorter piece such as
			// "admin".
			return AuthConfig.Role != null
			       && AuthConfig.Role.Length > 0
			       && "moderatoradministrator".Contains(AuthConfig.Role.ToLower());
		}
	}
}
