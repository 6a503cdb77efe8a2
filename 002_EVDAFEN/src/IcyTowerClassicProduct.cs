/*
 * Defines a fixed catalogue of token packs, each pairing a store SKU with a token count. Price and
 * availability are looked up through the in-app purchasing service, fetched again on every read.
 * Each instance adds itself to AllProducts from its private constructor, which lets GetProduct
 * search the packs by SKU.
 */
using System.Collections.Generic;
using EVDAFEN;
using Quaravel.Localisation;

public class IcyTowerClassicProduct
{
	private string _SKU;
	private int _tokens;

	private IcyTowerClassicProduct(string SKU, int tokens)
	{
		_SKU = SKU;
		_tokens = tokens;
		AllProducts.Add(this);
	}

	/// <summary>
	/// Declared above the pack fields so the list exists when their initializers run. Static
	/// initializers run in text order, so moving this below them would leave the list null when the
	/// constructor calls Add.
	/// </summary>
	public static List<IcyTowerClassicProduct> AllProducts = new List<IcyTowerClassicProduct>();

	public static IcyTowerClassicProduct TokenPackSmall = new IcyTowerClassicProduct("com.belvotor.icytowerclassic.hc.small", 25);
	public static IcyTowerClassicProduct TokenPackMedium = new IcyTowerClassicProduct("com.belvotor.icytowerclassic.hc.medium", 100);
	public static IcyTowerClassicProduct TokenPackLarge = new IcyTowerClassicProduct("com.belvotor.icytowerclassic.hc.large", 250);
	public static IcyTowerClassicProduct TokenPackMassive = new IcyTowerClassicProduct("com.belvotor.icytowerclassic.hc.massive", 1000);

	public static IcyTowerClassicProduct GetProduct(string SKU)
	{
		foreach (IcyTowerClassicProduct product in AllProducts)
		{
			if (product.SKU == SKU)
			{
				return product;
			}
		}
		return null;
	}

	public string SKU { get{return _SKU;}}
	public int tokens { get{return _tokens;}}

	public string Price
	{
		get
		{
			IInAppPurchasingService purchasing = Services.GetService<IInAppPurchasingService>();
			// Falls back to the localised disabled text when there is no service or the service
			// has no readable price for this SKU.
			if (purchasing == null || string.IsNullOrEmpty(purchasing.GetReadablePrice(SKU)))
			{
				return (string)LocalisationManager.Instance.GetTextValue("gn.disabled");
			}
			return purchasing.GetReadablePrice(SKU);
		}
	}

	public bool Available
	{
		get
		{
			IInAppPurchasingService purchasing = Services.GetService<IInAppPurchasingService>();
			return purchasing != null && !string.IsNullOrEmpty(purchasing.GetReadablePrice(SKU));
		}
	}
}
