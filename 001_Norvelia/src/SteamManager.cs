#if UNITY_STANDALONE
using System;
using System.Collections;
using System.Text;
using System.Net;
using System.IO;
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using Steamworks;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	public const int SteamAppId = 0;

	private static SteamManager s_instance;
	private static SteamManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				return new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			else
			{
				return s_instance;
			}
		}
	}
	
	private static bool s_EverInialized = false;
	private bool m_bInitialized;
	public static bool Initialized
	{
		get
		{
			return SteamManager.Instance.m_bInitialized;
		}
	}
	
	#region Steam Callbacks
	private Callback<MicroTxnAuthorizationResponse_t> m_MicroTxnAuthorizationResponse;
	private Callback<UserStatsReceived_t> m_UserStatsReceived;


	#endregion

	
	private static void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
	{
		Debug.LogWarning(pchDebugText);
	}
	
	
	private void Awake()
	{
		if (s_instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		
		s_instance = this;
		
		// Not sure if this can actually happen, but just in case.
		if (SteamManager.s_EverInialized)
		{
			throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
		}
		
		// Make sure we don't get destroyed
		UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
		
		if (!Packsize.Test())
		{
			Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
		}
		
		if (!DllCheck.Test())
		{
			Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
		}

		try
		{
			// If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
			// Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
			if (SteamAPI.RestartAppIfNecessary((AppId_t)(uint)SteamAppId)) 
			{
				Application.Quit();
				return;
			}
		}
		catch (System.DllNotFoundException e) 
		{	// We catch this exception here, as it will be the first occurrence of it.
			Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);
			Application.Quit();
			return;
		}

		
		// Steamworks Initialization
		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized)
		{
			Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
			return;
		}
		
		SteamManager.s_EverInialized = true;
	}
	
	

	private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;
	private void OnEnable()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		if (!m_bInitialized)
		{
			return;
		}
		
		// Set up our callback to recieve warning messages from Steam.
		// You must launch with "-debug_steamapi" in the launch args to recieve warnings.
		if (m_SteamAPIWarningMessageHook == null)
		{
			m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}
	}
	
	
	private void OnDestroy()
	{
		if (s_instance != this)
		{
			return;
		}
		
		s_instance = null;

		if (!m_bInitialized)
		{
			return;
		}

		SteamAPI.Shutdown();
	}
	
	
	void Update()
	{
		if (!m_bInitialized)
		{
			return;
		}
		
		// Run Steam client callbacks
		SteamAPI.RunCallbacks();
		
	}
	
	IEnumerator Start () 
	{
		while (!Initialized) 
		{
			yield return null;
		}
		
		// set our callbacks
		m_MicroTxnAuthorizationResponse = Callback<MicroTxnAuthorizationResponse_t>.Create(OnTransactionAuthorizationResponse);
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);


		// set the debug log
		Debug.Log("Booting up Steam Manager for account [" + SteamFriends.GetPersonaName() + "] with id [" + SteamUser.GetSteamID().ToString() + "]");
		
		SteamUserStats.RequestCurrentStats();
	}

	
	void OnTransactionAuthorizationResponse(MicroTxnAuthorizationResponse_t pCallback)
	{
		if (System.Convert.ToBoolean(pCallback.m_bAuthorized))
		{
			GameOperations.RequestVerifySteamPurchase(new SteamPurchase() { OrderId = (int)pCallback.m_ulOrderID, SteamId = SteamUser.GetSteamID().ToString() });
			return;
		}
		
		TransactionFailed();
	}


	void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		Debug.LogFormat("User stats received! Game [{0}] User [{1}] Result [{2}]", pCallback.m_nGameID, pCallback.m_steamIDUser, pCallback.m_eResult);
	}


	#region MnM Methods

	public static void RegisterAccount(string displayName)
	{
		var request = new TorlaNex.Authentication.Client.Models.RegisterUserRequestModel()
		{
			AccountGuid = AuthManager.accountGuid,
			DeviceGuid = AuthManager.deviceGuid,
			ApplicationGuid = AuthManager.ApplicationGuid,
			SessionGuid = AuthManager.authSessionGuid,
			DisplayName = displayName,
			DisplayNameLanguageId = Localization.CurrentLanguage,
			SocialProvider = TorlaNex.Social.Models.SocialNetworkProviders.Steam,
			SocialAccountID = SteamUser.GetSteamID().ToString(),
			SocialToken = Guid.Empty.ToString()
		};

		var op = new ClientOperationItem()
		{
			op = TorlaNex.MightAndMayhem.Client.Models.GameClientOps.RegisterUser,
			data = OpSerializer<TorlaNex.Authentication.Client.Models.RegisterUserRequestModel>.Serialize(request),
			priority = TorlaNex.MightAndMayhem.Client.Models.GameOpPriorities.High
		};

		GameOperationsManager.EnqueueClient(op);
	}


	public static void AuthenticateAccount()
	{
		Debug.Log(string.Format("AuthenticateSteamUser: User is logged in. Authenticating user."));
		Debug.Log("Steam UserID: " + SteamUser.GetSteamID().ToString());

		var request = new TorlaNex.Authentication.Client.Models.AuthenticateUserRequestModel()
		{
			ApplicationGuid = AuthManager.ApplicationGuid,
			DeviceGuid = AuthManager.deviceGuid,
			SocialProvider = TorlaNex.Social.Models.SocialNetworkProviders.Steam,
			SocialAccountID = SteamUser.GetSteamID().ToString(),
			SocialNetworkToken = Guid.Empty.ToString()
		};

		var op = new ClientOperationItem()
		{
			op = TorlaNex.MightAndMayhem.Client.Models.GameClientOps.AuthenticateUser,
			data = OpSerializer<TorlaNex.Authentication.Client.Models.AuthenticateUserRequestModel>.Serialize(request),
			priority = TorlaNex.MightAndMayhem.Client.Models.GameOpPriorities.High
		};

		GameOperationsManager.EnqueueClient(op);
	}


	public static void BindAccount()
	{
		var request = new TorlaNex.Social.Models.BindSocialTokenRequest()
		{
			AccountGuid = AuthManager.accountGuid,
			Provider = TorlaNex.Social.Models.SocialNetworkProviders.Steam,
			SocialAccountID = SteamUser.GetSteamID().ToString(),
			SocialToken = Guid.Empty.ToString(),
			DisplayName = global::Account.DisplayName,
			DisplayNameLanguageId = global::Account.DisplayNameLanguageId
		};
		var op = new ClientOperationItem()
		{
			op = TorlaNex.MightAndMayhem.Client.Models.GameClientOps.ConnectToFaceBook,
			data = OpSerializer<TorlaNex.Social.Models.BindSocialTokenRequest>.Serialize(request),
			priority = TorlaNex.MightAndMayhem.Client.Models.GameOpPriorities.High
		};

		GameOperationsManager.EnqueueClient(op);
	}



	#endregion
	#region Purchase Processing



	private static OrderStatus cachedOrder = null;


	[Serializable]
	public class SteamPurchaseRequest
	{
		//https://partner.steam-api.com/ISteamMicroTxnSandbox/InitTxn/v3
		//https://partner.steam-api.com/ISteamMicroTxn/InitTxn/v3

		public string steamid;
		public string appid;
		public int itemcount;
		public string language;
		public string currency;

		public int itemid;
		public int qty;
		public int amount;
		public string description;
	}

	[Serializable]
	public class SteamFinalizePurchaseRequest
	{
		public string steamid;
		public string appid;
		public string orderid;
	}

	public static void BeginTransaction(OrderStatus orderStatus)
	{
		cachedOrder = orderStatus;
		GameOperations.RequestProcessSteamPurchase(new SteamPurchase() { OrderId = cachedOrder.OrderID, SteamId = SteamUser.GetSteamID().ToString() });
	}


	private static void TransactionFailed()
	{
		if (cachedOrder == null) return;

		GameOperations.TestSteamPurchaseVerified(new OrderStatus()
		{
			OrderID = cachedOrder.OrderID,
			ProductID = cachedOrder.ProductID,
			PurchaseOrder = null,
			StatusCode = OrderStatusCodes.Failed,
			Token = cachedOrder.Token
		});
	}

	public static void MakeWebRequest(string url, string data, Action<HttpStatusCode, string> response)
	{
		try
		{
			WebRequest request = WebRequest.Create(url);
			var encodedUrl = Encoding.ASCII.GetBytes(data);

			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = encodedUrl.Length;

			using (Stream newStream = request.GetRequestStream())
			{
				newStream.Write(encodedUrl, 0, encodedUrl.Length);
			}

			request.BeginGetResponse((IAsyncResult result) =>
			{
				try
				{
					var req = result.AsyncState as HttpWebRequest;
					using (var resp = req.EndGetResponse(result) as HttpWebResponse)
					{
						using (var respStream = resp.GetResponseStream())
						{
							using (var reader = new StreamReader(respStream))
							{
								if (response != null) response(resp.StatusCode, reader.ReadToEnd());

							}
						}
					}
				}
				catch (Exception webEx)
				{
					Debug.LogFormat("Request Timeout [{0}]", webEx.ToString());
					if (response != null) response(HttpStatusCode.RequestTimeout, string.Empty);
				}
			}, request);
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			if (response != null) response(HttpStatusCode.BadRequest, string.Empty);
		}
	}
	#endregion
	
}
#endif
