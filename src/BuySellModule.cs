/*
 * Drives a sell button and its price display. SetSellInfo shows the button and, from one canSell
 * flag, greys or whitens the price and caption text and turns the collider and UIButton on or off.
 * HideBuySellButton hides the button again. SetSellIcon shows one of three currency icons and
 * hides the other two.
 */
using Rules;
using UnityEngine;

public class BuySellModule : ModuleContext 
{
    public void HideBuySellButton()
    {
        GameObject sellButton = GetElement("sell", true);
        sellButton.SetActive(false);
    }
    public void SetSellInfo(bool canSell, string sellValue)
    {
        GameObject sellButton = GetElement("sell", true);
        sellButton.SetActive(true);

        // Set Sell Value
        {
            // Each looked-up part is null-checked, so a layout without a price label, collider,
            // UIButton or caption still gets its other parts updated.
            UILabel label = GetLabel("sell_value");
            
            if( label != null ) 
            {
                label.text = sellValue;

                if (canSell)
                {
                    label.color = Color.white;
                }
                else
                {
                    // When selling is not allowed the text is an opaque mid grey, 0.4 in each
                    // colour channel, the same grey used for the caption below.
                    label.color = new Color (0.4f, 0.4f, 0.4f, 1.0f);
                }
            }
        }

        {
            // Turning the collider off stops the button from receiving clicks while selling is not
            // allowed.
            UnityEngine.BoxCollider label = sellButton.GetComponent<UnityEngine.BoxCollider>();
            if( label != null )
            {
                if (canSell)
                {
                    label.enabled = true;
                }
                else
                {
                    label.enabled = false;
                }
            }
        }

        {
            // The second argument to SetState applies the Normal or Disabled look at once, so the
            // button's appearance matches isEnabled in the same frame.
            UIButton label = sellButton.GetComponent<UIButton>();
            if( label != null )
            {
                if (canSell)
                {
                    label.isEnabled = true;
                    label.SetState( UIButtonColor.State.Normal, true );
                }
                else
                {
                    label.isEnabled = false;
                    label.SetState( UIButtonColor.State.Disabled, true );
                }
            }
        }

        // Sell Label
        {
            UILabel label = GetLabel ("sell_label");
            if( label != null ) 
            {
                if (canSell)
                {
                    label.color = Color.white;
                }
                else
                {
                    label.color = new Color (0.4f, 0.4f, 0.4f, 1.0f);
                }
            }
        }
    }

    public void SetSellIcon(GameConst.Currency currencyType)
    {
        // Social currency maps to the PvP currency icon and Hard to the premium icon; any other
        // value falls to the default currency icon.
        switch (currencyType)
        {
            case ( GameConst.Currency.Social ):
                GetElement("sell_currency_icon", true).SetActive(false);
                GetElement("sell_premium_icon", true).SetActive(false);
                GetElement("sell_pvpCurrency_icon", true).SetActive(true);
                break;

            case ( GameConst.Currency.Hard ):
                GetElement("sell_currency_icon", true).SetActive(false);
                GetElement("sell_premium_icon", true).SetActive(true);
                GetElement("sell_pvpCurrency_icon", true).SetActive(false);
                break;

            default :
                GetElement("sell_currency_icon", true).SetActive(true);
                GetElement("sell_premium_icon", true).SetActive(false);
                GetElement("sell_pvpCurrency_icon", true).SetActive(false);
                break;
        }
    }
}
