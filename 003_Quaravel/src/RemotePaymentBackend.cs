/*
 * Sends in-app purchase receipts and product queries to a remote payment service and turns its
 * JSON replies into results. Each public method builds a path from the host configuration's
 * payment path, sends a request through the remote, and maps the response in a continuation on the
 * returned async. In receipt methods, a success flag of true gives Succeeded, false gives Failed,
 * and a failed request or a null flag gives Error. The verify calls use the plain submit, while
 * the process calls and the product list use the authenticated variants, and the process calls
 * also send the user id as a number.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{

public class RemotePaymentBackend : IPaymentBackend
{
    private IRemote _remote;
    private HostConfiguration _hostConfig;
    /// <summary>
    /// Appended as the last path segment of every receipt and product path, but not of the status
    /// path.
    /// </summary>
    private string _clientId;


    public RemotePaymentBackend(IRemote pRemote, HostConfiguration pConfiguration, string pClientId)
    {
        _remote = pRemote;
        _hostConfig = pConfiguration;
        _clientId = pClientId;
    }

    public Async<ReceiptVerificationResult> VerifyGoogleIAP(string pJSONData, string pSignature, string pGoogleBillingVersion)
    {
        // With a payment path "pay" and client id "abc", this yields
        // "pay/android/verifyreceipt/abc".
        string relativePath = String.Format("{0}/android/verifyreceipt/{1}", _hostConfig.PaymentPath, _clientId);

        // The purchase JSON is UTF-8 encoded and then base64 encoded, so it travels as one string
        // field in the request body.
        byte[] bytes = Encoding.UTF8.GetBytes(pJSONData);
        string base64Str = StringExtensions.Base64Encode(bytes);

        Dictionary<string, JValue> jsonObj = new Dictionary<string, JValue>
        {
            {"data", new JValue(base64Str)},
            {"signature", new JValue(pSignature)},
            {"version", new JValue(pGoogleBillingVersion)}
        };

        JValue requestData = new JValue(jsonObj);

        return _remote.Submit(relativePath, requestData).Then(pResponse => 
        {
            if (pResponse.IsSuccessful)
            {
                // A null flag matches neither branch below and falls through to Error.
                bool? verified = pResponse.Payload["verified"].BoolValue;

                if (verified == true)
                {
                    return ReceiptVerificationResult.Succeeded;
                }
                else if (verified == false)
                {
                    return ReceiptVerificationResult.Failed;
                }
            }

            return ReceiptVerificationResult.Error;
        });
    }

    public Async<ReceiptVerificationResult> ProcessGoogleIAP(string pUserId, string pJSONData, string pSignature, string pGoogleBillingVersion)
    {
        string relativePath = String.Format("{0}/android/processreceipt/{1}", _hostConfig.PaymentPath, _clientId);

        byte[] bytes = Encoding.UTF8.GetBytes(pJSONData);
        string base64Str = StringExtensions.Base64Encode(bytes);

        Dictionary<string, JValue> jsonObj = new Dictionary<string, JValue>
        {
            {"data", new JValue(base64Str)},
            {"signature", new JValue(pSignature)},
            {"version", new JValue(pGoogleBillingVersion)},
            {"subscriber_id", new JValue(Convert.ToInt64(pUserId))}
        };

        JValue requestData = new JValue(jsonObj);

        return _remote.SubmitAuthenticated(relativePath, requestData).Then(pResponse => 
        {
            // Unlike the verify call, this one also requires a JSON response before the payload is
            // read.
            if (pResponse.IsSuccessful && pResponse.IsJson)
            {
                bool? verified = pResponse.Payload["verified"].BoolValue;

                if (Connect.EnableDebugLogging)
                {
                    if (verified != null)
                        Debug.Log(String.Format("Google IAP signature verification result: {0}", verified));
                    else
                        Debug.Log(String.Format("Google IAP signature verification result: null"));
                }

                // The transaction is checked before the flag, so a missing or malformed
                // transaction gives Error even when verification reports false.
                JValue transaction = pResponse.Payload["transaction"];

                // Only an array of exactly one transaction passes this check.
                if (!transaction.IsArray || transaction.AsList.Count != 1)
                {
                    Debug.LogError("Payload did not contain expected value, unable to retrieve receipt verification result");
                    Debug.Log("Payload: " + pResponse.Payload.ToString());
                    return ReceiptVerificationResult.Error;
                }

                if (verified == true)
                {
                    // A missing status becomes -1, which matches neither accepted status, so the
                    // result is Failed.
                    TransactionStatus status = (TransactionStatus)(transaction.AsList[0].AsDictionary["transactionStatus"].IntValue ?? -1);

                    if (Connect.EnableDebugLogging)
                    {
                        Debug.Log(String.Format("Transaction status: {0}", status));
                        Debug.Log(String.Format("Transaction payload: {0}", transaction.ToString()));
                    }                

                    // A queued transaction counts as success as well as a completed one.
                    if (status.Equals(TransactionStatus.Queued) || status.Equals(TransactionStatus.Completed))
                    {
                        return ReceiptVerificationResult.Succeeded;
                    }

                    this.LogErrorCode(transaction);

                    return ReceiptVerificationResult.Failed;
                }
                else if (verified == false)
                {
                    if (Connect.EnableDebugLogging)
                        Debug.Log("Receipt verification failed in process android iap purchase");
                    
                    this.LogErrorCode(transaction);

                    return ReceiptVerificationResult.Failed;
                }
            }

            return ReceiptVerificationResult.Error;
        });
    }

    /// <summary>
    /// Reads the first list element without checking it. Both callers reach this only after
    /// confirming the transaction is a one-element array. A missing error code is logged as -1.
    /// </summary>
    private void LogErrorCode(JValue pTransaction)
    {
        int errorCode = (pTransaction.AsList[0].AsDictionary["errorCode"].IntValue ?? -1);
        string errorCodeMessage = "Google IAP transaction error code: " + errorCode;
        Debug.LogError(errorCodeMessage);
    }

    public Async<ReceiptVerificationResult> VerifyAppleIAP(string pReceipt)
    {
        string relativePath = String.Format("{0}/ios/verifyreceipt/{1}", _hostConfig.PaymentPath, _clientId);

        Dictionary<string, JValue> jsonObj = new Dictionary<string, JValue>
        {
            {"receipt", new JValue(pReceipt)},
        };

        JValue requestData = new JValue(jsonObj);

        return _remote.Submit(relativePath, requestData).Then(pResponse => 
        {
            if (pResponse.IsSuccessful)
            {
                bool? success = pResponse.Payload["success"].BoolValue;
                if (success == true)
                {
                    return ReceiptVerificationResult.Succeeded;
                }
                else if (success == false)
                {
                    return ReceiptVerificationResult.Failed;
                }
            }

            return ReceiptVerificationResult.Error;
        });
    }

    public Async<ReceiptVerificationResult> ProcessAppleIAP(string pUserId, string pReceipt, string pAppleCurrencyCode, float pPrice, string pAppleTransactionID)
    {
        // As on the Android path, the user id is converted to a long and can throw before the
        // request is sent.
        string relativePath = String.Format("{0}/ios/processreceipt/{1}", _hostConfig.PaymentPath, _clientId);

        Dictionary<string, JValue> jsonObj = new Dictionary<string, JValue>
        {
            {"currency", new JValue(pAppleCurrencyCode)},
            {"price", new JValue(pPrice)},
            {"receipt", new JValue(pReceipt)},
            {"subscriber_id", new JValue(Convert.ToInt64(pUserId))},
            {"transaction_id", new JValue(pAppleTransactionID)}
        };

        JValue requestData = new JValue(jsonObj);

        return _remote.SubmitAuthenticated(relativePath, requestData).Then(pResponse => 
        {
            if (pResponse.IsSuccessful)
            {
                bool? success = pResponse.Payload["success"].BoolValue;
                if (success == true)
                {
                    return ReceiptVerificationResult.Succeeded;
                }
                else if (success == false)
                {
                    // The status is only logged. The result is Failed whatever its value, and a
                    // missing status shows as -1.
                    int appleStatus = pResponse.Payload["appleStatus"].IntValue ?? -1;

                    Debug.LogError("Apple IAP processing error. Apple status: " + appleStatus);

                    return ReceiptVerificationResult.Failed;
                }
            }

            return ReceiptVerificationResult.Error;
        });
    }

    public Async<List<Product>> GetProductList()
    {
        // This path has no platform segment, so "pay" and "abc" give "pay/abc".
        string relativePath = String.Format("{0}/{1}", _hostConfig.PaymentPath, _clientId);

        return _remote.FetchAuthenticated(relativePath).Then(pResponse => 
        {
            if (pResponse.IsSuccessful)
            {
                List<Product> products = new List<Product>();

                // Each element of the payload becomes one Product, in payload order.
                foreach (JValue jProduct in pResponse.Payload)
                {
                    products.Add(new Product(jProduct));
                }

                return products;
            }

            // A failed request yields null rather than an empty list, so callers must tell "no
            // products" apart from "request failed".
            return null;
        });
    }

    public Async<bool> IsReceiptVerifactionAvailable()
    {
        // The status path carries no client id.
        string relativePath = String.Format("{0}/status", _hostConfig.PaymentPath);

        return _remote.Fetch(relativePath).Then(pResponse => 
        {
            if (pResponse.IsSuccessful)
            {
                // True only when "online" is present and true. A null flag gives false, as does a
                // failed request, so an unreachable service reads the same as an offline one.
                return (pResponse.Payload["online"].BoolValue != null && pResponse.Payload["online"].BoolValue.Value);

            }

            return false;
        });
    }
}
}
