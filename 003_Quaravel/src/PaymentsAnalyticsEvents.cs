/*
 * Converts payment notifications from the marketing dispatcher into analytics events. A completed
 * store purchase on either platform becomes a transaction event, and detected payment tampering
 * becomes pgsHack. Purchase parameters are gathered with EventBuilder, which nests ProductBuilder
 * values as dictionaries. Restored purchases send nothing. LogHack sends the same pgsHack event
 * for a name passed in directly, outside the dispatcher. Clear removes the three subscriptions
 * that the constructor adds.
 */
using System;
using System.Collections.Generic;
using Quaravel.DeltaDNA;

namespace Quaravel
{
	namespace Marketing
	{
		internal class PaymentsAnalyticsEvents
		{
            private MarketingEventDispatcher _marketingEventDispatcher;
            private Analytics _analytics;

            public PaymentsAnalyticsEvents(MarketingEventDispatcher pMarketingEventDispatcher, Analytics pAnalytics)
            {
                _marketingEventDispatcher = pMarketingEventDispatcher;
                _analytics = pAnalytics;

                //Listen for marketing events
                _marketingEventDispatcher.Subscribe(MarketingEventType.AppleIAPSucceeded, OnMarketingEvent);
                _marketingEventDispatcher.Subscribe(MarketingEventType.GoogleIAPSucceeded, OnMarketingEvent);
                _marketingEventDispatcher.Subscribe(MarketingEventType.PaymentHacked, OnMarketingEvent);
            }

            internal void Clear()
            {
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.AppleIAPSucceeded, OnMarketingEvent);
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.GoogleIAPSucceeded, OnMarketingEvent);
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.PaymentHacked, OnMarketingEvent);
            }

            //MarketingEvent handler
            private void OnMarketingEvent(MarketingEventType pType, EventArgs pArgs)
            {
                switch (pType)
                {
                    case MarketingEventType.AppleIAPSucceeded:
                        SendAppleIAPSucceededTransactionEvent(pArgs as AppleIAPSucceededEventArgs);
                        break;
                    case MarketingEventType.GoogleIAPSucceeded:
                        SendGoogleIAPSucceededTransactionEvent(pArgs as GoogleIAPSucceededEventArgs);
                        break;
                    case MarketingEventType.PaymentHacked:
                        SendPaymentHackedTransactionEvent(pArgs as PaymentsHackedEventArgs);
                        break;
                }
            }

            /**
			 * Send a pgsHack event indicating a player has been hacked.
			 */
	        private void SendPaymentHackedTransactionEvent(PaymentsHackedEventArgs pEventArgs)
	        {
                var paramsDict = new Dictionary<string, object>();

                paramsDict["pgsWhatWasHacked"] = pEventArgs.HackedDescription;
                // pgsHack carries one parameter, which describes what was tampered with and is
                // taken from the event arguments.
                _analytics.SendGameEvent("pgsHack", paramsDict);
            }

	        //Apple IAP
            private void SendAppleIAPSucceededTransactionEvent(AppleIAPSucceededEventArgs pEventArgs)
            {
                // Restored purchases return before anything is built, so no transaction event is
                // sent for them.
                if (pEventArgs.IsRestore == true) //DO NOT send Apple IAP Transaction events for IAPs that were restored
                    return;

                // Send inAppPayment with transaction detail.
                EventBuilder iapParams = new EventBuilder()
                    .AddParam("transactionName", pEventArgs.ProductId)
                    .AddParam("transactionID", pEventArgs.AppleTransactionId)
                    .AddParam("transactorID", string.Empty)
                    .AddParam("productID", pEventArgs.ProductId)
                    .AddParam("transactionServer", "APPLE")
                    .AddParam("transactionReceipt", pEventArgs.Receipt)
                    .AddParam("transactionType", "PURCHASE")
                    .AddParam("productsReceived", new ProductBuilder())
                    .AddParam("productsSpent", new ProductBuilder().AddRealCurrency(pEventArgs.CurrencyCode, pEventArgs.Price.TransactionEventFormat()));

                // EventBuilder drops any parameter whose value is null, so a null receipt, for
                // example, leaves transactionReceipt out. transactorID is present as an empty
                // string, productsReceived is an empty product dictionary, and productsSpent
                // records the price as real currency in the purchase's currency code, formatted by
                // TransactionEventFormat.
                _analytics.SendGameEvent("transaction", iapParams.ToDictionary());
            }

            //Google IAP
            private void SendGoogleIAPSucceededTransactionEvent(GoogleIAPSucceededEventArgs pEventArgs)
            {
                // This follows the same layout as the event above, except that transactionID comes
                // from the order ID, the server label is GOOGLE, and the receipt field carries the
                // purchase signature. Restored purchases again send nothing.
                if (pEventArgs.IsRestore == true) //DO NOT send Google IAP Transaction events for IAPs that were restored
                    return;

                // Send inAppPayment with transaction detail.
                EventBuilder iapParams = new EventBuilder()
                    .AddParam("transactionName", pEventArgs.ProductId)
                    .AddParam("transactionID", pEventArgs.OrderId)
                    .AddParam("transactorID", string.Empty)
                    .AddParam("productID", pEventArgs.ProductId)
                    .AddParam("transactionServer", "GOOGLE")
                    .AddParam("transactionReceipt", pEventArgs.Signature)
                    .AddParam("transactionType", "PURCHASE")
                    .AddParam("productsReceived", new ProductBuilder())
                    .AddParam("productsSpent", new ProductBuilder().AddRealCurrency(pEventArgs.CurrencyCode, pEventArgs.Price.TransactionEventFormat()));

                // The builder's dictionary is handed straight to analytics as the event's
                // parameter set.
                _analytics.SendGameEvent("transaction", iapParams.ToDictionary());
            }

            /// <summary>
            /// Sends the same pgsHack event and key as the dispatcher path, using the given
            /// variable name as the description.
            /// </summary>
            public void LogHack(string pHackedVariableName)
            {
                Dictionary<string, object> paramsDict = new Dictionary<string, object>();
                paramsDict["pgsWhatWasHacked"] = pHackedVariableName;
                _analytics.SendGameEvent("pgsHack", paramsDict);
            }
        }
	}
}
