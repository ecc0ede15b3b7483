// Stand-in for VoxelBusters NativePlugins (Billing, BillingProduct, BillingTransaction): the store answers unpaid; only a test's own call (Billing.TestSetPurchase) completes a purchase, and prices are unknown unless a test sets them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eBillingTransactionState
	{
		PURCHASED,
		FAILED,
		RESTORED,
		REFUNDED,
	}

	public enum eBillingTransactionVerificationState
	{
		NOT_CHECKED,
		SUCCESS,
		FAILED,
	}

	public class BillingProduct
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public string ProductIdentifier { get; set; }
		public bool IsConsumable { get; set; }
		/// <summary>0 while the store has not priced it.</summary>
		public float Price { get; set; }
		/// <summary>The price text the store shows; empty while unknown.</summary>
		public string LocalizedPrice { get; set; }
		public string CurrencyCode { get; set; }
		public string CurrencySymbol { get; set; }

		public BillingProduct()
		{
			Name = string.Empty;
			Description = string.Empty;
			ProductIdentifier = string.Empty;
			LocalizedPrice = string.Empty;
			CurrencyCode = string.Empty;
			CurrencySymbol = string.Empty;
		}

		public static BillingProduct Create(string productIdentifier, bool isConsumable)
		{
			return new BillingProduct { Name = productIdentifier, ProductIdentifier = productIdentifier, IsConsumable = isConsumable };
		}

		public BillingProduct Copy()
		{
			return (BillingProduct)MemberwiseClone();
		}

		public override string ToString()
		{
			return string.Format("[BillingProduct {0} price='{1}']", ProductIdentifier, LocalizedPrice);
		}
	}

	public class BillingTransaction
	{
		public string ProductIdentifier { get; set; }
		public DateTime TransactionDateUTC { get; set; }
		public DateTime TransactionDateLocal { get { return TransactionDateUTC.ToLocalTime(); } }
		public string TransactionIdentifier { get; set; }
		public string TransactionReceipt { get; set; }
		public eBillingTransactionState TransactionState { get; set; }
		public eBillingTransactionVerificationState VerificationState { get; set; }
		public string Error { get; set; }
		/// <summary>The store's purchase JSON (packageName, productId, purchaseToken, developerPayload...); empty when nothing was bought.</summary>
		public string RawPurchaseData { get; set; }
		public string DeveloperPayload { get; set; }

		public override string ToString()
		{
			return string.Format("[BillingTransaction {0} {1} {2}]", ProductIdentifier, TransactionState, Error);
		}
	}

	public class Billing
	{
		public delegate void RequestForBillingProductsCompletion(BillingProduct[] products, string error);
		public delegate void TransactionCompletion(BillingTransaction transaction);

		/// <summary>Answer to RequestForBillingProducts (next frame).</summary>
		public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;
		/// <summary>Answer to BuyProduct (next frame).</summary>
		public static event TransactionCompletion DidFinishProductPurchaseEvent;

		public const string ERROR_UNPAID = "unpaid: no purchase is made on this machine";

		private struct S_TestPrice
		{
			public string localized;
			public float price;
			public string currencyCode;
		}

		private static readonly Dictionary<string, S_TestPrice> s_TestPrice = new Dictionary<string, S_TestPrice>();
		private static readonly Dictionary<string, int> s_TestPurchase = new Dictionary<string, int>();
		private static readonly object s_Lock = new object();
		private static int s_TransactionSeq;

		private BillingProduct[] m_Products = new BillingProduct[0];

		/// <summary>The products the last request answered with.</summary>
		public BillingProduct[] Products { get { return m_Products; } }

		#region Test hooks (no game code calls these)

		/// <summary>Gives a product a store price (tests only). Without it the price stays unknown.</summary>
		public static void TestSetPrice(string productIdentifier, string localizedPrice, float price, string currencyCode)
		{
			lock(s_Lock)
				s_TestPrice[productIdentifier] = new S_TestPrice { localized = localizedPrice ?? string.Empty, price = price, currencyCode = currencyCode ?? string.Empty };
		}

		/// <summary>Lets the next <paramref name="count"/> purchases of a product complete (tests only).</summary>
		public static void TestSetPurchase(string productIdentifier, int count)
		{
			lock(s_Lock)
			{
				if(0 < count)
					s_TestPurchase[productIdentifier] = count;
				else
					s_TestPurchase.Remove(productIdentifier);
			}
		}

		/// <summary>Forgets every test price and allowed purchase.</summary>
		public static void TestReset()
		{
			lock(s_Lock)
			{
				s_TestPrice.Clear();
				s_TestPurchase.Clear();
			}
		}

		#endregion

		/// <summary>Asks the store about the given products; every one asked for comes back, priced only where a test set a price.</summary>
		public void RequestForBillingProducts(BillingProduct[] products)
		{
			List<BillingProduct> list = new List<BillingProduct>();
			if(null != products)
			{
				lock(s_Lock)
				{
					foreach(BillingProduct asked in products)
					{
						if(null == asked || string.IsNullOrEmpty(asked.ProductIdentifier))
							continue;
						BillingProduct p = asked.Copy();
						S_TestPrice price;
						if(s_TestPrice.TryGetValue(p.ProductIdentifier, out price))
						{
							p.LocalizedPrice = price.localized;
							p.Price = price.price;
							p.CurrencyCode = price.currencyCode;
						}
						else
						{
							p.LocalizedPrice = string.Empty;
							p.Price = 0f;
							p.CurrencyCode = string.Empty;
						}
						list.Add(p);
					}
				}
			}
			m_Products = list.ToArray();
			BillingProduct[] answer = m_Products;
			Debug.Log(string.Format("[NativePlugins] billing: {0} products requested", answer.Length));
			BestHTTP.FrameQueue.Post(() =>
			{
				// The error argument is always null here, so a product request never reports a
				// failure; the real plugin can answer a store query with an error text instead.
				if(null != DidFinishRequestForBillingProductsEvent)
					DidFinishRequestForBillingProductsEvent(answer, null);
			}, true);
		}

		/// <summary>Starts a purchase. It fails as unpaid unless a test allowed a purchase of this product.</summary>
		public void BuyProduct(string productIdentifier, string developerPayload)
		{
			BillingTransaction t = new BillingTransaction();
			t.ProductIdentifier = productIdentifier ?? string.Empty;
			t.TransactionDateUTC = DateTime.UtcNow;
			t.DeveloperPayload = developerPayload ?? string.Empty;
			t.VerificationState = eBillingTransactionVerificationState.NOT_CHECKED;

			bool paid = false;
			lock(s_Lock)
			{
				int left;
				if(s_TestPurchase.TryGetValue(t.ProductIdentifier, out left) && 0 < left)
				{
					paid = true;
					if(1 == left)
						s_TestPurchase.Remove(t.ProductIdentifier);
					else
						s_TestPurchase[t.ProductIdentifier] = left - 1;
				}
				if(paid)
				{
					int seq = ++s_TransactionSeq;
					string token = Guid.NewGuid().ToString("N");
					t.TransactionIdentifier = string.Format("TEST.{0:D4}", seq);
					t.TransactionState = eBillingTransactionState.PURCHASED;
					t.RawPurchaseData = string.Format("{{\"orderId\":{0},\"packageName\":{1},\"productId\":{2},\"purchaseTime\":{3},\"purchaseState\":0,\"developerPayload\":{4},\"purchaseToken\":{5}}}",
						Quote(t.TransactionIdentifier), Quote(NPSettings.Application.StoreIdentifier), Quote(t.ProductIdentifier),
						new DateTimeOffset(t.TransactionDateUTC).ToUnixTimeMilliseconds(), Quote(t.DeveloperPayload), Quote(token));
					t.TransactionReceipt = t.RawPurchaseData;
				}
				else
				{
					t.TransactionIdentifier = string.Empty;
					t.TransactionState = eBillingTransactionState.FAILED;
					t.RawPurchaseData = string.Empty;
					t.TransactionReceipt = string.Empty;
					t.Error = ERROR_UNPAID;
				}
			}
			Debug.Log(string.Format("[NativePlugins] billing: buy {0} -> {1}", t.ProductIdentifier, t.TransactionState));
			BestHTTP.FrameQueue.Post(() =>
			{
				if(null != DidFinishProductPurchaseEvent)
					DidFinishProductPurchaseEvent(t);
			}, true);
		}

		private static string Quote(string s)
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder("\"");
			foreach(char c in s ?? string.Empty)
			{
				if('"' == c || '\\' == c) b.Append('\\').Append(c);
				else if(c < ' ') b.AppendFormat("\\u{0:x4}", (int)c);
				else b.Append(c);
			}
			return b.Append('"').ToString();
		}
	}
}
