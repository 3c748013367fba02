/*
 * Shows a modal that confirms buying gold with gems for a storage fill fraction. Show stores the
 * fraction and both callbacks in static fields and then asks UI_Menu to display the menu. Awake
 * reads those fields back, so Show must run before the instance wakes. Awake prices the pack,
 * fills the labels and starts the slide-in, and taps are ignored until that animation finishes.
 * Buying or closing runs a callback and then the slide-out, which closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class ShopConfirmation_Gold : UI_Menu
{

#region Variables

    public GameObject Background;
    public GameObject Content;
    public Image Graphic;
    public LocalizedText PackName;
    public LocalizedText PurchaseAmount;
    public LocalizedText PurchaseCost;

    /// <summary>
    /// Static so the values carry from Show into the new instance's Awake; each accepted Show
    /// overwrites all three, and an omitted callback is stored as null.
    /// </summary>
    private static float cachedFillAmount = 0f;
    private static System.Action cachedCompletionCallback = null;
    private static System.Action cachedFailedCallback = null;

    private bool isReady;

    public static ShopConfirmation_Gold ActiveInstance;

#endregion Variables

#region Functions

    public static void Show(float fillAmount, System.Action purchaseCompletionCallback = null,
        System.Action purchaseFailedCallback = null)
    {
        // While an instance is registered, a second Show is dropped, and its fill amount and
        // callbacks are discarded rather than replacing the open dialog's.
        if (ActiveInstance != null)
        {
            return;
        }

        cachedFillAmount = fillAmount;
        cachedCompletionCallback = purchaseCompletionCallback;
        cachedFailedCallback = purchaseFailedCallback;

        UI_Menu.Display("ShopConfirmation_Gold", false);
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

        // Price chain: fill fraction to gold amount, gold to gems, then any gold-fill sale
        // adjustment applied to the gem figure.
        var goldAmount = Account.account.GetGoldStorageAmount(cachedFillAmount);
        var purchaseCost = DataUtils.ConvertGoldToGems(goldAmount, false);
        purchaseCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.GOLD_FILL, purchaseCost);

        // Fractions below one half get the bag art and text 2674, the rest the box art and text
        // 2675, so the treasure shop's 0.25 and 1.0 packs fall on either side.
        if (cachedFillAmount < 0.5f)
        {
            Graphic.sprite = SpriteMap.GetSprite("goldbag");
            PackName.SetText(2674);
        }
        else
        {
            Graphic.sprite = SpriteMap.GetSprite("goldbox");
            PackName.SetText(2675);
        }
        Graphic.SetNativeSize();

        PurchaseAmount.SetText("+{0}", 0, goldAmount);
        PurchaseCost.SetText(purchaseCost.ToString());

        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        // The content starts two screen heights above its resting place and the background starts
        // transparent, so OpenSequence brings both in from off-screen.
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(OpenSequence());
    }

    private System.Collections.IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        // The content starts sliding 0.2s after the fade starts and takes 0.3s, so taps are
        // accepted 0.5s after opening.
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    private System.Collections.IEnumerator CloseSequence()
    {
        // isReady drops before the first yield, so a second tap during the slide-out cannot start
        // another close or purchase.
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        Close();
    }

    public void OnPurchaseTapped()
    {
        if (!isReady)
        {
            return;
        }

        var success = Account.PurchaseGold(cachedFillAmount);
        // A failed purchase reports through the failure callback and leaves the dialog open and
        // tappable.
        if (!success)
        {
            if (cachedFailedCallback != null)
            {
                cachedFailedCallback();
            }
            return;
        }

        SoundManager.ExecuteSoundEvent("OnPurchase");

        if (cachedCompletionCallback != null)
        {
            cachedCompletionCallback();
        }

        StartCoroutine(CloseSequence());
    }

    public void OnCloseTapped()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Dismissing reports through the same failure callback as a failed purchase, so a caller
        // cannot tell the two apart.
        if (cachedFailedCallback != null)
        {
            cachedFailedCallback();
        }

        StartCoroutine(CloseSequence());
    }

#endregion Functions

} // End of ShopConfirmation_Gold
