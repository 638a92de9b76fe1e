/*
 * Forwards store requests to native StoreKit functions linked into the iOS player. Every method
 * acts only on the iPhone player platform and does nothing elsewhere. On other platforms
 * CanMakePayments returns false, so payments read as unavailable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class StoreKitBinding 
{
	[DllImport("__Internal")]
	extern static private bool _InitializeStore();
	
	[DllImport("__Internal")]
	extern static private bool _CanMakePayments();
	
	[DllImport("__Internal")]
	extern static private void _RequestProductData(string[] productIdentifiers, int productsSize);

	[DllImport("__Internal")]
	extern static private void _PurchaseNonConsumableProduct(string productIdentifier);
	
	[DllImport("__Internal")]
	extern static private void _RestoreCompletedTransactions();
	
	public static void InitializeStore()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			// The bool returned by the native call is discarded.
			_InitializeStore();
		}
	}
	
	public static bool CanMakePayments()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			return _CanMakePayments();
		}
		return false;
	}

	public static void RequestProductData(List<string> productIdentifiers) 
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			// Marshaling passes the array without its length, so the count goes alongside as a
			// separate argument.
			_RequestProductData(productIdentifiers.ToArray(), productIdentifiers.Count);
		}
	}

	public static void PurchaseNonConsumableProduct(string productIdentifier) 
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			_PurchaseNonConsumableProduct(productIdentifier);
		}
	}

	public static void RestoreCompletedTransactions() 
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			_RestoreCompletedTransactions();
		}
	}
}
