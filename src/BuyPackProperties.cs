/*
 * Shows a store product's price string on priceText; packNameText is not touched here.
 */
using UnityEngine;

public class BuyPackProperties : MonoBehaviour {
	public TextMesh packNameText;
	public TextMesh priceText;
	
	public void ChangePackProperties(SKProduct product)
	{
		priceText.text = product.price;
	}
}
