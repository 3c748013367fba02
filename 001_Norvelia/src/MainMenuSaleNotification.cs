/*
 * Shows a sale's remaining time and banner icon, and opens the sale notice when pressed. Set
 * caches the sale and fills both fields; Update then rewrites the countdown each frame and
 * destroys the whole notification object once the sale's end time has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class MainMenuSaleNotification : MonoBehaviour {
	
	public LocalizedText DateRange;
	public RawImage Icon;

	[HideInInspector]public Sale cachedSale;

	public void Set(Sale sale)
	{
		// A null sale is ignored, and any previously cached sale keeps driving Update.
		if(sale == null)return;
		cachedSale = sale;
		if(DateRange != null)
		{	
			if(sale.EndDate > ServerTime.Now)
			{
				DateRange.SetText(string.Format("{0}", DisplayUtils.TimespanToLocalizedString(sale.EndDate - ServerTime.Now)));
			}
			else
			{
				DateRange.SetText(string.Empty);
			}
		}
		if(Icon != null)
		{
			// If no material exists for that banner id, the icon keeps its current material.
			Material mat = Resources.Load("UI/SalesIcons/si_" + cachedSale.BannerId, typeof(Material)) as Material;
			if(mat != null)
			{
				Icon.material = mat;	
			}
		}
	}

	void Update()
	{
		if(DateRange == null) return;
		if(cachedSale == null) return;

		if(cachedSale.EndDate > ServerTime.Now)
		{
			DateRange.SetText(string.Format("{0}", DisplayUtils.TimespanToLocalizedString(cachedSale.EndDate - ServerTime.Now)));
		}
		else
		{
			GameObject.Destroy(this.gameObject);
		}
	}
	
	public void OnPress()
	{
		ModalSaleNotice.Show(cachedSale);
		SoundManager.ExecuteSoundEvent("ModalMenuClick");
	}
}
