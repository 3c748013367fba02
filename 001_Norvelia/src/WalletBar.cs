/*
 * Shows the account's currency counters (orbs, dust, tokens, gold, gems) in a UI bar and keeps
 * them current. Awake finds the bar's child objects by name, shows or hides each currency group
 * according to the public Show flags, and for each visible group with a label, sets the starting
 * value and subscribes to that currency's change event on Account. Each change handler animates
 * its label to the new Account value and punches its icon's scale. OnDestroy removes those
 * handlers.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Class WalletBar.
/// </summary>
public class WalletBar : MonoBehaviour
{
    /// <summary>
    /// The configuration
    /// </summary>
    public bool ShowOrbs = true, ShowDust, ShowTokens, ShowGold = true, ShowMaxGold, ShowGems = true, ShowGemPurchase = true;
    /// <summary>
    /// The orbs
    /// </summary>
    GameObject Orbs;
    /// <summary>
    /// The dust
    /// </summary>
    GameObject Dust;
    /// <summary>
    /// The tokens
    /// </summary>
    GameObject Tokens;
    /// <summary>
    /// The gold
    /// </summary>
    GameObject Gold;
    /// <summary>
    /// The gems
    /// </summary>
    GameObject Gems;
    /// <summary>
    /// The orbs icon
    /// </summary>
    GameObject OrbsIcon;
    /// <summary>
    /// The dust icon
    /// </summary>
    GameObject DustIcon;
    /// <summary>
    /// The tokens icon
    /// </summary>
    GameObject TokensIcon;
    /// <summary>
    /// The gold icon
    /// </summary>
    GameObject GoldIcon;
    /// <summary>
    /// The gems icon
    /// </summary>
    GameObject GemsIcon;
    /// <summary>
    /// The orbs text
    /// </summary>
    AnimatedText OrbsText;
    /// <summary>
    /// The dust text
    /// </summary>
    AnimatedText DustText;
    /// <summary>
    /// The tokens text
    /// </summary>
    AnimatedText TokensText;
    /// <summary>
    /// The gold text
    /// </summary>
    AnimatedText GoldText;
    /// <summary>
    /// The gems text
    /// </summary>
    AnimatedText GemsText;
    /// <summary>
    /// The gem purchase button
    /// </summary>
    GameObject GemPurchaseButton;
    /// <summary>
    /// The maximum gold
    /// </summary>
    LocalizedText MaxGoldText;
    /// <summary>
    /// Awakes this instance.
    /// </summary>
    void Awake()
    {
        // Passing true includes inactive children, so groups hidden in the prefab are still found
        // and can be turned on by their Show flags. The root transform is also part of the result.
        // If two children share a name, the one visited last overwrites the earlier match.
        foreach (Transform child in GetComponentsInChildren<Transform>(true))
        {
            switch (child.name)
            {
                case "Orbs":
                    Orbs = child.gameObject;
                    break;
                case "Dust":
                    Dust = child.gameObject;
                    break;
                case "Tokens":
                    Tokens = child.gameObject;
                    break;
                case "Gold":
                    Gold = child.gameObject;
                    break;
                case "Gems":
                    Gems = child.gameObject;
                    break;
                // "Label" and "Icon" are generic names that repeat in each currency group, so the
                // parent's name decides which field they belong to. A label or icon whose parent
                // is not one of the five group names is ignored.
                case "Label":
                    switch (child.parent.name)
                    {
                        case "Orbs":
                            OrbsText = child.GetComponent<AnimatedText>();
                            break;
                        case "Dust":
                            DustText = child.GetComponent<AnimatedText>();
                            break;
                        case "Tokens":
                            TokensText = child.GetComponent<AnimatedText>();
                            break;
                        case "Gold":
                            GoldText = child.GetComponent<AnimatedText>();
                            break;
                        case "Gems":
                            GemsText = child.GetComponent<AnimatedText>();
                            break;
                    }
                    break;
                case "Icon":
                    switch (child.parent.name)
                    {
                        case "Orbs":
                            OrbsIcon = child.gameObject;
                            break;
                        case "Dust":
                            DustIcon = child.gameObject;
                            break;
                        case "Tokens":
                            TokensIcon = child.gameObject;
                            break;
                        case "Gold":
                            GoldIcon = child.gameObject;
                            break;
                        case "Gems":
                            GemsIcon = child.gameObject;
                            break;
                    }
                    break;
                case "Max Gold":
                    MaxGoldText = child.GetComponent<LocalizedText>();
                    break;
                case "BuyMoreGems":
                    GemPurchaseButton = child.gameObject;
                    break;
            }
        }
        // Each currency follows the same pattern. The group is shown or hidden even without a
        // label, but it is only subscribed and initialised when both its Show flag is set and its
        // label was found.
        if (Orbs != null)
        {
            Orbs.SetActive(ShowOrbs);
            if (ShowOrbs && OrbsText != null)
            {
                Account.OrbsModified += UpdateOrbsCounter;
                // SetValue sets the starting amount directly. Only later changes go through
                // AnimateValue in the handlers.
                OrbsText.SetValue(Account.Orbs);
            }
        }
        if (Dust != null)
        {
            Dust.SetActive(ShowDust);
            if (ShowDust && DustText != null)
            {
                Account.DustModified += UpdateDustCounter;
                DustText.SetValue(Account.Dust);
            }
        }
        if (Tokens != null)
        {
            Tokens.SetActive(ShowTokens);
            if (ShowTokens && TokensText != null)
            {
                Account.TokensModified += UpdateTokensCounter;
                TokensText.SetValue(Account.Tokens);
            }
        }
        if (Gold != null)
        {
            Gold.SetActive(ShowGold);
            if (ShowGold && GoldText != null)
            {
                Account.GoldModified += UpdateGoldCounter;
                GoldText.SetValue(Account.Gold);
                // The else belongs to the inner ShowMaxGold check. When a "Max Gold" text exists,
                // it is hidden if ShowMaxGold is false and handed to UpdateGoldMax otherwise. It
                // is never touched if Gold is hidden or has no label.
                if (MaxGoldText != null) if (ShowMaxGold) UpdateGoldMax(); else MaxGoldText.gameObject.SetActive(false);
            }
        }
        if (Gems != null)
        {
            Gems.SetActive(ShowGems);
            if (ShowGems && GemsText != null)
            {
                Account.GemsModified += UpdateGemsCounter;
                GemsText.SetValue(Account.Gems);
                // The purchase button's state is only set when the gem group is visible with a
                // label. Otherwise it keeps whatever active state it had in the scene.
                if(GemPurchaseButton != null)
                {
                    GemPurchaseButton.SetActive(ShowGemPurchase);
                }
            }
        }
    }
    /// <summary>
    /// Called when [destroy].
    /// </summary>
    void OnDestroy()
    {
        // These checks repeat the flag-and-label conditions Awake used before subscribing, so each
        // handler added there is removed here. Removing a delegate that was never added to a C#
        // event has no effect. Without the removal, Account's events would keep calling handlers
        // on this destroyed component.
        if (ShowOrbs && OrbsText != null)
        {
            Account.OrbsModified -= UpdateOrbsCounter;
        }
        if (ShowDust && DustText != null)
        {
            Account.DustModified -= UpdateDustCounter;
        }
        if (ShowTokens && TokensText != null)
        {
            Account.TokensModified -= UpdateTokensCounter;
        }
        if (ShowGold && GoldText != null)
        {
            Account.GoldModified -= UpdateGoldCounter;
        }
        if (ShowGems && GemsText != null)
        {
            Account.GemsModified -= UpdateGemsCounter;
        }
    }
    static Dictionary<string, int> bci;
    /// <summary>
    /// Updates the gold maximum.
    /// </summary>
    void UpdateGoldMax()
    {
    }

    /// <summary>
    /// Updates the orbs counter.
    /// </summary>
    void UpdateOrbsCounter()
    {
        // Runs on every OrbsModified event. It reads the current Account.Orbs rather than
        // receiving the new amount, so the label always shows the latest total.
        if (OrbsText != null)
        {
            OrbsText.AnimateValue(Account.Orbs);
        }
        if (OrbsIcon != null)
        {
            // setFrom(Vector3.one) starts the punch from unit scale. This keeps an overlapping
            // change from beginning at a mid-punch scale. The same .05f, 1 arguments are used for
            // every currency icon.
            LeanTween.punchScale(OrbsIcon.gameObject, .05f, 1).setFrom(Vector3.one);
        }
    }
    /// <summary>
    /// Updates the dust counter.
    /// </summary>
    void UpdateDustCounter()
    {
        // Same as the orbs handler, but driven by DustModified and Account.Dust.
        if (DustText != null)
        {
            DustText.AnimateValue(Account.Dust);
        }
        if (DustIcon != null)
        {
            LeanTween.punchScale(DustIcon.gameObject, .05f, 1).setFrom(Vector3.one);
        }
    }
    /// <summary>
    /// Updates the tokens counter.
    /// </summary>
    void UpdateTokensCounter()
    {
        // Same as the orbs handler, but driven by TokensModified and Account.Tokens.
        if (TokensText != null)
        {
            TokensText.AnimateValue(Account.Tokens);
        }
        if (TokensIcon != null)
        {
            LeanTween.punchScale(TokensIcon.gameObject, .05f, 1).setFrom(Vector3.one);
        }
    }
    /// <summary>
    /// Updates the gold counter.
    /// </summary>
    void UpdateGoldCounter()
    {
        // Same as the orbs handler, but driven by GoldModified and Account.Gold. It does not
        // refresh the max gold text.
        if (GoldText != null)
        {
            GoldText.AnimateValue(Account.Gold);
        }
        if (GoldIcon != null)
        {
            LeanTween.punchScale(GoldIcon.gameObject, .05f, 1).setFrom(Vector3.one);
        }
    }

    /// <summary>
    /// Updates the gems counter.
    /// </summary>
    void UpdateGemsCounter()
    {
        // Same as the orbs handler, but driven by GemsModified and Account.Gems.
        if (GemsText != null)
        {
            GemsText.AnimateValue(Account.Gems);
        }
        if (GemsIcon != null)
        {
            LeanTween.punchScale(GemsIcon.gameObject, .05f, 1).setFrom(Vector3.one);
        }
    }

    /// <summary>
    /// Pressed when the Gem Purchase button is pressed
    /// </summary>
    public void GemPurchaseButtonPressed()
    {
        // Opens the treasure shop menu through its static Show method. This component holds no
        // state for the purchase itself.
        ShopMenu_Treasure.Show();
    }
}
