using Quaravel.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Encapsulates data related to a marketplace product.
	/// </summary>
	public class Product
	{
        string _productId;
		string _productCode;
		string _description;
		string _name;
        string _imageUrl;
		bool _isHidden;

		internal Product(JValue pPayload)
		{
			// The JSON productId is read as a number into _productCode. When missing it becomes
			// the string "-1".
			_productCode = pPayload["productId"].LongValue.GetValueOrDefault(-1).ToString();
            // The JSON productCode fills _productId. The swap with the lines around it is how the
            // fields are filled, so keep it in mind when reading ProductId.
            _productId = pPayload["productCode"].StringValue;
			_description = pPayload["description"].StringValue;
			_name = pPayload["name"].StringValue;
            // The image URL is never null: a missing value becomes an empty string.
            _imageUrl = (pPayload["imageUrl"].StringValue ?? string.Empty).ToString();
			// Products with no hidden field count as visible.
			_isHidden = pPayload["hidden"].BoolValue.GetValueOrDefault(false);

            // An empty id is forced to null and logged, so callers test ProductId for null only.
            if (string.IsNullOrEmpty(_productId))
            {
                _productId = null;
                Debug.LogError("Bad product data");
            }
		}

        /// <summary>
        /// Gets the product id, as specified in the app store and via the backend admin panel.
        /// </summary>
        /// <value>The product id.</value>
        public string ProductId
        {
            // May be null when the payload had no usable productCode.
            get
            {
                return _productId;
            }
        }

        /// <summary>
        /// Gets the product code.
        /// </summary>
        /// <value>The product code.</value>
		public string ProductCode
		{
			// Holds the numeric JSON productId as text, or "-1" when it is missing.
			get
			{
				return _productCode;
			}
		}

        /// <summary>
        /// Gets the description of the product.
        /// </summary>
        /// <value>The description.</value>
		public string Description
		{
			get
			{
				return _description;
			}
		}

        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        /// <value>The name.</value>
		public string Name
		{
			get
			{
				return _name;
			}
		}

        /// <summary>
        /// Gets the URL for the product image. Product images are hosted with the content server.
        /// </summary>
        /// <value>The image URL.</value>
        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is hidden. If a product is hidden, it should not be purchasable, and not displayed in the store, but could be associated with local account benefits, such as a minimum token balance limit.
        /// </summary>
        /// <value><c>true</c> if this instance is hidden; otherwise, <c>false</c>.</value>
		public bool IsHidden
		{
			get
			{
				return _isHidden;
			}
		}

        /// <summary>
        /// Returns a <see cref="System.String"/> this instance.
        /// </summary>
        /// <returns>The <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return string.Format("[Product: ProductId={0}, ProductCode={1}, IsHidden={2}, Name={3}, Description={4}, ImageUrl={5}]", ProductId, ProductCode, IsHidden, Name, Description, ImageUrl);
        }
    }
}
