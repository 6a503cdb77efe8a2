using EVDAFEN.JSON;

namespace EVDAFEN
{
	/// <summary>
	/// One product in the purchase history. ToString packs it as JSON; Unpack reads that back.
	/// </summary>
	public class PurchaseItem
	{
		public string ProductSKU { get; set; }
		public int quantity;
		public string title;
		public string description;
		public string price;

		public void Unpack(string pPacked)
		{
			JValue packed = JValue.Decode(pPacked);
			if (packed == null || !packed.IsObject)
			{
				return;
			}

			ProductSKU = packed["sku"];
			quantity = packed["quantity"];
			title = packed["title"];
			description = packed["description"];
			price = packed["price"];
		}

		public override string ToString()
		{
			JValue packed = JValue.EmptyObject;
			packed["sku"] = ProductSKU;
			packed["quantity"] = quantity;
			packed["title"] = title;
			packed["description"] = description;
			packed["price"] = price;
			return packed.Encode();
		}
	}
}
