/*
 * Describes a sale relative to ServerTime.Now at the moment Set runs: before the start it shows
 * the time until the start, during the sale the time left, and after the end a closing text. The
 * text is not refreshed as time passes.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class ChatMenu_SaleMessage : MonoBehaviour {
    public LocalizedText Title;
    public LocalizedText Description;
    private Sale cachedSale;

    public void Set(Sale sale) {
        if (sale == null) {
            return;
        }

        cachedSale = sale;

        Title.SetText(sale.TitleId);

        // For example, with StartDate two hours ahead, the first branch passes a two-hour span; at
        // or after EndDate, the last branch passes no span.
        if (cachedSale.StartDate > ServerTime.Now) {
            Description.SetText(2256, 0, Localization.GetString(cachedSale.DescriptionId), DisplayUtils.TimespanToLocalizedString(cachedSale.StartDate - ServerTime.Now));
        } else if (cachedSale.EndDate > ServerTime.Now) {
            Description.SetText(2257, 0, Localization.GetString(cachedSale.DescriptionId), DisplayUtils.TimespanToLocalizedString(cachedSale.EndDate - ServerTime.Now));
        } else {
            Description.SetText(2258, 0, Localization.GetString(cachedSale.DescriptionId));
        }
    }
}
