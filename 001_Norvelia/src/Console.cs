/*
 * Implements an in-game developer console. A single, lazily created Console instance maps
 * lowercase command names to Command objects, each holding a help text and an Action<string>
 * handler. The constructor registers the general logging and alert commands and then three further
 * groups; SubmitCommand then looks up the first word of a typed line and hands the rest of the
 * line to that handler. Handlers parse their own arguments and then change client state directly,
 * send a request through GameOperations, or open a modal, and many close the console with
 * ModalCommandConsole.HideConsole. Handlers reached through SubmitCommand receive the text after
 * the name with its leading space, so those that split on spaces read their arguments from index 1
 * onward.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

using TorlaNex.Network.Models;

using TorlaNex.Social.Models;

using TorlaNex.Authentication.Client;
using TorlaNex.Authentication.Client.Models;


public class Console {

	/// <summary>
	/// Backing field for ins. Because it is public it can also be assigned or cleared directly, and
	/// a null value makes the next ins access build a fresh Console with every command registered
	/// again.
	/// </summary>
	public static Console _singleton;

	/// <summary>
	/// Command registry keyed by name. Every registration uses Dictionary.Add, so adding a name
	/// that already exists throws ArgumentException. Only lowercase keys are reachable, because
	/// SubmitCommand lowercases the typed name before the lookup.
	/// </summary>
	private Dictionary<string,Command> _commands = new Dictionary<string, Command>();

	/// <summary>
	/// Next MessageId for simulated chat messages. It starts at 1 and is post-incremented on each
	/// simulatechatmessage call, so ids are distinct only within this Console instance.
	/// </summary>
	private int sim_msg_id = 1;

	/// <summary>
	/// Registers the base commands, then the Mitefen, Minotro and Galvilin groups in that order. A
	/// duplicate name anywhere in these groups makes Add throw here. Since ins assigns _singleton
	/// only after the constructor returns, such a throw leaves it null and the next access tries
	/// again.
	/// </summary>
	public Console() {
		
		_commands.Add("listcommands", new Command("Displays a list of all commands available with descriptions.", ListCommands));
		
		_commands.Add("log", new Command("Logs a message to the console.\n     <string> - The log message", Log));
		_commands.Add("logwarning", new Command("Logs a Warning message to the console and displays it as an alert to the user.\n     <string> - The warning message", LogWarning));
		_commands.Add("logerror", new Command("Logs an Error message to the console.\n     <string> - The error message", LogError));
		_commands.Add("clear", new Command("Clears the Console of all logs.", Clear));
		
		_commands.Add("showalert", new Command("Shows an Alert with the designated message.\n     <string> - The alert message", ShowAlert));
		_commands.Add("showpushalert", new Command("Shows a Push Alert with the designated message.\n     <string> - The alert message", ShowPushAlert));
		_commands.Add("registeralert", new Command("Shows a Push Alert with the designated message after a given duration (in seconds).\n     <string> - The duration before the alert is shown (in seconds).\n     <string> - The alert message", ShowPushAlertEvent));

		Init_Mitefen();
        Init_Minotro();
		Init_Galvilin();
	}
	
	/// <summary>
	/// Entry point for a typed line. For "addgold 50" the name is "addgold" and AddGold receives "
	/// 50"; a line holding only a name passes an empty string. Exceptions thrown by a handler, such
	/// as a FormatException from Convert.ToInt32 on an empty argument, are not caught here and
	/// reach the caller.
	/// </summary>
	public static void SubmitCommand(string command) {
		// The name is matched without case; its handler gets the rest of the line, leading space included.
		string name = command.Split(' ')[0];
		Command cmd;
		// The lookup goes through ins, so the first submission also builds the singleton and fills
		// its registry.
		if (ins._commands.TryGetValue(name.ToLower(), out cmd)) {
			cmd._Action(command.Substring(name.Length));
		}
		else {
			// An unknown name only logs an error; nothing is thrown and no handler runs.
			UnityEngine.Debug.LogError("Unknown command [" + name + "]. Use ListCommands for a list of all commands.");
		}
	}
	
	/// <summary>
	/// Sorts every registered command by key with string.CompareTo and logs them all in one
	/// message. Each name is wrapped in a Unity rich-text color tag and followed by its
	/// description. The argument is ignored.
	/// </summary>
	private void ListCommands(string msg) {
		
		StringBuilder list = new StringBuilder();
		list.AppendLine("List of all available Console Commands and descriptions:");
	
		// Copies the dictionary into a list, because a Dictionary has no guaranteed enumeration
		// order to print from.
		List<KeyValuePair<string, Command>> cmd_list = _commands.ToList();
		cmd_list.Sort(delegate(KeyValuePair<string, Command> x, KeyValuePair<string, Command> y) {
			return x.Key.CompareTo(y.Key);
		});
		
		foreach (KeyValuePair<string, Command> item in cmd_list) {
			list.AppendLine("[<color=#ffff99ff>" + item.Key + "</color>] : " + item.Value.Description);
		}
		
		UnityEngine.Debug.Log(list);
	}
	
	/// <summary>
	/// Builds one log entry, framed by separator lines, that lists every character in
	/// GameMetadata.Characters as [id] followed by the localized string from GetName(1). The
	/// argument is ignored.
	/// </summary>
	private void ListCharacters(string msg) {
		
		string output = "\n\n***********************************************************************************************\n\n";
		output += "List of all Characters by name and id:\n\n";
		foreach(TorlaNex.MightAndMayhem.Client.Data.Character c in GameMetadata.Characters.Values) {
			output += "[" + c.CharacterID + "] " + Localization.GetString(c.GetName(1)) + "\n";
		}			
		output += "\n***********************************************************************************************\n";
		UnityEngine.Debug.Log(output);
	}
	
	/// <summary>
	/// The logging handlers pass the text after the command name, leading space included, unchanged
	/// to Unity's logger.
	/// </summary>
	private void Log(string msg) {
		UnityEngine.Debug.Log(msg);
	}
	
	private void LogWarning(string msg) {
		UnityEngine.Debug.LogWarning(msg);
	}
	
	private void LogError(string msg) {
		UnityEngine.Debug.LogError(msg);
	}
	
	/// <summary>
	/// Delegates to LogManager.ClearLog and ignores the argument.
	/// </summary>
	private void Clear(string msg) {
		LogManager.ClearLog();
	}
	
	/// <summary>
	/// Shows a modal alert with a single space as its first argument and the command text, leading
	/// space included, as the message, then hides the console.
	/// </summary>
	private void ShowAlert(string msg) {
		ModalAlert.ShowAlert(" ", msg);
		ModalCommandConsole.HideConsole();
	}
	
	/// <summary>
	/// Passes the command text as the push alert's first argument and an empty string as its
	/// second, then hides the console.
	/// </summary>
	private void ShowPushAlert(string msg) {
		ModalPushAlert.ShowAlert(msg, string.Empty);	
        ModalCommandConsole.HideConsole();
	}
	
	/// <summary>
	/// Parses a delay and a message and registers them with AlertManager. Example: "registeralert
	/// 30 Boss is up" arrives as " 30 Boss is up" and loses its leading space. It then splits into
	/// ["30", "Boss", "is", "up"] and registers duration 30 with message "Boss is up ", because
	/// each word is rejoined with a trailing space.
	/// </summary>
	private void ShowPushAlertEvent(string msg) {
		
        // Hack to fix bad parameters passing from the console.
        if (msg.Length > 0 && msg[0] == (' ')) { msg = msg.Substring(1, msg.Length - 1); }                                  
		
		// A delay and at least one message word are both required; fewer than two tokens returns
		// silently. A duration that float.Parse cannot read throws out of the handler.
		string[] arr = msg.Split(' ');
		if (arr.Length < 2) {
			return;
		}
		
		float duration = float.Parse(arr[0]);
		string msg_out = string.Empty;
		for (int i = 1; i < arr.Length; ++i) {
			msg_out += arr[i] + " ";
		}	
		
		AlertManager.RegisterEvent(duration, msg_out);
		UnityEngine.Debug.Log("Registered Push Alert Event to trigger in " + duration + " seconds.");

	}
	
	#region ATTRIBUTES

	/// <summary>
	/// Lazy accessor used by every static entry point. The getter builds the instance on first use.
	/// The setter replaces it, and setting null forces a rebuild on the next read.
	/// </summary>
	public static Console ins {
		get {
			if (_singleton == null) {
				_singleton = new Console();
			}
			return _singleton;
		}
		set { _singleton = value;}
	}

	#endregion

	#region METHODS

	/// <summary>
	/// Registers an already built Command under the given key. The key is stored exactly as passed,
	/// so a name containing capitals cannot be reached through SubmitCommand. An existing key
	/// throws ArgumentException.
	/// </summary>
	public static void AddCommand(string cmd, Command command) {
		ins._commands.Add(cmd, command);
	}
	
	/// <summary>
	/// Same as the other overload, but wraps the description and handler in a new Command first.
	/// </summary>
	public static void AddCommand(string cmd, string desc, Action<string> action) {
		ins._commands.Add(cmd, new Command(desc, action));
	}

	#endregion
	
	/// <summary>
	/// Registers the battle commands. The constructor calls it; calling it again on the same
	/// instance throws, because the keys already exist.
	/// </summary>
	public void Init_Galvilin()
	{
	  _commands.Add("forfeit", new Command("Forfeits the game",Forfeit));
	  _commands.Add("setapperround", new Command("Sets the AP per round for the character", SetAPPerRound));
	  _commands.Add("setstartingap", new Command("Sets the Starting AP for the character", SetStartingAP));
	  _commands.Add("win", new Command("KOs all the opponents", Win));
	  _commands.Add("killtarget", new Command("KOs target opponent", KillTarget));
	  _commands.Add("subtracthealth", new Command("Subtracts health from target",  SubtractHealth));
      _commands.Add("barelyalive", new Command("Sets the target Character's health to one.", BarelyAlive));
      _commands.Add("barelyaliveall", new Command("Sets all Character health's to one.", BarelyAliveAll));
	  _commands.Add("setcurrentmission", new Command("Sets the current mission", SetCurrentMission));
	  _commands.Add("nochance", new Command("Toggles the randomness of hits", NoChance));
	 
	}
	
	/// <summary>
	/// Forfeits the battle for the local account id through BattleManager, then closes the console.
	/// </summary>
	private void Forfeit(string tmp)
	{
	   BattleManager.Forfeit(Account.AccountID);
       ModalCommandConsole.HideConsole();
	}
	
	/// <summary>
	/// The argument must convert to an int above zero, so " 0" or " -2" logs an error and changes
	/// nothing. A non-numeric or empty argument throws from Convert.ToInt32 before the check runs.
	/// The value is written straight into the current battle's BattleData, and the log line reads
	/// it back from there.
	/// </summary>
	private void SetAPPerRound(string tmp)
	{
	  int value = Convert.ToInt32(tmp);
      if(value <= 0)
	  {
	     UnityEngine.Debug.LogError("COMMAND[SetAPPerRound] : Invalid parameter [" + tmp + "]. Requires an <int> greater than 0.");
		 return;
	  }
	  
      BattleSystem.CurrentBattle.BattleData.APPerRound = value;
      ModalCommandConsole.HideConsole();
		
	  UnityEngine.Debug.Log("APPerRound Set to [" + BattleSystem.CurrentBattle.BattleData.APPerRound + "]");
	}
	
	/// <summary>
	/// Same flow as SetAPPerRound, except that zero is accepted: any int of 0 or more becomes the
	/// current battle's StartingAP.
	/// </summary>
	private void SetStartingAP(string tmp)
	{
	  int value = Convert.ToInt32(tmp);
      if(value < 0)
	  {
	     UnityEngine.Debug.LogError("COMMAND[SetStartingAP] : Invalid parameter [" + tmp + "]. Requires an <int> greater than -1.");  
		 return;
	  }
	  
      BattleSystem.CurrentBattle.BattleData.StartingAP = value;
      ModalCommandConsole.HideConsole();
		
	  UnityEngine.Debug.Log("StartingAP Set to [" + BattleSystem.CurrentBattle.BattleData.StartingAP + "]");
	}
	
	/// <summary>
	/// Knocks out the opponent side. Each character manager whose cached account id equals the
	/// opponent account's id takes damage equal to that character's current health. ChangeHealth
	/// hides the console for each match, and the console is hidden again after the loop, so it
	/// still closes when no manager matches.
	/// </summary>
	private void Win(string tmp)
	{
	   foreach(CharacterManager manager in BattleManager.Instance.CharacterManagers)
	   {
	     if(manager.CachedAccount.ID == BattleSystem.CurrentBattle.BattleData.GetOpponentAccount().ID)
	     {
	        ChangeHealth(manager, manager.CachedCharacter.CurrentHealth);
       	 } 
       }
	   ModalCommandConsole.HideConsole();
       UnityEngine.Debug.Log("Win Called");
	}
	
	/// <summary>
	/// The argument is a zero-based index into BattleManager.Instance.CharacterManagers: with four
	/// managers, 0 to 3 are accepted, while 4 or -1 log an error. The chosen character takes damage
	/// equal to its current health, applied immediately with no source.
	/// </summary>
	private void KillTarget(string tmp)
	{
       int value = Convert.ToInt32(tmp);
	   UnityEngine.Debug.Log("KillingTarget [" + value + "]");
	   if(value < 0 || value > BattleManager.Instance.CharacterManagers.Count - 1)
	   {
	     UnityEngine.Debug.LogError("COMMAND[KillTarget] : Invalid parameter [" + tmp + "]. Parameter needs to be an <int> greater than -1 and less than the number of current players.");  
         return;	     
	   }
         
       CharacterManager manager = BattleManager.Instance.CharacterManagers[value];
       manager.ApplyDamage(null, manager.CachedCharacter.CurrentHealth, QueuedTextTriggers.Immediate);
       ModalCommandConsole.HideConsole();
	}
	
	/// <summary>
	/// Takes two numbers: a manager index and a damage amount. "subtracthealth 2 30" arrives as " 2
	/// 30" and splits into ["", "2", "30"], so index 1 holds the target and index 2 the amount, and
	/// manager 2 receives 30 damage. Fewer than two numbers makes parameters[2] throw
	/// IndexOutOfRangeException.
	/// </summary>
	private void SubtractHealth(string tmp)
	{
	    string[] parameters = tmp.Split(' ');
		
	    int value = Convert.ToInt32(parameters[2]);
	    int targetHealth = Convert.ToInt32(parameters[1]);
		
	   if(targetHealth < 0 || targetHealth > BattleManager.Instance.CharacterManagers.Count - 1)
	   {
	     UnityEngine.Debug.LogError("COMMAND[KillTarget] : Invalid parameter [" + tmp + "]. Parameter needs to be an <int> greater than -1 and less than the number of current players.");  
         return;	     
	   }
	   
	   CharacterManager manager = BattleManager.Instance.CharacterManagers[targetHealth];
       ChangeHealth(manager, value);
	}
    
    /// <summary>
    /// Deals damage equal to the target's current health minus one, so a character at 40 health
    /// takes 39. An empty argument returns without doing anything, and an index outside the manager
    /// list logs an error.
    /// </summary>
    private void BarelyAlive(string tmp)
	{
        if (tmp == null || tmp.Length < 1)
	    {
	        return;
	    }
        
	    int targetHealth = Convert.ToInt32(tmp);
				
	    if(targetHealth < 0 || targetHealth > BattleManager.Instance.CharacterManagers.Count - 1)
	    {
	        UnityEngine.Debug.LogError("COMMAND[BarelyAlive] : Invalid parameter [" + tmp + "]. Parameter needs to be an <int> greater than -1 and less than the number of current players.");  
            return;	     
	    }
       
        CharacterManager manager = BattleManager.Instance.CharacterManagers[targetHealth];

        ChangeHealth(manager, manager.CachedCharacter.CurrentHealth - 1);
	}

	/// <summary>
	/// Applies the same current-health-minus-one damage to every character manager in the battle,
	/// whichever side it is on. ChangeHealth hides the console once per manager.
	/// </summary>
	private void BarelyAliveAll(string tmp)
    {
        foreach (CharacterManager manager in BattleManager.Instance.CharacterManagers)
        {
            ChangeHealth(manager, manager.CachedCharacter.CurrentHealth - 1);
        }
    }

    /// <summary>
    /// Shared damage helper: passes the value to ApplyDamage as its amount, with a null source and
    /// the Immediate text trigger, then hides the console.
    /// </summary>
    private void ChangeHealth(CharacterManager src, float targetHealth)
	{
       src.ApplyDamage(null, targetHealth, QueuedTextTriggers.Immediate);
       ModalCommandConsole.HideConsole();
	}
	
	/// <summary>
	/// Rejects zero and negative numbers, then writes the mission number straight into
	/// Account.CurrentMission; no server request is made here.
	/// </summary>
	private void SetCurrentMission(string tmp)
	{
	   int value = Convert.ToInt32(tmp);
    
       if(value <= 0)
       {
         UnityEngine.Debug.LogError("COMMAND[SetCurrentMission] : Invalid parameter [" + tmp + "]. Parameter needs to be an <int> greater than 0.");  
         return;
       }
       
       Account.CurrentMission = value;
       ModalCommandConsole.HideConsole();
	   UnityEngine.Debug.Log("SetCurrentMission [" + Account.CurrentMission+ "]");
	}
	
	/// <summary>
	/// Flips the static BattleManager.NoChance flag, so running the command twice restores the
	/// previous setting.
	/// </summary>
	private void NoChance(string tmp)
	{
	   BattleManager.NoChance = !BattleManager.NoChance;
	   ModalCommandConsole.HideConsole();
	   UnityEngine.Debug.Log("No Chance set to [" + BattleManager.NoChance+ "]");
	}
    
    /// <summary>
    /// Registers the authentication, account, server and Facebook commands. "cleardevice" and
    /// "logout" both map to ClearDevData, so logging out wipes the same data.
    /// </summary>
    public void Init_Minotro()
    {
        _commands.Add("showauth", new Command("Displays the current state of the authentication manager", ShowAuth));
        _commands.Add("cleardevice", new Command("Clears all authentication data and device identification from the current device", ClearDevData));
        _commands.Add("logout", new Command("Logs the user out of the current account. Requires game restart.", ClearDevData));
        _commands.Add("showchar", new Command("Displays information about the specified account character", ShowCharacter));
        _commands.Add("sendchest", new Command("Sends a treasure chest object from the server", SendTreasureChest));
        _commands.Add("resetdaily", new Command("Resets the daily check to award a new reward on the next login", ResetDailyReward));
        _commands.Add("clearaccount", new Command("Resets the current account back to its starting defaults", ResetAccountData));
        _commands.Add("cleardatacache", new Command("Deletes all existing bundles from the data cache.", ClearDataCache));
        _commands.Add("startmission", new Command("Starts a specific mission (MissionID Difficulty Char1 Char2 Char3)", StartMission));
        _commands.Add("endallbattles", new Command("Instructs the server to terminate and reset the PvP subsystem - DO NOT USE UNLESS YOU KNOW YOU NEED TO", EndAllBattles));
        _commands.Add("netclose", new Command("Force the network connection to the server to be closed", CloseNetConnection));
        _commands.Add("fblogout", new Command("Log out of Facebook", FBLogout));
        _commands.Add("fbinfo", new Command("Display information about the current Facebook session", FBInfo));
    }

    /// <summary>
    /// Formats the AuthManager account, device, session and application identifiers into one log
    /// entry, together with the display name, the registration flag, the account id and the email.
    /// The argument is ignored.
    /// </summary>
    static void ShowAuth(string msg)
    {
        var output = string.Format("Authentication Client Info: \nAccount Guid: {0}\nDevice Guid: {1}\nSession Guid: {2}\nDisplay Name: {3}\nIs registered: {4}\nApplication Guid: {5}\nAccount ID: {6}\nAccount Email: {7}\n", 
            AuthManager.accountGuid.ToString(),
            AuthManager.deviceGuid.ToString(),
            AuthManager.authSessionGuid.ToString(),
            AuthManager.displayName,
            AuthManager.IsRegistered ? "Yes":"No",
            AuthManager.ApplicationGuid.ToString(),
            AuthManager.accountID,
            AuthManager.accountEmail
            );

        UnityEngine.Debug.Log(output);
    }


    /// <summary>
    /// Calls Unity's Caching.CleanCache to drop cached asset bundles, then covers the screen with a
    /// wait modal asking for a restart.
    /// </summary>
    public static void ClearDataCache(string msg)
    {
        Caching.CleanCache();
        UnityEngine.Debug.LogWarning("Data Cache Cleared.");
        ModalWaitScreen.Show("Data Cache Cleared. Please restart the game.");
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Wipes local identity in this order: AuthManager device data, every PlayerPrefs key (saved to
    /// disk at once), the asset bundle cache, and the Facebook session if one is open. A wait
    /// screen then asks for a restart, since nothing here reloads the game.
    /// </summary>
    public static void ClearDevData(string msg)
    {
        PlayerPrefs.GetString("LastMenu", "MainMenu");
        AuthManager.WipeDevData();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Caching.CleanCache();
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.FB.LogOut();
        }
        UnityEngine.Debug.LogWarning("Authentication and device data has been cleared. Please restart the game.");
        ModalWaitScreen.Show("Authentication and device data has been cleared. Please restart the game.");
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Accepts one character id that the account owns; any other input logs the usage line. For
    /// each owned copy it writes the copy's localized evolution name, level and evolution number,
    /// followed by every evolution defined in metadata for that character with its ability ids. It
    /// ends with the asset bundle id and the file name reported by AssetManager.
    /// </summary>
    public static void ShowCharacter(string msg)
    {
        var characterId = 0;
        // Int32.TryParse tolerates the leading space that SubmitCommand leaves, and the ownership
        // check runs only after a successful parse.
        if (Int32.TryParse(msg, out characterId) && Account.HasCharacter(characterId))
        {
            TorlaNex.MightAndMayhem.Client.Data.Character character = GameMetadata.Characters[characterId];
            var data = Account.GetCharactersById(characterId);

            if (data == null || data.Count == 0)
            {
                return;
            }

            StringBuilder output = new StringBuilder();

            foreach (CharacterData caracter in data)
            {
                var evolution = caracter.GetEvolution();

                output.AppendFormat("\nCharacter ID {0} - {1} lvl {2} evo {3}\n", characterId, Localization.GetString(evolution.NameId), caracter.Level, caracter.Evolution);
                output.AppendLine("Evolutions:");

                // This inner listing covers every evolution in the character's metadata, not only
                // the one this copy has reached, and it is repeated for each owned copy.
                foreach (Evolution e in character.Evolutions.Values)
                {
                    output.AppendFormat("  {0} - {1}\n", e.EvolutionId, Localization.GetString(e.NameId));
                    output.Append("    AbilityIDs: ");
                    foreach (int i in e.AbilityIDs)
                    {
                        output.Append(i.ToString() + " ");
                    }
                    output.AppendLine();
                }
                output.AppendLine();
            }

            var info = AssetManager.GetBundleInfo(character.AssetId);

            output.AppendFormat("AssetBundleID: {0}, Filename {1}\n", character.AssetId, info.Filename);


            UnityEngine.Debug.Log(output.ToString());
        }
        else
        {
            UnityEngine.Debug.LogError("Usage:  ShowCharacter <CharId> - where CharId is the numeric ID for an account character");
        }
    }

    public static void ShowEvolution(string msg)
    { 
    
    }

    public static void ShowAbility(string msg)
    { 
    
    }

    /// <summary>
    /// Asks the server for a chest: "sendchest large 5" requests a LARGE chest at level 5. At most
    /// two tokens are allowed, matching ignores case, "medium" and "normal" both give NORMAL, and a
    /// level that fails to parse falls back to 1. With no arguments, Trim and Split still produce
    /// one empty token, which reaches the default branch and logs the unknown-type error.
    /// </summary>
    public static void SendTreasureChest(string msg)
    {
        // Trimming removes the leading space left by SubmitCommand, so tokens start at index 0
        // here. Repeated spaces between words add empty tokens, which count toward the two-token
        // limit.
        var tokens = msg.Trim().Split(' ');


        // Defaults
        var level = 1;
        var type = ChestTypes.NORMAL;

        if (tokens.Length > 2)
        {
            // Bad format!  Return
            UnityEngine.Debug.LogError("Usage: sendchest [type [level]]\nWhere \"type\" is one of: locked,large,medium,normal,small");
            return;
        }

        if (tokens.Length > 0)
        {
            switch (tokens[0].ToLower())
            {
                case "locked":
                    type = ChestTypes.LOCKED;
                    break;
                case "boss":
                    type = ChestTypes.BOSS;
                    break;
                case "large":
                    type = ChestTypes.LARGE;
                    break;
                case "medium":
                case "normal":
                    type = ChestTypes.NORMAL;
                    break;
                case "small":
                    type = ChestTypes.SMALL;
                    break;
                case "gift":
                    type = ChestTypes.GIFT_CHEST;
                    break;
                default:
                    UnityEngine.Debug.LogError("The specified chest type is unknown. Please use one of: locked, boss, large, medium, normal, small");
                    return;
            }
        }

        if (tokens.Length > 1)
        {
            if (!Int32.TryParse(tokens[1], out level))
            {
                // Set to one if parsing fails
                level = 1;
            }
        }

        UnityEngine.Debug.Log(string.Format("Requesting a {0} chest of level {1}", type.ToString(), level));
        GameOperations.HackSendTreasureChest(type, level);
    }

    /// <summary>
    /// Needs exactly five tokens: mission id, difficulty and three character ids. Each character id
    /// becomes the guid of the first owned copy with that id, and the list is sent along with the
    /// parsed mission and difficulty. A parse failure, or an id with no owned copy, throws inside
    /// the try, and both the exception and the usage line are logged.
    /// </summary>
    public static void StartMission(string msg)
    {
        var tokens = msg.Trim().Split(' ');

        if (tokens.Length != 5)
        {
            UnityEngine.Debug.LogError("Usage: startmission MissionID Difficulty CharID1 CharID2 CharID3 (incorrect param count: " + tokens.Length + ")");
            return;
        }

        try
        {
            List<Guid> chars = new List<Guid>();
            chars.Add(Account.GetCharactersById(Int32.Parse(tokens[2]))[0].CharacterGuid);
            chars.Add(Account.GetCharactersById(Int32.Parse(tokens[3]))[0].CharacterGuid);
            chars.Add(Account.GetCharactersById(Int32.Parse(tokens[4]))[0].CharacterGuid);

            GameOperations.HackStartMission(Int32.Parse(tokens[0]), Int32.Parse(tokens[1]),chars);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogException(ex);
            UnityEngine.Debug.LogError("Usage: startmission MissionID Difficulty CharID1 CharID2 CharID3");
        }
    }

    /// <summary>
    /// Deletes all PlayerPrefs and saves before sending the server reset request, then shows a wait
    /// screen asking for a restart and hides the console.
    /// </summary>
    public void ResetAccountData(string msg)
    {
        PlayerPrefs.GetString("LastMenu", "MainMenu");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        GameOperations.HackResetAcountData();
        UnityEngine.Debug.LogWarning("Account reset request sent to the server. Please close and reload the game.");
        ModalWaitScreen.Show("Account Data Reset. Please close and restart the game.");
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Only sends the PvP reset request and logs a warning; the console stays open.
    /// </summary>
    public void EndAllBattles(string msg)
    {
        GameOperations.HackEndAllBattles();
        UnityEngine.Debug.LogWarning("A request has been sent to the server to reset the PvP subsystem.");
    }

    /// <summary>
    /// Sends the server reset request first, then edits the local account. It clears the completed
    /// dialogues and verified purchase orders and moves the daily gift, daily quest, map chest and
    /// daily reward timestamps to exactly one day before server time. The world event completion is
    /// set to DateTime.MinValue.
    /// </summary>
    public void ResetDailyReward(string msg)
    {
        GameOperations.HackResetDailyReward();
        Account.account.CompletedDialogues.Clear();
        Account.account.VerifiedPurchaseOrders.Clear();
        
        Account.account.LastDailyGiftSent = ServerTime.Now.AddDays(-1);
        Account.account.LastDailyQuest = ServerTime.Now.AddDays(-1);
        Account.account.NextMapChest = ServerTime.Now.AddDays(-1);
        Account.account.LastDailyReward = ServerTime.Now.AddDays(-1);
        Account.account.LastWorldEventCompletion = DateTime.MinValue;
        UnityEngine.Debug.LogWarning("A request has been sent to the server to reset the daily reward timer.");
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Asks NetworkManager to drop the server connection, passing a fixed reason string.
    /// </summary>
    public void CloseNetConnection(string msg)
    {
        NetworkManager.ins.ForceDisconnect("Connection was forcibly closed by Client.");
    }

    /// <summary>
    /// Logs out of Facebook only when a session is open; otherwise it only warns.
    /// </summary>
    public void FBLogout(string msg)
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.FB.LogOut();
        }
        else
        {
            UnityEngine.Debug.LogWarning("You are not currently logged into Facebook");
        }
    }

    /// <summary>
    /// When a session is open, logs the current Facebook access token's user id, token string and
    /// expiry time; otherwise it logs a warning.
    /// </summary>
    public void FBInfo(string msg)
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            UnityEngine.Debug.Log(String.Format("Facebook info \nFacebook ID: {0}\nFacebook Token: {1}\nFacebook Token Expiration: {2}\n",
                Facebook.Unity.AccessToken.CurrentAccessToken.UserId,
                Facebook.Unity.AccessToken.CurrentAccessToken.TokenString,
                Facebook.Unity.AccessToken.CurrentAccessToken.ExpirationTime));
        }
        else
        {
            UnityEngine.Debug.LogWarning("You are not currently logged into Facebook");
        }
    }
	
	/// <summary>
	/// Registers the economy, content, simulation, alliance, tutorial and localization commands.
	/// "acc", "aic" and "rct" are second keys bound to the same handlers as their long forms.
	/// </summary>
	public void Init_Mitefen()
	{
		_commands.Add("settrophies", new Command("Sets the number of Trophies on the users Account.\n     <int> - Number of Trophies", SetTrophies));
		_commands.Add("addgold", new Command("Adds a defined number of Gold to the users Account.\n     <int> - Number of Gold to add", AddGold));
		_commands.Add("addorbs", new Command("Adds a defined number of Orbs to the users Account.\n     <int> - Number of Orbs to add", AddOrbs));
		_commands.Add("addgems", new Command("Adds a defined number of Gems to the users Account.\n     <int> - Number of Gems to add", AddGems));
		_commands.Add("adddust", new Command("Adds a defined number of Dust to the users Account.\n     <int> - Number of Dust to add", AddDust));
		_commands.Add("addtokens", new Command("Adds a defined number of Tokens to the users Account.\n     <int> - Number of Tokens to add", AddTokens));
        
		_commands.Add("addcharacter", new Command("Adds a new Character to the users Barracks of the defined ID if the user has space.\n     <int> - The ID of the Character to add.\n     <int> - Evolution Number (Default to Character Base Evo)\n     <int> - Level Number (Defaults to CharacterStartingLevel)", AddCharacter));

		_commands.Add("addallcharacters", new Command("Adds one of each playable Character to the users Barracks.", AddAllCharacters));
		_commands.Add("listcharacters", new Command("Lists all Characters by name and Id.", ListCharacters));

		_commands.Add("additem", new Command("Adds the specified Item to the users Account.", AddItem));
		_commands.Add("addallitems", new Command("Adds all available Items to the users Account.", AddAllItems));
		_commands.Add("listitems", new Command("Lists all Items by name and Id.", ListItems));

		_commands.Add("addbattleboost", new Command("Adds the specified Battle Boost to the users Account.", AddBattleBoost));
		_commands.Add("addallbattleboosts", new Command("Adds all available Battle Boosts to the users Account.", AddAllBattleBoosts));
		_commands.Add("listbattleboosts", new Command("Lists all Battle Boosts by name and Id.", ListBattleBoosts));

		_commands.Add("addbattleflag", new Command("Adds the specified Battle Flag to the users Account.", AddBattleFlag));
		_commands.Add("addallbattleflags", new Command("Adds all available Battle Flags to the users Account.", AddAllBattleFlags));
		_commands.Add("listbattleflags", new Command("Lists all Battle Flags by name and Id.", ListBattleFlags));
        
        _commands.Add("addcharactercrate", new Command("Sends a chest containing the desired character crate type.\n     <string> - The type of crate: Standard(1), Premium(2), Elite(3)", AddCharacterCrate));
        _commands.Add("acc", new Command("Shorthand for AddCharacterCrate.\n     <string> - The type of crate: Standard(1), Premium(2), Elite(3)", AddCharacterCrate));
        _commands.Add("additemcrate", new Command("Sends a chest containing the desired item crate type.\n     <string> - The type of crate: Standard(1), Premium(2)", AddItemCrate));
        _commands.Add("aic", new Command("Shorthand for AddItemCrate.\n     <string> - The type of crate: Standard(1), Premium(2)", AddItemCrate));

		_commands.Add("debugmissions", new Command("Unlocks all Missions on the client only.", DebugMissions));
		_commands.Add("disabletutorials", new Command("Disables all tutorial popups.", DisableTutorials));

		_commands.Add("simulatechatmessage", new Command("Simulates a chat message received from the server.", SimulateLocalChatMessage));
		_commands.Add("simulateprivatemessage", new Command("Simulates a private message received from the server.", SimulatePrivateMessage));
		
		_commands.Add("simchest", new Command("Simulates receiving a reward chest.\n     <string> - The type of chest (Locked, Large, Medium, Small)", SimulateChest));
        _commands.Add("simtutorial", new Command("Sets all account values to starting game values and initializes the Tutorial. Client Only.", SimTutorial));
        _commands.Add("setalllevels", new Command("Sets the level of all characters in your barracks to the desired level.\n     <int> - The desired level.", SetAllLevels));
        _commands.Add("profiledump", new Command("Dumps all profile data to the console.", ProfileDump));
		_commands.Add("showdialogue", new Command("Plays the specified dialogue sequence.", ShowDialogue));
        _commands.Add("systeminfo", new Command("Shows detailed information about the current device.", ShowDeviceInfo));
        _commands.Add("sandbox", new Command("Loads a sandbox menu for generating custom battle scenarios.", LoadSandboxMenu));	
        _commands.Add("unlocknextmission", new Command("Simulates unlocking the next mission on the client.", UnlockNextMission));

        _commands.Add("encodefriend", new Command("Converts an AccountRefId into a friend Code.", EncodeFriend));
        _commands.Add("decodefriend", new Command("Converts a friend Code into an AccountRefId.", DecodeFriend));
		
        _commands.Add("calctrophies", new Command("Calculates the Trophy Adjustments for a Winner and Loser with the given number of trophies.\n     <int> - Winner Trophy count\n     <int> - Loser Trophy count", SimulateTrophyCalc));
        _commands.Add("debugtime", new Command("Logs the local Utc time and the server Utc time on the client and on the server.", DebugTime));
        _commands.Add("enterdraft", new Command("Enters the Elite Tournament Menu.", EnterDraft));
        _commands.Add("resetdraft", new Command("Resets the Elite Tournament.", ResetDraft));
        _commands.Add("submiterrorlog", new Command("Submits a fake error log to the server.", SubmitErrorLog));
	    _commands.Add("showmenu", new Command("Displays the specified menu.\n     <string> - The menu to display. (Case sensitive)", ShowMenu));

        _commands.Add("createalliance", new Command("Requests the server create a new alliance with the specified name and the users account as the alliance leader.\n     <string> - The name of the new alliance.", CreateAlliance));
        _commands.Add("joinalliancebyid", new Command("Requests the server add the user's acount as a member of the specified alliance id.\n     <int> - The alliance ID.", JoinAllianceById));
        _commands.Add("leavealliance", new Command("Requests the server remove the user from its alliance if possible and wipe all references to it on the account.", LeaveAlliance));
        _commands.Add("disbandalliance", new Command("Requests the server an disband an alliance if possible.\n     <int> - The alliance ID.", DisbandAllianceById));
        _commands.Add("disbandallalliances", new Command("Requests the server an disband all existing alliances.", DisbandAllAlliances));
        _commands.Add("listalliances", new Command("Requests the server return a list of all alliances.", ListAlliances));
        _commands.Add("endallianceraid", new Command("Requests the server immediately end the active alliance raid.", EndAllianceRaid));
        _commands.Add("finishcampaign", new Command("Autocompletes the Campaign and upgrades the user to the next difficulty level.", FinishCampaign));

        _commands.Add("loadtutorial", new Command("Loads the requested Tutorial Module.\n     <int> - The Module ID.", LoadTutorialModule));
        _commands.Add("resetcontextualtutorials", new Command("Resets all contextual tutorials.", ResetContextualTutorials));
        _commands.Add("rct", new Command("Shorthand for Reset Contextual Tutorials.", ResetContextualTutorials));

        _commands.Add("seteventmultiplier", new Command("Sets the World Event kill count on the client (not the server) for testing.\n     <int> - Kill Count", SetEventMultiplier));
        _commands.Add("sellallitems", new Command("Sells all items in the workshop for Dust.", SellAllItems));

        _commands.Add("scu", new Command("Shows a character unlocked modal for the supplied character ID's.\n     <int[]> - List of Character Id's (comma delineated).", ShowCharacterUnlock));
        _commands.Add("icu", new Command("Shows an unlock character modal for the supplied character ID.\n     <int> - Character Id", ShowUnlockCharacter));
        _commands.Add("ncm", new Command("Shows a new enemy modal for the supplied character ID.\n     <int> - Character Id\n     <int> - Evolution Number (Default 1)", ShowNewEnemyModal));

        _commands.Add("setlanguage", new Command("Sets the active Language by Id\n     <int> - Language Id", SetLanguage));
        _commands.Add("listlanguages", new Command("List all available Languages and their Ids", ListLanguages));
	}

    /// <summary>
    /// Casts the parsed number to CharacterCrateTypes and asks the server for that crate, so "acc
    /// 2" requests value 2. The cast accepts any int, whether or not the enum names it.
    /// </summary>
    private void AddCharacterCrate(string msg)
    {
        GameOperations.HackSendCharacterCrate((CharacterCrateTypes)Convert.ToInt32(msg));
    }

    /// <summary>
    /// Same as AddCharacterCrate, but casts the number to ItemCrateTypes and sends an item crate
    /// request.
    /// </summary>
    private void AddItemCrate(string msg)
    {
        GameOperations.HackSendItemCrate((ItemCrateTypes)Convert.ToInt32(msg));
    }

    /// <summary>
    /// Passes the parsed id straight to Localization.SetLanguage.
    /// </summary>
    private void SetLanguage(string msg)
    {
        Localization.SetLanguage(Convert.ToInt32(msg));
    }

    /// <summary>
    /// Builds one framed log entry listing every language in GameMetadata.Languages as [Id] Name.
    /// </summary>
    private void ListLanguages(string msg)
    {
        var output = new StringBuilder("\n\n***********************************************************************************************\n\n");
        output.Append("List of all Languages by name and id:\n\n");
        foreach (var language in GameMetadata.Languages.Values)
        {
            output.AppendFormat("[{0}] {1}\n", language.Id, language.Name);
        }
        output.Append("\n***********************************************************************************************\n");
        UnityEngine.Debug.Log(output.ToString());
    }

    /// <summary>
    /// Expects a character id and an optional evolution number: "ncm 12 3" splits into ["", "12",
    /// "3"], giving id 12 and evolution 3. The evolution is read only when there are exactly three
    /// tokens; otherwise it stays 1. An unknown id logs an error before any modal opens.
    /// </summary>
    private void ShowNewEnemyModal(string msg)
    {
        var tokens = msg.Split(' ');
        var characterId = Convert.ToInt32(tokens[1]);
        var evolutionNum = 1;

        if (tokens.Length == 3)
        {
            evolutionNum = Convert.ToInt32(tokens[2]);
        }

        if (!GameMetadata.Characters.ContainsKey(characterId))
        {
            UnityEngine.Debug.LogErrorFormat("Invalid Character Id [{0}]", msg);
            return;
        }

        ModalNewEnemy.Show(characterId, evolutionNum, null);
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Opens the unlock modal for a known character id with a new CharacterData(id, 1, 1) and fixed
    /// texts, using the localized strings from GetName(1) and GetFlavor(1). Nothing is added to the
    /// account.
    /// </summary>
    private void ShowUnlockCharacter(string msg)
    {
        var characterId = Convert.ToInt32(msg);
        if (!GameMetadata.Characters.ContainsKey(characterId))
        {
            UnityEngine.Debug.LogErrorFormat("Invalid Character Id [{0}]", msg);
            return;
        }

        var character = GameMetadata.Characters[characterId];
        var c = new CharacterData(characterId, 1, 1);
        ModalUnlockCharacter.Show(c, "Test Modal", Localization.GetString(character.GetName(1)), 
            Localization.GetString(character.GetFlavor(1)), "This is a fake modal...", 
            Localization.GetString(4), "0", CurrencyTypes.Gems, false);
        
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Sends one sell request for each item guid in the account's item list and logs completion as
    /// soon as the requests are issued, without waiting for replies. A null list returns quietly.
    /// </summary>
    private void SellAllItems(string msg)
    {
        if (Account.account.ITems == null)
        {
            return;
        }

        foreach (var item in Account.account.ITems)
        {
            GameOperations.RequestSellItem(item.ItemGuid);
        }
        UnityEngine.Debug.Log("All items sold.");
    }

    /// <summary>
    /// Writes the parsed count to the account's EventMultiplier field; no server call is made here.
    /// </summary>
    private void SetEventMultiplier(string msg)
    {
        var i = Convert.ToInt32(msg);
        
        Account.account.EventMultiplier = i;

        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Parses a comma-separated id list. "scu 3,5," arrives as " 3,5," and yields [3, 5]: empty
    /// pieces are skipped and Convert.ToInt32 accepts the leading space. The whole list goes to a
    /// single ModalUnlockedCharacters.Show call.
    /// </summary>
    private void ShowCharacterUnlock(string msg)
    {
        var charIds = new List<int>();
        var tokens = msg.Split(',');

        foreach (var rawId in tokens)
        {
            if (rawId.Length == 0)
            {
                continue;
            }
            charIds.Add(Convert.ToInt32(rawId));
        }
        ModalUnlockedCharacters.Show(charIds);
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Loads the tutorial module with the parsed id, then closes the console.
    /// </summary>
    private void LoadTutorialModule(string msg)
    {
        var moduleId = Convert.ToInt32(msg);
        Tutorial.LoadModule(moduleId);
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Resets the contextual tutorials through Account and also empties the account's
    /// CampaignChests list before closing the console.
    /// </summary>
    private void ResetContextualTutorials(string msg)
    {
        Account.ResetContextualTutorials();
        Account.account.CampaignChests.Clear();
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Sends the text after the command name, leading space included, as the new alliance name.
    /// </summary>
    private void CreateAlliance(string msg)
    {
        GameOperations.HackCreateAlliance(msg);
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Passes the text after the command name to the server as the list filter; with no argument
    /// that is an empty string.
    /// </summary>
    private void ListAlliances(string msg)
    {
        string name = msg;
        if (msg.Length == 0)
        {
            name = string.Empty; 
        }
        GameOperations.HackListAlliances(name);
        ModalCommandConsole.HideConsole();
    }

    private void JoinAllianceByName(string msg)
    {
        GameOperations.HackJoinAllianceByName(msg);
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Converts the argument to an alliance id and sends the join request.
    /// </summary>
    private void JoinAllianceById(string msg)
    {
        var id = Convert.ToInt32(msg);
        GameOperations.HackJoinAllianceById(id);
        ModalCommandConsole.HideConsole();
    }

    /// <summary>
    /// Sends the leave request. The log line is written right away, not after a server reply.
    /// </summary>
    private void LeaveAlliance(string msg)
    {
        GameOperations.HackLeaveAlliance();
        UnityEngine.Debug.Log("Alliance data for account was cleared.");
    }

    /// <summary>
    /// Converts the argument to an alliance id and sends the disband request, without closing the
    /// console.
    /// </summary>
    private void DisbandAllianceById(string msg)
    {
        var id = Convert.ToInt32(msg);
        GameOperations.HackDisbandAllianceById(id);
    }

    private void DisbandAllAlliances(string msg)
    {
        GameOperations.HackDisbandAllAlliances();
    }

    private void EndAllianceRaid(string msg)
    {
        GameOperations.HackEndAllianceRaid();
    }

    /// <summary>
    /// Raises the local campaign difficulty one step, up to a ceiling of 3. It then clears the
    /// completed mission list and notifies the server. At difficulty 3 it only logs a warning.
    /// </summary>
    private void FinishCampaign(string msg)
    {
        if (Account.account.CampaignDifficulty < 3)
        {
            Account.account.CampaignDifficulty++;
            Account.account.CampaignMissions.Clear();
            GameOperations.HackFinishCampaign();
        }
        else
        {
            UnityEngine.Debug.LogWarningFormat("Campaign has already been completed on max difficulty.");
        }
    }

    /// <summary>
    /// Trims the argument and passes it to UI_Menu.Display as the menu name; the help text marks
    /// the name as case sensitive.
    /// </summary>
    private void ShowMenu(string msg)
    {
        UI_Menu.Display(msg.Trim());
    }

    /// <summary>
    /// Fills a ClientErrorLogModel with the current account, application and device guids, a fixed
    /// message and stack trace, and the server time, then submits it through
    /// GameOperations.LogClientError.
    /// </summary>
    private void SubmitErrorLog(string msg)
    {
        ClientErrorLogModel errorLog = new ClientErrorLogModel();
        errorLog.AccountGuid = Account.AccountGuid;
        errorLog.ApplicationGuid = AuthManager.ApplicationGuid;
        errorLog.DeviceGuid = AuthManager.deviceGuid;
        errorLog.ErrorMessage = "Test Message";
        errorLog.StackTrace = "Sample Stack Trace";
        errorLog.TimeStamp = ServerTime.Now;
        UnityEngine.Debug.Log("Submitting Test Error Log to server.");
        GameOperations.LogClientError(errorLog);
    }

    private void EnterDraft(string msg)
    {
        DraftBattleMenu.Show();
    }

    /// <summary>
    /// Deletes each of the profile items ETD_T1 through ETD_T8 that exists and replaces the local
    /// EliteTournamentData with a new default object. It then asks the server to reset its copy.
    /// </summary>
    private void ResetDraft(string msg)
    {
        if (Account.HasProfileItem("ETD_T1"))
        {
            Account.DeleteProfileItem("ETD_T1");
        }
        if (Account.HasProfileItem("ETD_T2"))
        {
            Account.DeleteProfileItem("ETD_T2");
        }
        if (Account.HasProfileItem("ETD_T3"))
        {
            Account.DeleteProfileItem("ETD_T3");
        }
        if (Account.HasProfileItem("ETD_T4"))
        {
            Account.DeleteProfileItem("ETD_T4");
        }
        if (Account.HasProfileItem("ETD_T5"))
        {
            Account.DeleteProfileItem("ETD_T5");
        }
        if (Account.HasProfileItem("ETD_T6"))
        {
            Account.DeleteProfileItem("ETD_T6");
        }
        if (Account.HasProfileItem("ETD_T7"))
        {
            Account.DeleteProfileItem("ETD_T7");
        }
        if (Account.HasProfileItem("ETD_T8"))
        {
            Account.DeleteProfileItem("ETD_T8");
        }

        Account.account.EliteTournamentData = new EliteTournamentData();

        GameOperations.HackResetDraft();
    }

    /// <summary>
    /// Logs local UTC against server time (ticks, readable dates and Account.ServerTimeOffset),
    /// along with the world event count and durations and the current event's title, team, start,
    /// end, elapsed time and active flag. It then asks the server for its own time report. Format
    /// argument 5 is an empty string that the format text never references, which keeps the later
    /// indices in place. GameMetadata.WorldEvents must contain CurrentWorldEventId, or the indexer
    /// throws before anything is logged.
    /// </summary>
    private void DebugTime(string msg)
    {
        UnityEngine.Debug.Log(string.Format("Server Time Info:\r\n\r\n" +
            "        DateTime.UtcNow.Ticks: {0}\r\n" +
            "        ServerTime.Now.Ticks: {1}\r\n\r\n" +
            "        DateTime.UtcNow: {2}\r\n" +
            "        ServerTime.Now: {3}\r\n\r\n" +
            "        ServerTime.Offset: {4}\r\n\r\n" +
            "Server Event Info:\r\n\r\n" +
            "        World Events: {6}\r\n" +
            "        World Event Duration: {7}\r\n" +
            "        World Event Reset Timer: {8}\r\n" +
            "        Current World Event: {9}\r\n" +
            "        Current World Event Characters: {14}\r\n" +
            "        Current World Event Start: {10}\r\n" +
            "        Current World Event End: {11}\r\n" +
            "        Current World Event Time Lapsed: {12}\r\n" +
            "        Current World Event Active: {13}",
            DateTime.UtcNow.Ticks,
            ServerTime.Now.Ticks,
            string.Format("{0} {1}", DateTime.UtcNow.ToLongDateString(), DateTime.UtcNow.ToLongTimeString()),
            string.Format("{0} {1}", ServerTime.Now.ToLongDateString(), ServerTime.Now.ToLongTimeString()),
            Account.ServerTimeOffset,
            string.Empty,
            GameMetadata.WorldEvents.Count,
            DataUtils.TimeSpanToString(GameMetadata.WorldEventDuration),
            DataUtils.TimeSpanToString(GameMetadata.WorldEventDowntimeDuration),
            GameMetadata.CurrentWorldEventId.ToString() + " : " + Localization.GetString(GameMetadata.WorldEvents[GameMetadata.CurrentWorldEventId].TitleId),
            GameMetadata.CurrentWorldEventStart.ToShortDateString() + " " + GameMetadata.CurrentWorldEventStart.ToShortTimeString(),
            GameMetadata.CurrentWorldEventEnd.ToShortDateString() + " " + GameMetadata.CurrentWorldEventEnd.ToShortTimeString(),
            DataUtils.TimeSpanToString(GameMetadata.CurrentWorldEventTimeLapsed),
            GameMetadata.CurrentWorldEventActive.ToString(),
            string.Join(", ", GameMetadata.WorldEvents[GameMetadata.CurrentWorldEventId].EventTeamCharacters.Select(id => string.Format("\n\t\t[{0}] {1}", id, Localization.GetString(GameMetadata.Characters[id].GetEvolution(1).NameId))).ToArray())
            )
        );
        GameOperations.RequestDebugTime();
    }

    /// <summary>
    /// Converts the parsed account id with FriendCodes.Encode and logs both values.
    /// </summary>
    private void EncodeFriend(string msg)
    {
        var accountId = Convert.ToInt32(msg);
        UnityEngine.Debug.Log("AccountId [" + msg + "] >> Friend Code [" + FriendCodes.Encode(accountId) + "]");
    }

    /// <summary>
    /// Any exception from FriendCodes.Decode is reported as an invalid code. The text decoded is
    /// the raw argument, leading space included.
    /// </summary>
    private void DecodeFriend(string msg)
    {
        var accountId = 0;

        try
        {
            accountId = FriendCodes.Decode(msg);
            UnityEngine.Debug.Log(string.Format("Friend Code [{0}] >> AccountId [{1}]", msg, accountId.ToString()));
        }
        catch
        {
            UnityEngine.Debug.Log("Friend Code Invalid");
        }
    }

	/// <summary>
	/// Rejects only zero; negative numbers pass the check and are sent to the server unchanged.
	/// </summary>
	private void SetTrophies(string msg)
	{
		// Validate Number
		int value = Convert.ToInt32(msg);
		if (value == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[AddTrophies] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		
		GameOperations.HackSetTrophies(value);
		ModalCommandConsole.HideConsole();
		UnityEngine.Debug.Log("[HACK] Set " + value + " Trophies to your Account.");
	}
	
	/// <summary>
	/// The five currency commands from here on share one pattern: parse, reject only zero, send the
	/// server request, hide the console, log. A negative amount passes the check and is sent as is.
	/// </summary>
	private void AddGold(string msg)
	{
		// Validate Number
		int value = Convert.ToInt32(msg);
		if (value == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[AddGold] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		
		GameOperations.HackAddGold(value);
		ModalCommandConsole.HideConsole();
		UnityEngine.Debug.Log("[HACK] Server request sent to add " + value + " Gold to your Account.");
	}
	
	private void AddOrbs(string msg)
	{
		// Validate Number
		int value = Convert.ToInt32(msg);
		if (value == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[AddOrbs] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		
		GameOperations.HackAddOrbs(value);
		ModalCommandConsole.HideConsole();
		UnityEngine.Debug.Log("[HACK] Server request send to add " + value + " Orbs to your Account.");
	}
	
	private void AddGems(string msg)
	{
		// Validate Number
		int value = Convert.ToInt32(msg);
		if (value == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[AddGems] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		
		GameOperations.HackAddGems(value);
		ModalCommandConsole.HideConsole();
		UnityEngine.Debug.Log("[HACK] Server request sent to add " + value + " Gems to your Account.");
	}
	
	private void AddDust(string msg)
	{
		// Validate Number
		int value = Convert.ToInt32(msg);
		if (value == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[AddGems] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		
		GameOperations.HackAddDust(value);
		ModalCommandConsole.HideConsole();
		UnityEngine.Debug.Log("[HACK] Server request sent to add " + value + " Crafting Dust to your Account.");
	}

	private void AddTokens(string msg)
	{
		// Validate Number
		int value = Convert.ToInt32(msg);
		if (value == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[AddGems] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		
		GameOperations.HackAddTokens(value);
		ModalCommandConsole.HideConsole();
		UnityEngine.Debug.Log("[HACK] Server request sent to add " + value + " Event Tokens to your Account.");
	}
	
	/// <summary>
	/// Reads a character id and an optional level and evolution: "addcharacter 7 20 2" splits into
	/// ["", "7", "20", "2"], giving id 7, level 20 and evolution 2. Missing values default to level
	/// 1 and evolution 0. An id not in GameMetadata.Characters logs an error and sends no request.
	/// </summary>
	private void AddCharacter(string msg)
	{
		string[] arr = msg.Split(' ');
		int characterID = Convert.ToInt32(arr[1]);
		int level = 1;
		int evolutionNum = 0;
        
		if (arr.Length >= 3)
		{
		    level = Convert.ToInt32(arr[2]);
		}
		if (arr.Length >= 4)
		{
		    evolutionNum = Convert.ToInt32(arr[3]);
		}
		
		if (!GameMetadata.Characters.ContainsKey(characterID))
		{
			UnityEngine.Debug.LogErrorFormat("Invalid Character Id [{0}]", msg);
			return;
		}

			GameOperations.HackAddCharacter(characterID, level, evolutionNum);
            ModalCommandConsole.HideConsole();
	}
	
	/// <summary>
	/// Logs the result before sending the request, so the message appears whatever the server
	/// answers.
	/// </summary>
	private void AddAllCharacters(string msg)
	{
		UnityEngine.Debug.Log("[HACK] Added All Characters to Barracks.");
		GameOperations.HackAddAllCharacters();
	}

	/// <summary>
	/// Zero is rejected with an error, while a nonzero id missing from GameMetadata.Items returns
	/// without any message. Only a known id is logged by its localized name and sent to the server.
	/// </summary>
	private void AddItem(string msg)
	{
		// Validate ID
		int id = Convert.ToInt32(msg);
		if (id == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[AddCharacter] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		
		if (!GameMetadata.Items.ContainsKey(id))
		{
			return;
		}
		
		UnityEngine.Debug.Log("[HACK] Added Item [" + Localization.GetString(GameMetadata.Items[id].NameId) + "] to Workshop.");
		GameOperations.HackAddItem(id);
	}

	private void AddAllItems(string msg)
	{
		UnityEngine.Debug.Log("[HACK] Added All Available Items to Workshop.");
		GameOperations.HackAddAllItems();
	}

	private void ListItems(string msg)
	{
		string output = "\n\n***********************************************************************************************\n\n";
		output += "List of all Items by name and id:\n\n";
		foreach(Item item in GameMetadata.Items.Values)
		{	
			output += "[" + item.ID + "] " + Localization.GetString(item.NameId) + "\n";
		}			
		output += "\n***********************************************************************************************\n";
		UnityEngine.Debug.Log(output);
	}

	/// <summary>
	/// Same checks as AddItem, but the boost is first added to the local account with a count of 1
	/// and only then requested from the server.
	/// </summary>
	private void AddBattleBoost(string msg)
	{
		// Validate ID
		int id = Convert.ToInt32(msg);
		if (id == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[AddCharacter] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		
		if (!GameMetadata.BattleBoosts.ContainsKey(id))
		{
			return;
		}
		
		Account.AddBattleBoost(id, 1);
		UnityEngine.Debug.Log("[HACK] Added Battle Boost [" + Localization.GetString(GameMetadata.BattleBoosts[id].NameId) + "] to Account.");

		GameOperations.HackAddBattleBoost(id);
	}

	/// <summary>
	/// Adds one of every boost in metadata to the local account, then sends a single server request
	/// covering all of them.
	/// </summary>
	private void AddAllBattleBoosts(string msg)
	{
		foreach (int boostId in GameMetadata.BattleBoosts.Keys)
		{
			Account.AddBattleBoost(boostId, 1);
		}

		UnityEngine.Debug.Log("[HACK] Added All Available Battle Boosts to Account.");
		GameOperations.HackAddAllBattleBoosts();
	}

	private void ListBattleBoosts(string msg)
	{
		string output = "\n\n***********************************************************************************************\n\n";
		output += "List of all Battle Boosts by name and id:\n\n";
		foreach(BattleBoost boost in GameMetadata.BattleBoosts.Values)
		{	
			output += "[" + boost.ID + "] " + Localization.GetString(boost.NameId) + "\n";
		}			
		output += "\n***********************************************************************************************\n";
		UnityEngine.Debug.Log(output);
	}

	/// <summary>
	/// Same checks as AddBattleBoost; the flag is added to the local account and then requested
	/// from the server.
	/// </summary>
	private void AddBattleFlag(string msg)
	{
		// Validate ID
		int id = Convert.ToInt32(msg);
		if (id == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[AddCharacter] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		
		if (!GameMetadata.BattleFlags.ContainsKey(id))
		{
			return;
		}

		Account.AddBattleFlag(id);

		UnityEngine.Debug.Log("[HACK] Added Battle Flag [" + Localization.GetString(GameMetadata.BattleFlags[id].NameId) + "] to Account.");
		GameOperations.HackAddBattleFlag(id);
	}

	/// <summary>
	/// Adds every metadata flag to the local account, then sends a single server request for all of
	/// them.
	/// </summary>
	private void AddAllBattleFlags(string msg)
	{
		foreach (int flagId in GameMetadata.BattleFlags.Keys)
		{
			Account.AddBattleFlag(flagId);
		}
		UnityEngine.Debug.Log("[HACK] Added All Available Battle Flags to Account.");
		GameOperations.HackAddAllBattleFlags();
	}

	private void ListBattleFlags(string msg)
	{
		string output = "\n\n***********************************************************************************************\n\n";
		output += "List of all Battle Flags by name and id:\n\n";
		foreach(BattleFlag flag in GameMetadata.BattleFlags.Values)
		{	
			output += "[" + flag.BattleFlagID + "] " + Localization.GetString(flag.NameId) + "\n";
		}			
		output += "\n***********************************************************************************************\n";
		UnityEngine.Debug.Log(output);
	}

	/// <summary>
	/// Adds every metadata mission id that is not already in CampaignMissions. The Contains check
	/// keeps the list free of duplicates when the command runs more than once.
	/// </summary>
	private void DebugMissions(string msg)
	{
		foreach (var mission in GameMetadata.Missions.Values)
		{
			if (!Account.account.CampaignMissions.Contains(mission.ID))
			{
				Account.account.CampaignMissions.Add(mission.ID);
			}
		}
		UnityEngine.Debug.Log("Debug Missions Enabled. This change is client side only and " +
		"will allow you to test missions but the results will not be persisted by the server.");
	}

	private void DisableTutorials(string msg)
	{
	}

	private void SimulateLocalChatMessage(string msg)
	{
		// Feeds a fabricated System chat message into the account's receive path with room 0,
		// source -1, the account's own display name and the current language. The message body
		// keeps the leading space from the console line.
		Account.SimulateLocalChatMessageReceived(new ChatMessage()
		{
			Message = msg,
			MessageId = sim_msg_id++,
			MessageLanguageId = Localization.CurrentLanguage,
			MessageType = ChatMessageTypes.System,
			RoomId = 0,
			SourceId = -1,
			SourceName = Account.DisplayName,
			SourceNameLanguageId =
			Account.DisplayNameLanguageId,
			Timestamp = ServerTime.Now
		});
		ModalCommandConsole.HideConsole();
	}
	
	private void SimulatePrivateMessage(string msg)
	{
		// Builds a private message the same way, with an empty MessageId, source -1 and the
		// account's own display name, and passes it to the account's receive path.
		Account.SimulatePrivateMessageReceived(new GameMessage()
		{
			Message = msg,
			MessageId = string.Empty,
			MessageLanguageId = Localization.CurrentLanguage,
			SourceId = -1,
			SourceName = Account.DisplayName,
			SourceNameLanguageId =
			Account.DisplayNameLanguageId,
			Timestamp = ServerTime.Now,
		});
		
		ModalCommandConsole.HideConsole();
	}
	
	/// <summary>
	/// Removes every space, so " large" becomes "large", and then matches only lowercase names, so
	/// "Large" logs the error. The chest level is PlayerLevel / 2 with integer division: player
	/// level 7 requests level 3, and level 1 requests level 0.
	/// </summary>
	private void SimulateChest(string msg)
	{
		string m = msg.Replace(" ", string.Empty);   
		switch (m)
		{
			case "locked":
				GameOperations.HackSendTreasureChest(ChestTypes.LOCKED, (Account.account.PlayerLevel / 2));
				ModalCommandConsole.HideConsole();
				break;

			case "boss":
				GameOperations.HackSendTreasureChest(ChestTypes.BOSS, (Account.account.PlayerLevel / 2));
				ModalCommandConsole.HideConsole();
				break;

			case "large":
				GameOperations.HackSendTreasureChest(ChestTypes.LARGE, (Account.account.PlayerLevel / 2));
				ModalCommandConsole.HideConsole();

				break;

			case "medium":
				GameOperations.HackSendTreasureChest(ChestTypes.NORMAL, (Account.account.PlayerLevel / 2));
				ModalCommandConsole.HideConsole();

				break;

			case "normal":
				GameOperations.HackSendTreasureChest(ChestTypes.NORMAL, (Account.account.PlayerLevel / 2));
				ModalCommandConsole.HideConsole();
				break;

			case "small":
				GameOperations.HackSendTreasureChest(ChestTypes.SMALL, (Account.account.PlayerLevel / 2));
				ModalCommandConsole.HideConsole();
				break;

			default:
				UnityEngine.Debug.LogError("COMMAND[SimulateChest] : Invalid parameter [" + msg + "]. Requires a <string> - The type of chest (Locked, Large, Medium, Small).");	
				return;
		}
		
		
	}

    /// <summary>
    /// Puts the local account back to starting values (level 1, 0 orbs, 100 gold, 100 gems), sets
    /// four PlayerPrefs keys to "1" and empties the barracks. Nothing is sent to the server.
    /// </summary>
    private void SimTutorial(string msg)
    {
        Account.account.PlayerLevel = 1;
        Account.Orbs = 0;
        Account.Gold = 100;
        Account.Gems = 100;
        
        PlayerPrefs.SetString("s_ga", "1");
        PlayerPrefs.SetString("s_ma", "1");
        PlayerPrefs.SetString("s_mu", "1");
        PlayerPrefs.SetString("s_fx", "1");
		
        Account.account.CHaracters.Clear();
    }
	
	/// <summary>
	/// Rejects zero. Any other value, negatives included, becomes the level of every owned
	/// character, whose Boost is reset to 0 and CompletionTime set to the current server time. The
	/// change is local only.
	/// </summary>
	private void SetAllLevels(string msg)
	{
		int level = Convert.ToInt32(msg);
		if (level == 0)
		{
			UnityEngine.Debug.LogError("COMMAND[SetAllLevels] : Invalid parameter [" + msg + "]. Requires an <int> other than 0.");	
			return;
		}
		foreach (CharacterData data in Account.account.CHaracters)
		{
			data.Level = level;
            data.Boost = 0;
			data.CompletionTime = ServerTime.Now;
		}
		
		UnityEngine.Debug.Log("[HACK] Set all Character levels in Barracks to [" + level + "].");
	}
	
	private void ProfileDump(string msg)
	{
		Account.ProfileDump();
	}

	/// <summary>
	/// Hides the console before showing the sandbox menu.
	/// </summary>
	private void LoadSandboxMenu(string msg)
	{
		ModalCommandConsole.HideConsole();
		SandboxMenu.Show();
	}

	/// <summary>
	/// Only logs a warning pointing to debugmissions; no state changes.
	/// </summary>
	private void UnlockNextMission(string msg)
	{
        UnityEngine.Debug.LogWarning("UnlockNextMission: This command has been deprecated and is no longer valid. Use command 'debugmissions' instead.");
	}

	/// <summary>
	/// The console is hidden before parsing, so a bad id throws after the console has already
	/// closed.
	/// </summary>
	private void ShowDialogue(string msg)
	{
		ModalCommandConsole.HideConsole();

        int dialogueId = Convert.ToInt32(msg);
        Account.ForceShowDialogue(dialogueId);
	}

	/// <summary>
	/// Plays a fixed scripted exchange through ModalCharacterDialogue. Alignment alternates between
	/// LEFT and RIGHT on each entry, starting with LEFT, whoever is speaking.
	/// </summary>
	private void PlaySitcom(string msg)
	{
		ModalCommandConsole.HideConsole();

		ModalCharacterDialogue.Show(new CharacterDialogue[]{
			new CharacterDialogue(DialogueCharacters.Lord_Bot, new string []{
				"Welcome to Lord Bot's Pimpin' Party 2013!"
			}, Alignment.LEFT),
			
			new CharacterDialogue(DialogueCharacters.Big_Chief, new string[]{
				"Yea.. yea..", 
				"Where's the beer?"
			}, Alignment.RIGHT),
						
			new CharacterDialogue(DialogueCharacters.Banditron, new string []{
				"Hey fat ass!"
			}, Alignment.LEFT),
			
			new CharacterDialogue(DialogueCharacters.Big_Chief, new string[]{
				"What...?"
			}, Alignment.RIGHT),
						
			new CharacterDialogue(DialogueCharacters.Banditron, new string []{
				"You want a piece of this?"
			}, Alignment.LEFT),
									
			new CharacterDialogue(DialogueCharacters.Big_Chief, new string[]{
				"You pathetic insect!",
				"I'll crush you in one blow!"	
			}, Alignment.RIGHT),
			
			new CharacterDialogue(DialogueCharacters.Banditron, new string []{
				"Oh yeah?",
				"Let's dance."
			}, Alignment.LEFT),
			
			new CharacterDialogue(DialogueCharacters.Faceless_Knight, new string[]{
				"Ooooo!\nDid someone say dance?"
			}, Alignment.RIGHT),
			
			new CharacterDialogue(DialogueCharacters.Big_Chief, new string []{
				"Oh god..."			
			}, Alignment.LEFT),
						
			new CharacterDialogue(DialogueCharacters.Banditron, new string[]{
				"Who invited him?"			
			}, Alignment.RIGHT),
						
			new CharacterDialogue(DialogueCharacters.Big_Chief, new string []{
				"..."			
			}, Alignment.LEFT),
						
			new CharacterDialogue(DialogueCharacters.Banditron, new string[]{
				"..."			
			}, Alignment.RIGHT),
			
			new CharacterDialogue(DialogueCharacters.King_Dragon, new string[]{
				"I did."
			}, Alignment.LEFT),
			
			new CharacterDialogue(DialogueCharacters.Banditron, new string []{
				"Oh...",
				"Hey Ian."
			}, Alignment.RIGHT),
			
			new CharacterDialogue(DialogueCharacters.Big_Chief, new string []{
				"Ian?",
				"Who the hell is Ian?"
			}, Alignment.LEFT),
						
			new CharacterDialogue(DialogueCharacters.King_Dragon, new string []{
				"I am...",
				"It's my middle name...",
				"I seriously wish I never told him that..."
			}, Alignment.RIGHT),
			
			new CharacterDialogue(DialogueCharacters.Big_Chief, new string []{
				"Wait... wait...",
				"So you're telling me that your initials are D.I.K?!"
			}, Alignment.LEFT),
												
			new CharacterDialogue(DialogueCharacters.King_Dragon, new string []{
				"Yea. So?",
			}, Alignment.RIGHT),
			
			new CharacterDialogue(DialogueCharacters.Faceless_Knight, new string []{
				"Mmmm.", 
				"You have my full attention."			
			}, Alignment.LEFT),
			
			new CharacterDialogue(DialogueCharacters.QuestBot, new string []{
				"Alright. alright.",
				"That's enough guys.",
				"Let's just settle down and have some cheese."			
			}, Alignment.RIGHT),
						
			new CharacterDialogue(DialogueCharacters.Big_Chief, new string[]{
				"I do love cheese."			
			}, Alignment.LEFT),
						
			new CharacterDialogue(DialogueCharacters.Banditron, new string []{
				"I have to admit.",
				"That's some good looking cheese."			
			}, Alignment.RIGHT),
						
			new CharacterDialogue(DialogueCharacters.Urmuk, new string []{
				"MUCK SMASH!!!!!"			
			}, Alignment.LEFT),
						
			new CharacterDialogue(DialogueCharacters.Banditron, new string []{
				"God Dammit!!!",
				"Where the hell did he come from?"			
			}, Alignment.RIGHT),
						
			new CharacterDialogue(DialogueCharacters.Urmuk, new string []{
				"MUCK CHEESE!",
				"WAHAHAHA"			
			}, Alignment.LEFT),
						
			new CharacterDialogue(DialogueCharacters.Banditron, new string []{
				"That's it...",
				"I'm out of here."			
			}, Alignment.RIGHT)

		}, null, true);
	}
    
    private void ShowDeviceInfo(string msg)
    {
		
        string output = "\n\n***********************************************************************************************\n\n";
		UnityEngine.Debug.Log(output);
    }

    /// <summary>
    /// Reads the winner and loser trophy counts from indices 1 and 2 and logs the gain and the
    /// loss. Counts below 1000 are raised to 1000 only on the opposing side of each formula: the
    /// gain compares the raw winner with the floored loser, and the loss compares the floored
    /// winner with the raw loser.
    /// </summary>
    private void SimulateTrophyCalc(string msg)
    {
        UnityEngine.Debug.Log("{" + msg + "}");
        string[] arr = msg.Split(' ');
		int w = Convert.ToInt32(arr[1]);
		int l = Convert.ToInt32(arr[2]);

        int winnerCalcTrophies = Math.Max(1000, w);
        int loserCalcTrophies = Math.Max(1000, l);

        double trophyGain = 15;
        double trophyLoss = 15;

        // Winner/Loser Deltas
        double deltaTrophies = (w - loserCalcTrophies);
        // A positive gap lowers the base of 15 by gap^0.42, rounded; a zero or negative gap raises
        // it by |gap|^0.48. For w=1200 and l=900 the loser is floored to 1000, the gap is 200, and
        // 200^0.42 ≈ 9.26 rounds to 9, so the gain is 6. For w=900 and l=1300 the gap is -400, and
        // 400^0.48 ≈ 17.7 rounds to 18, so the gain is 33.
        if (deltaTrophies > 0)
        {
            trophyGain = (15 - Math.Round(Math.Pow(deltaTrophies, 0.42)));
        }
        else
        {
            trophyGain = (15 + Math.Round(Math.Pow(Math.Abs(deltaTrophies), 0.48)));
        }

        // Clamps the gain to 1..50. A gap of 1000 gives 1000^0.42 ≈ 18.2, so the raw value is 15 -
        // 18 = -3, which is clamped up to 1.
        trophyGain = Math.Max(1, Math.Min(50, trophyGain));

        // Adjusted Deltas
        deltaTrophies = (winnerCalcTrophies - l);
        // The lower the trophy count of current enemy, the more trophies a player loses, or the less they gain for winning
        if (deltaTrophies > 0)
        {
            // Same formula for the loss, using the floored winner and the raw loser. For w=1200
            // and l=900 the gap is 300, 300^0.42 ≈ 10.97 rounds to 11, and the loser drops 4.
            trophyLoss = (15 - Math.Round(Math.Pow(deltaTrophies, 0.42)));
        }
        else
        {
            trophyLoss = (15 + Math.Round(Math.Pow(Math.Abs(deltaTrophies), 0.48)));
        }

        // Clamps the loss to 1..50 in the same way, so the loser always drops at least one trophy
        // and at most fifty.
        trophyLoss = Math.Max(1, Math.Min(50, trophyLoss));

		UnityEngine.Debug.Log("Trophy Calc:\nWinner {" + w + "} Gained {" + trophyGain + "}\nLoser {" + l + "} Lost {" + trophyLoss + "}");
    }
}
