using System.Collections.Generic;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Indicates an outcome of the purchase receipt verification process.
	/// </summary>
	public enum ReceiptVerificationResult
	{
		/// <summary>
		/// Purchase verification successfully passed.
		/// </summary>
		Succeeded,

		/// <summary>
		/// Purchase verification failed.
		/// </summary>
		Failed,

		/// <summary>
		/// An error occured during purchase verification.
		/// </summary>
		Error
	}

	/// <summary>
	/// Values start at 1, so the default value 0 matches no status.
	/// </summary>
	public enum TransactionStatus
	{
		CancelledReversal = 1,
		Completed,
		Denied,
		Expired,
		Failed,
		InProgress,
		PartiallyRefunded,
		Pending,
		Refunded,
		Reversed,
		Processed,
		Voided,
		Initial,
		Suspicious,
		Duplicate,
		Cancelled,
		Handshake,
		Queued
	}

	/// <summary>
	/// Specifies the required behaviour of an In-App Payments back-end.
	/// </summary>
	public interface IPaymentBackend
	{
		/// <summary>
		/// Perform an Asynchronous HTTP POST request to the backend for Google IAP and return the result.
		/// Note: This backend method does NOT process the IAP, it is only used to verify it server-side. 
		/// </summary>
		Async<ReceiptVerificationResult> VerifyGoogleIAP(string pJSONData, string pSignature, string pGoogleBillingVersion);

		/// <summary>
		/// Unlike the Verify methods, these also take the user id.
		/// </summary>
		Async<ReceiptVerificationResult> ProcessGoogleIAP(string pUserId, string pJSONData, string pSignature, string pGoogleBillingVersion);

		/// <summary>
		/// Perform an Asynchronous HTTP POST request to the back-end for Apple IAP and return the result.
		/// Note: This backend method does NOT process the IAP, it is only used to verify it server-side. 
		/// </summary>
		Async<ReceiptVerificationResult> VerifyAppleIAP(string pReceipt);

		Async<ReceiptVerificationResult> ProcessAppleIAP(string pUserId, string pReceipt, string pAppleCurrencyCode, float pPrice, string pAppleTransactionID);

		Async<List<Product>> GetProductList();

		/// <summary>
		/// Callers can check this before calling the Verify or Process methods.
		/// </summary>
		Async<bool> IsReceiptVerifactionAvailable();
	}
}
