/*
 * Drives the main top bar. The static Set records a State: if the bar already exists it reapplies
 * the state at once, and otherwise it displays the menu so that Awake applies the state when the
 * bar is created. Awake subscribes to the Account events for flag, XP, level and trophy changes,
 * and OnDestroy removes the same handlers. UpdateState slides the container in or out and picks
 * which groups and icons are visible, and the buttons ignore taps until the slide finishes. At
 * startup a coroutine checks the stream status once to decide whether to show a stream button, and
 * another coroutine stages the level-up animation before it opens the level-up modal.
 */
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using SimpleJSON;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MenuBarTopMain : UI_Menu
{
    /// <summary>
    /// Assigned in Awake; Set checks it to choose between updating the bar in place and displaying
    /// the menu.
    /// </summary>
    public static MenuBarTopMain instance = null;

    public enum State
    {
        Hidden,
        Default,
        Return,
        Shop,
        Tally,
        World,
        Alliance
    }

    public RectTransform Container;
    public GameObject TwitchButton;
    public GameObject Bars;
    public GameObject Buttons;
    public GameObject Stats;
    public GameObject NotificationDot;
    public LocalizedText PlayerXP;
    public LocalizedText Castle;
    public AnimatedText Trophies;
    public GameObject BackIcon;
    public GameObject SettingsIcon;

    public RawImage CastleIcon;
    public RawImage FlagIcon;
    public RectTransform PlayerXPBar;
    /// <summary>
    /// Static so that a state chosen before the bar exists is kept until Awake reads it through
    /// UpdateState; BackButtonPressed also reads it to choose where to go.
    /// </summary>
    private static State currentState;
    /// <summary>
    /// True while the stream request runs, so UpdateTwitchStream doesn't start a second one.
    /// </summary>
    private bool retriveingTwitchData;
    /// <summary>
    /// Filled only when the stream response carries a channel URL; it stays empty otherwise.
    /// </summary>
    private string twitchLiveStreamURL = string.Empty;
    /// <summary>
    /// Input gate: false while a slide tween runs and for one second after a button press. Every
    /// button handler except the stream button returns early while it is false.
    /// </summary>
    private bool isReady = true;
    /// <summary>
    /// Pulse component added to Stats to draw the eye to castle info; null when no pulse is
    /// running.
    /// </summary>
    private Scaler statsScaler;

    /// <summary>
    /// The state is stored first, so a menu displayed here picks it up in its own Awake.
    /// </summary>
    public static void Set(State state)
    {
        MenuBarTopMain.currentState = state;

        if(MenuBarTopMain.instance != null)
            MenuBarTopMain.instance.UpdateState();
        else
            UI_Menu.Display("MenuBarTopMain", false);
    }

    protected override void Awake()
    {
        base.Awake();
        MenuBarTopMain.instance = this;
        TwitchButton.SetActive(false);
        NotificationDot.SetActive(false);
        // Each subscription here needs a matching removal in OnDestroy, or the static Account
        // events would keep calling into a destroyed bar.
        Account.BattleFlagActivated += this.UpdateFlag;
        Account.PlayerXPModified += this.OnPlayerXPModified;
        Account.PlayerLevelModified += this.PlayLevelUpSequence;
        Account.OnTrophiesModified += this.UpdateTrophies;
        // Starts 150 units up, the same offset Hidden tweens to, so the first UpdateState slides
        // the bar into view from above.
        Container.localPosition = (Vector3.up * 150f);
        SetDefaults();
        UpdatePlayerLevel();
        UpdatePlayerXP();
        UpdateFlag();
        UpdateTrophies();
        // Called only here, so the stream button shows the status as it was when the bar was
        // created.
        UpdateTwitchStream();
        UpdateState();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Account.BattleFlagActivated -= this.UpdateFlag;
        Account.PlayerXPModified -= this.OnPlayerXPModified;
        Account.PlayerLevelModified -= this.PlayLevelUpSequence;
        Account.OnTrophiesModified -= this.UpdateTrophies;
    }

    /// <summary>
    /// Refreshes level, XP and the notification dot, then applies currentState. Every State value
    /// has a case, and each case starts a 0.25 s slide whose completion sets isReady back to true,
    /// so taps are ignored while the bar is moving.
    /// </summary>
    public void UpdateState()
    {
        UpdatePlayerLevel();
        UpdatePlayerXP();
        UpdateChatNotification();
        this.isReady = false;

        switch(MenuBarTopMain.currentState)
        {
            case State.Default:
            {
                LeanTween.moveLocalY(Container.gameObject,
                                     0f,
                                     0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(delegate()
                 {
                                         isReady = true;
                                     });
                this.Bars.SetActive(true);
                this.Buttons.SetActive(true);
                this.Stats.SetActive(true);
                this.BackIcon.gameObject.SetActive(false);
                this.SettingsIcon.gameObject.SetActive(true);
                break;
            }
            // Only slides the bar away; group and icon visibility keep whatever the previous state
            // set.
            case State.Hidden:
            {
                LeanTween.moveLocalY(Container.gameObject,
                                     150f,
                                     0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(delegate()
                 {
                                         isReady = true;
                                     });
                break;
            }
            // These three states look the same on the bar; they differ only in where
            // BackButtonPressed sends the player.
            case State.Return:  //fallthrough
            case State.Shop:    //fallthrough
            case State.World:
            {
                this.Bars.SetActive(true);
                this.Buttons.SetActive(true);
                this.Stats.SetActive(true);
                this.BackIcon.gameObject.SetActive(true);
                this.SettingsIcon.gameObject.SetActive(false);
                LeanTween.moveLocalY(Container.gameObject,
                                     0f,
                                     0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(delegate()
                 {
                                         isReady = true;
                                     });
                break;
            }
            // Tally keeps only the stats visible and hides both the back and settings icons; the
            // info and flag buttons also refuse taps in this state.
            case State.Tally:
            {
                this.Bars.SetActive(false);
                this.Buttons.SetActive(false);
                this.Stats.SetActive(true);
                LeanTween.moveLocalY(Container.gameObject,
                                     0f,
                                     0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(delegate()
                 {
                                         isReady = true;
                                     });
                BackIcon.gameObject.SetActive(false);
                SettingsIcon.gameObject.SetActive(false);
                break;
            }
            // Alliance shows the bars, the buttons and the back icon but hides the stats block.
            case State.Alliance:
            {
                this.Bars.SetActive(true);
                this.Buttons.SetActive(true);
                this.Stats.SetActive(false);
                this.BackIcon.gameObject.SetActive(true);
                this.SettingsIcon.gameObject.SetActive(false);
                LeanTween.moveLocalY(Container.gameObject,
                                     0f,
                                     0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(delegate()
                 {
                                         isReady = true;
                                     });
                break;
            }
        }

        // Stats pulses while the "bmpsc" preference is unset, the battle menu is open and the
        // account has at least one campaign mission. InfoButtonPressed sets that key, so once the
        // player opens castle info the pulse is removed and never added again.
        if(!PlayerPrefs.HasKey("bmpsc") && BattleMenu.ActiveInstance != null
           && Account.account.CampaignMissions != null && Account.account.CampaignMissions.Count > 0)
        {
            // Added only once; later calls leave the running Scaler alone.
            if(this.statsScaler == null)
            {
                this.statsScaler = this.Stats.gameObject.AddComponent<Scaler>();
                this.statsScaler.Set(1.05f, 2f);
            }
        }
        else if(this.statsScaler != null)
        {
            // Destroying the Scaler can leave Stats at a mid-pulse scale, so the scale is reset by
            // hand.
            GameObject.Destroy(this.statsScaler);
            this.Stats.gameObject.transform.localScale = Vector3.one;
        }
    }

    private void SetDefaults()
    {
        if(this.Trophies != null)
            this.Trophies.SetValue(Account.Trophies);
    }

    /// <summary>
    /// Shows the dot when any of three things is pending: a friend request in the Requested state,
    /// at least one gift chest, or a chat entry not yet viewed whose source is not the player's own
    /// account.
    /// </summary>
    public void UpdateChatNotification()
    {
        bool showNotification = false;

        var requestsAvailable = Account.FriendList.Values.Where(a => a.FriendshipType == TorlaNex.Social.Models.FriendshipTypes.Requested);
        if((requestsAvailable != null && requestsAvailable.Count() > 0)
           || (Account.GiftChests != null && Account.GiftChests.Count > 0)
           || (Account.ChatInbox != null && Account.ChatInbox.Where(c => !c.Value.HasViewed && c.Value.SourceId != Account.AccountID).Count() > 0))
        {
            showNotification = true;
        }

        this.NotificationDot.SetActive(showNotification);
    }

    /// <summary>
    /// Passes animate as true, so XP gains tween instead of jumping.
    /// </summary>
    private void OnPlayerXPModified()
    {
        UpdatePlayerXP(true);
    }

    /// <summary>
    /// Sets the label to the level, the XP and the XP needed for the current level, then sizes the
    /// bar to the filled fraction on a 0–100 width. For example, 30 XP against a 120 requirement
    /// gives 0.25, so a width of 25; XP above the requirement clamps to 100. With animate set, the
    /// bar eases elastically from its current width over one second and the castle icon gets a
    /// punch.
    /// </summary>
    private void UpdatePlayerXP(bool animate = false)
    {
        if(PlayerXP != null)
            PlayerXP.SetText("Level {0} (XP {1} / {2})", 0, Account.account.PlayerLevel, Account.account.PlayerXP, CharacterData.GetBoostRequirementForLevel(Account.account.PlayerLevel));

        if(PlayerXPBar != null)
        {
            if(animate)
            {
                // Estimated time keeps this tween running whatever Time.timeScale is.
                LeanTween.value(this.gameObject, (float v) =>
                        {
                            PlayerXPBar.sizeDelta = new Vector2(v, PlayerXPBar.sizeDelta.y);
                        }, PlayerXPBar.sizeDelta.x, Mathf.Clamp01((float)Account.account.PlayerXP / CharacterData.GetBoostRequirementForLevel(Account.account.PlayerLevel)) * 100f, 1f)
                    .setEase(LeanTweenType.easeOutElastic).setUseEstimatedTime(true);
            }
            else
                PlayerXPBar.sizeDelta = new Vector2(Mathf.Clamp01((float)Account.account.PlayerXP / CharacterData.GetBoostRequirementForLevel(Account.account.PlayerLevel)) * 100f, PlayerXPBar.sizeDelta.y);
        }

        if(this.CastleIcon != null && animate)
            LeanTween.punchScale(this.CastleIcon.gameObject, 0.3f, 1f);
    }

    private void UpdatePlayerLevel()
    {
        if(Castle != null)
            Castle.SetText("{0}", 0, Account.account.PlayerLevel);

        if(CastleIcon != null)
        {
            DisplayUtils.SetCastleIcon(Account.account.PlayerLevel, CastleIcon);
            // A negative X scale mirrors the castle icon horizontally; LevelUp_routine applies the
            // same flip after it swaps the icon.
            CastleIcon.rectTransform.localScale = new Vector3(-1, 1, 1);
        }
    }

    private void UpdateFlag()
    {
        // Passes -1 when no battle flag is active.
        if(this.FlagIcon != null)
            DisplayUtils.SetBattleFlagIcon(Account.ActiveBattleFlag == null ? -1 : Account.ActiveBattleFlag.BattleFlagID, this.FlagIcon);
    }

    private void UpdateTrophies()
    {
        if(Trophies != null)
            Trophies.AnimateValue(Account.Trophies);
    }

    private void UpdateTwitchStream()
    {
        if(this.retriveingTwitchData)
            return;

        StartCoroutine(UpdateTwitchStream_Routine());
    }

    private void PlayLevelUpSequence()
    {
        StartCoroutine(LevelUp_routine());
    }

    /// <summary>
    /// On every tenth level (10, 20, …) the castle icon shrinks over 0.25 s, the icon for the new
    /// level is swapped in, and it drops from y 100 to y 12. After further waits of 0.25 s and 0.5
    /// s the level text is punched, the XP bar refills from zero with animation, and the level-up
    /// modal opens. The whole sequence takes about 1.05 s on a tenth level and 0.75 s on other
    /// levels.
    /// </summary>
    private IEnumerator LevelUp_routine()
    {
        // Zeroing the bar first makes the later animated UpdatePlayerXP refill it from empty, not
        // from the old level's width.
        if(this.PlayerXPBar != null)
            PlayerXPBar.sizeDelta = new Vector2(0f, PlayerXPBar.sizeDelta.y);

        //Update castle if castle prestige leveled up.
        if(CastleIcon != null && Account.account.PlayerLevel % 10 == 0)
        {
            LeanTween.scale(CastleIcon.gameObject, Vector3.zero, 0.25f).setEase(LeanTweenType.easeOutQuad);
            yield return new WaitForSeconds(0.3f);
            DisplayUtils.SetCastleIcon(Account.account.PlayerLevel, CastleIcon);
            CastleIcon.rectTransform.localPosition = new Vector3(-68f, 100f, 0);
            CastleIcon.rectTransform.localScale = new Vector3(-1f, 1f, 1f);
            LeanTween.moveLocal(CastleIcon.gameObject, new Vector3(-68f, 12f, 0f), 0.25f).setEase(LeanTweenType.easeOutBack);
        }

        yield return new WaitForSeconds(0.25f);

        if(Castle != null)
        {
            Castle.SetText("{0}", 0, Account.account.PlayerLevel);
            LeanTween.punchScale(Castle.gameObject, 1f, 0.5f);
        }

        yield return new WaitForSeconds(0.5f);

        //Update XP Bar to new value.
        UpdatePlayerXP(true);

        ModalPlayerLevelUp.Show(null);
    }

    /// <summary>
    /// Sends one request for the channel's stream status, and a failure is only logged. The button
    /// is shown and the URL stored only when the response has a non-null stream.channel.url;
    /// otherwise the button stays hidden. The busy flag is cleared on both paths.
    /// </summary>
    private IEnumerator UpdateTwitchStream_Routine()
    {
        this.retriveingTwitchData = true;
        WWW requestHandle = new WWW("https://api.twitch.tv/kraken/streams/torlanex?client_id=YOUR_TWITCH_CLIENT_ID");

        yield return requestHandle;
        if(requestHandle.error != null)
            Debug.Log("Failed to retrieve Twitch status.");
        else if(requestHandle.text != null)
        {
            JSONNode streamData = JSONNode.Parse(requestHandle.text);
            if(streamData["stream"] != null && streamData["stream"]["channel"] != null && streamData["stream"]["channel"]["url"] != null)
            {
                Debug.Log("Twitch stream is Live!");
                this.TwitchButton.SetActive(true);
                // ToString on a SimpleJSON string node keeps the quote marks;
                // TwitchLiveStreamTapped removes them before it opens the URL.
                this.twitchLiveStreamURL = streamData["stream"]["channel"]["url"].ToString();
            }
        }

        this.retriveingTwitchData = false;
        yield break;
    }

    /// <summary>
    /// Blocked during a slide or the one-second lockout, and in Tally. Records the pulse-dismissed
    /// preference, opens castle info, removes any running pulse and locks input for one second.
    /// </summary>
    public void InfoButtonPressed()
    {
        if(!this.isReady)
            return;

        if(currentState == State.Tally)
            return;

        PlayerPrefs.SetInt("bmpsc", 1);
        ModalCastleInfo.Show();

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        if(this.statsScaler != null)
        {
            GameObject.Destroy(this.statsScaler);
            this.Stats.gameObject.transform.localScale = Vector3.one;
        }

        this.isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () =>
            {
                // Unity's destroyed-object check: the delay can outlive the bar, and this return
                // keeps the callback from touching it then.
                if(!this)
                    return;

                this.isReady = true;
            });
    }

    /// <summary>
    /// Same gating and lockout as the info button, but it opens the battle flag selector and leaves
    /// the preference untouched.
    /// </summary>
    public void FlagIconPressed()
    {
        if(!this.isReady)
            return;

        if(currentState == State.Tally)
            return;

        ModalBattleFlagSelector.Show();

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        if(this.statsScaler != null)
        {
            GameObject.Destroy(this.statsScaler);
            this.Stats.gameObject.transform.localScale = Vector3.one;
        }

        this.isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () =>
            {
                if(!this)
                    return;

                this.isReady = true;
            });
    }

    /// <summary>
    /// Unlike the info and flag buttons, this is not blocked in Tally.
    /// </summary>
    public void ChatButtonPressed()
    {
        if(!this.isReady)
            return;

        ChatMenu.Show();

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        this.isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () =>
            {
                if(!this)
                    return;

                this.isReady = true;
            });
    }

    /// <summary>
    /// Also waits for an open barracks or workshop menu to report ready, so leaving is refused
    /// while either one is busy.
    /// </summary>
    public void BackButtonPressed()
    {
        if(!this.isReady)
            return;

        if(BarracksMenu.ActiveInstance != null)
        {
            if(!BarracksMenu.ActiveInstance.isReady)
                return;
        }

        if(WorkshopMenu.ActiveInstance != null)
        {
            if(!WorkshopMenu.ActiveInstance.readyToLoad)
                return;
        }

        // In Default this same button shows the settings icon, so it opens settings. Hidden does
        // nothing here but still plays the click and locks input.
        switch(MenuBarTopMain.currentState)
        {
            case State.Default:
            {
                SettingsMenu.Show();
                break;
            }
            case State.Hidden:
            {
                break;
            }
            case State.Return:
            {
                BattleMenu.Show();
                break;
            }
            case State.Shop:
            {
                ShopMenu.Show();
                break;
            }
            case State.World:
            {
                // A campaign difficulty above 1 returns to the world map; 1 or below goes to the
                // battle menu.
                if(Account.account.CampaignDifficulty > 1)
                    WorldMapMenu.Show();
                else
                    BattleMenu.Show();
                break;
            }
            case State.Alliance:
            {
                // An open alliance menu handles the tap itself; without one, the tap falls back to
                // the battle menu.
                if(AllianceMenu.ActiveInstance != null)
                    AllianceMenu.ActiveInstance.OnHomeTapped();
                else
                    BattleMenu.Show();
                break;
            }
        }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        this.isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () =>
            {
                if(!this)
                    return;

                this.isReady = true;
            });
    }

    public void TwitchLiveStreamTapped()
    {
        // Removes the JSON quote marks and switches https to http before opening.
        DisplayUtils.OpenURL(this.twitchLiveStreamURL.Replace("https", "http").Replace("\"", string.Empty));
    }
}
