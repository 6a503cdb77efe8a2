/*
 * Builds the Google developer payload: a JSON object whose "fromId" is the user id converted to a
 * 64-bit integer.
 */
using System;
using Quaravel.JSON;

namespace Quaravel
{
    public static class PaymentExtensions
    {
        public static string GoogleDeveloperPayload(this UserInfo pUserInfo)
        {
            var jsonBuilder = new JValue
            {
                {"fromId", new JValue(Convert.ToInt64(pUserInfo.UserId)) }
            };
            return jsonBuilder.Format();
        }
    }
}
