// Stand-in for the store's billing service: prices from a catalog the scene fills; every purchase stays unpaid.
using System.Collections.Generic;
using System.Globalization;

namespace StoreServices
{
    public class IapStore
    {
        public static readonly Dictionary<string, decimal> Products = new Dictionary<string, decimal>();

        private static readonly HashSet<string> s_Paid = new HashSet<string>();

        // "$1.99" for a catalog price of 1.99; "" for an unknown id.
        public string GetLocalizePrice(string productId)
        {
            decimal price;
            if (productId == null || !Products.TryGetValue(productId, out price))
            {
                return string.Empty;
            }
            return "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public bool IsPaid(string productId)
        {
            return productId != null && s_Paid.Contains(productId);
        }

        public static void SetPaidForTest(string productId)
        {
            s_Paid.Add(productId);
        }

        internal static void ResetState()
        {
            Products.Clear();
            s_Paid.Clear();
        }
    }
}
