using System.Collections.Generic;
using UnityEngine;
using TalviNia.Store;
using Rules;
using System.Linq;

namespace TalviNia.Store {
public class CarnageRarityNameDecorator : UIDecorator {
    public UILabel title;
    public override void Decorate(Dictionary<string, object> metaData)
    {
		if(metaData.ContainsKey("purchaseItem"))
		{
			var item = metaData["purchaseItem"] as PurchaseItem;
			string name;
			// Last dot-separated part, cut at the first underscore, so "WG.C_D" and "A.B.C_D" give
			// "C".
			if(item.name.Contains('.')) //Remove any prefix like 'WG.'
				name = item.name.Split('.').Last().Split('_')[0];
			else
				name = item.name.Split('_')[0];
			var wargear = RulesManager.Instance().GetByName<Wargear>(name, true);
			int rarity = wargear.rarity;
			Color nameColor = Singleton<GameManager>.Instance.SessionData.rarityColors.GetNameColor(rarity);
			title.color = nameColor;
			title.text = title.text.ToUpper();
		}
    }
}
}
