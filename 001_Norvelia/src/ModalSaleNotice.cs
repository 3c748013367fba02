/*
 * Shows a popup describing one sale: its title, its description, a banner and how long until the
 * sale starts or ends. Show stores the sale in a static field before opening the menu, and Awake
 * reads it to fill in the texts and load the banner, then slides the content in. The close button
 * works only after the opening animation, and closing slides the content out before Close.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Data;

public class ModalSaleNotice : UI_Menu
{
    public GameObject Background;
    public GameObject Content;
    /// <summary>
    /// The banner image we are displaying
    /// </summary>
    public RawImage Banner;
    /// <summary>
    /// Shows the title of this sale
    /// </summary>
    public LocalizedText Title;
    /// <summary>
    /// Shows the description of the sale such as products offered
    /// </summary>
    public LocalizedText Description;
    /// <summary>
    /// Shows the timeframe of the sale
    /// </summary>
    public LocalizedText DateRange;
    /// <summary>
    /// Whether or not this modal is done animation
    /// </summary>
    bool isReady;
    /// <summary>
    /// The cached sale information to show.
    /// </summary>
    static Sale cachedSale;

    /// <summary>
    /// Set in Awake; while it is non-null, Show does nothing and keeps the earlier cachedSale.
    /// </summary>
    public static ModalSaleNotice ActiveInstance;

    public static void Show(Sale sale)
    {
        if (ActiveInstance != null)
            return;

        cachedSale = sale;
        Display("ModalSaleNotice");
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        Title.SetText(cachedSale.TitleId);
        Description.SetText(cachedSale.DescriptionId);
        // Compared with ServerTime.Now. A future start shows the time until the sale starts;
        // otherwise a future end shows the time left, e.g. a start yesterday and an end in 3 days
        // gives SALE_ENDS_IN with 3 days. A sale past both dates shows SALE_HAS_ENDED.
        if(cachedSale.StartDate > ServerTime.Now)
        {
            DateRange.SetText(LocalizationKeys.SALE_STARTS_IN, 0, new object[]{DisplayUtils.TimespanToLocalizedString(cachedSale.StartDate - ServerTime.Now)});
        }
        else if(cachedSale.EndDate > ServerTime.Now)
        {
            DateRange.SetText(LocalizationKeys.SALE_ENDS_IN, 0, new object[]{DisplayUtils.TimespanToLocalizedString(cachedSale.EndDate - ServerTime.Now)});
        }
        else
        {
            DateRange.SetText(LocalizationKeys.SALE_HAS_ENDED);
        }

        // BannerId 7 loads UI/SalesBanners/sb_7 from Resources; when no material exists at that
        // path, the banner keeps its current material.
        Material loadMaterial = Resources.Load(string.Format("UI/SalesBanners/sb_{0}", cachedSale.BannerId), typeof(Material)) as Material;
        if(loadMaterial != null)
            Banner.material = loadMaterial;

        DisplayUtils.SetUIObjectOpacity(Background, 0);
        // Starts two screen heights above rest so OpenSequence can drop it to zero while the
        // backdrop fades to 75%.
        Content.transform.localPosition = (Vector3.up * Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;
        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, 0.3f).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }

    #region Interaction

    /// <summary>
    /// Triggered by clicking the close button.
    /// </summary>
    public void OnCloseTapped()
    {
        if(!isReady)
            return;

        // The isReady check above also stops a second tap from starting another close while this
        // one runs.
        StartCoroutine(CloseSequence());
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    #endregion
}
