/*
 * Grants a set of crates to the account, shows them, and lets the player close or jump to where
 * they can be opened. Show runs the callback at once for null or empty rewards, otherwise caches
 * the rewards and callback in statics and loads the prefab. Awake adds each count to the account
 * totals, builds one icon per non-zero type and starts the open sequence. The close sequence
 * clears the draft started and completed flags, invokes the callback and closes.
 */
using System.Collections;

using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

using UnityEngine;

using UnityEngine.UI;

public class ModalReceivedCrates : UI_Menu
{
    #region Unity UI Objects
    public GameObject Background;
    public GameObject Content;
    public GameObject RewardTemplate;
    #endregion

    #region Singleton

    /// <summary>
    /// Set by Show and read by Awake and OnOpenNowTapped; Awake reads it without a null check,
    /// relying on Show having set it.
    /// </summary>
    private static CrateRewardModel cachedRewards;
    private static System.Action CompletionCallback;
    public static ModalReceivedCrates ActiveInstance;

    private bool isReady = false;

    #endregion

    #region Constructor/Destructor

    /// <summary>
    /// Empty rewards are handled before the instance check, so their callback still runs while
    /// another instance is open; non-empty rewards in that case are dropped along with the
    /// callback.
    /// </summary>
    public static void Show(CrateRewardModel rewards, System.Action completionCallback = null)
    {
        if(rewards == null || rewards.IsEmpty)
        {
            if(completionCallback != null)
            {
                completionCallback.Invoke();
            }

            return;
        }
        
        if(ActiveInstance != null)
        {
            return;
        }

        cachedRewards = rewards;
        CompletionCallback = completionCallback;
        Display("ModalReceivedCrates");
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        RewardTemplate.SetActive(false);

        DisplayUtils.SetUIObjectOpacity(Background, 0.0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2.0f);

        // Crates are added to the account totals here, as the dialog opens, before the player
        // presses anything.
        Account.account.StandardCharacterCrates += cachedRewards.StandardCharacterCrates;
        Account.account.PremiumCharacterCrates += cachedRewards.PremiumCharacterCrates;
        Account.account.StandardItemCrates += cachedRewards.StandardItemCrates;
        Account.account.PremiumItemCrates += cachedRewards.PremiumItemCrates;

        if (cachedRewards.StandardCharacterCrates > 0)
        {
            AddRewardNode("charactercrate", cachedRewards.StandardCharacterCrates);
        }

        if (cachedRewards.PremiumCharacterCrates > 0)
        {
            AddRewardNode("premiumcharactercrate", cachedRewards.PremiumCharacterCrates);
        }

        if (cachedRewards.StandardItemCrates > 0)
        {
            AddRewardNode("craftingcrate", cachedRewards.StandardItemCrates);
        }

        if (cachedRewards.PremiumItemCrates > 0)
        {
            AddRewardNode("premiumcrate", cachedRewards.PremiumItemCrates);
        }
        StartCoroutine(OpenSequence());
    }

    void AddRewardNode(string type, int amount)
    {
        GameObject instance = Instantiate(RewardTemplate);
        instance.SetActive(true);

        RectTransform rect = instance.GetComponent<RectTransform>();
        RectTransform rt = RewardTemplate.GetComponent<RectTransform>();
        rect.SetParent(rt.parent);
        rect.localPosition = rt.localPosition;
        rect.localScale = rt.localScale;

        Image img = instance.GetComponent<Image>();
        img.sprite = SpriteMap.GetSprite(type);

        // A single crate shows only the icon; counts above 1 get a "^{0}" label. Unlike the draft
        // dialog, the icon keeps the template's size.
        if(amount > 1)
        {
            instance.GetComponentInChildren<LocalizedText>().SetText("^{0}", 0, amount);
        }
    }

    IEnumerator OpenSequence()
    {
        isReady = false;

        // The background reaches only 0.25 alpha and takes 0.75 s, yet the buttons enable at 0.5
        // s, before the fade ends.
        LeanTween.alpha(Background.gameObject, 0.25f, 0.75f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.3f);

        isReady = true;

    }

    IEnumerator CloseSequence()
    {
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2.0f), 0.3f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);

        yield return new WaitForSeconds(0.3f);

        // Clears both draft flags on every close, whatever source the rewards came from.
        Account.DraftStarted = false;
        Account.DraftCompleted = false;

        if (CompletionCallback != null)
        {
            CompletionCallback.Invoke();
        }

        Close();
    }
    #endregion

    #region Actions
    public void OnCloseTapped()
    {
        if (!isReady)
        {
            return;
        }

        StartCoroutine(CloseSequence());
    }

    public void OnOpenNowTapped()
    {
        if(!isReady)
        {
            return;
        }

        // Character crates take priority and open the barracks on crate selection; otherwise the
        // workshop opens with premium preselected when there is at least one premium item crate,
        // else standard.
        if(cachedRewards.PremiumCharacterCrates > 0 || cachedRewards.StandardCharacterCrates > 0)
        {
            BarracksMenu.DefaultToCrateSelection = true;
            BarracksMenu.Show();
        }
        else
        {
            WorkshopMenu.DefaultCrateSelection = cachedRewards.PremiumItemCrates > 0 ? TorlaNex.MightAndMayhem.Client.Data.ItemCrateTypes.Premium : TorlaNex.MightAndMayhem.Client.Data.ItemCrateTypes.Standard;
            WorkshopMenu.Show();
        }
    }
    #endregion
}
