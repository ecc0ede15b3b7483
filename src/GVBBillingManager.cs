using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

/// <summary>
/// 인앱 결제 (VoxelBusters Billing).
/// Init asks the store about the shop table's products (SACSVShop rows with a product id) and
/// calls back once with the result or after the time-out; Buy starts a purchase and calls back
/// with the store's transaction.
/// </summary>
public class GVBBillingManager : GSingletonMono<GVBBillingManager>
{
	public enum E_BILLING_RESULT
	{
		Success,
		Fail,		// 결제 실패 / 취소
		NotReady,	// 상품 정보 없음
		Busy,		// 다른 결제 진행중
	}

	/// <summary>스토어 구매 정보(JSON)</summary>
	public class RawPurchaseData
	{
		public string orderId;
		public string packageName;
		public string productId;
		public long purchaseTime;
		public int purchaseState;
		public string developerPayload;
		public string purchaseToken;
	}

	private Dictionary<string, BillingProduct> m_hashProduct = new Dictionary<string, BillingProduct>();
	private List<Action<bool>> m_listInitCB = new List<Action<bool>>();
	private bool m_IsRequesting = false;
	private int m_nRequestID = 0;
	private bool m_IsRegister = false;

	private string m_strBuyProduct = null;
	private Action<E_BILLING_RESULT, BillingTransaction> m_callbackBuy = null;

	/// <summary>상품 정보 요청이 성공적으로 끝났는지</summary>
	public bool productRequestFinished { get; private set; }

	public override void Awake()
	{
		base.Awake();
		_Register();
	}

	private void OnDestroy()
	{
		if(m_IsRegister)
		{
			Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
			Billing.DidFinishProductPurchaseEvent -= OnDidFinishProductPurchase;
			m_IsRegister = false;
		}
	}

	/// <summary>
	/// 상품 정보 요청. callback(success) 은 한 번 불린다: 응답이 오거나 timeOut(초)이 지나면.
	/// 이미 받았으면 바로 true.
	/// </summary>
	public void Init(Action<bool> callback, float timeOut)
	{
		_Register();

		if(productRequestFinished)
		{
			if(null != callback)
				callback(true);
			return;
		}

		if(null != callback)
			m_listInitCB.Add(callback);
		if(m_IsRequesting)
			return;

		List<BillingProduct> listProduct = _GetShopProducts();
		if(0 == listProduct.Count)
		{
			Debug.LogWarning("GVBBillingManager: no in-app products in the shop table");
			_FinishInit(false);
			return;
		}

		m_IsRequesting = true;
		++m_nRequestID;
		NPBinding.Billing.RequestForBillingProducts(listProduct.ToArray());
		if(0f < timeOut)
			StartCoroutine(_OnTimeOut(m_nRequestID, timeOut));
	}

	/// <summary>받은 상품 정보와 진행중인 요청을 지운다 (대기중인 Init 콜백은 false).</summary>
	public void Reset()
	{
		productRequestFinished = false;
		m_hashProduct.Clear();
		++m_nRequestID;
		if(m_IsRequesting)
			_FinishInit(false);
	}

	/// <summary>스토어가 알려준 상품 (없으면 null)</summary>
	public BillingProduct GetProduct(string productID)
	{
		BillingProduct product = null;
		if(false == string.IsNullOrEmpty(productID))
			m_hashProduct.TryGetValue(productID, out product);
		return product;
	}

	/// <summary>결제 시작. callback(결과, 거래) 는 스토어가 답할 때 한 번.</summary>
	public void Buy(string productID, Action<E_BILLING_RESULT, BillingTransaction> callback, string payload)
	{
		if(null != m_callbackBuy)
		{
			if(null != callback)
				callback(E_BILLING_RESULT.Busy, null);
			return;
		}

		if(null == GetProduct(productID))
		{
			if(null != callback)
				callback(E_BILLING_RESULT.NotReady, null);
			return;
		}

		_Register();
		m_strBuyProduct = productID;
		m_callbackBuy = callback;
		NPBinding.Billing.BuyProduct(productID, payload);
	}

	private void _Register()
	{
		if(m_IsRegister)
			return;
		m_IsRegister = true;
		Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
		Billing.DidFinishProductPurchaseEvent += OnDidFinishProductPurchase;
	}

	private List<BillingProduct> _GetShopProducts()
	{
		List<BillingProduct> listProduct = new List<BillingProduct>();
		HashSet<string> hashID = new HashSet<string>();
		try
		{
			foreach(KeyValuePair<int, SACSVShop.S_Data> iter in GSingleton<SACSVManager>.Inst.shop.hashList)
			{
				string productID = iter.Value.product.value;
				if(false == string.IsNullOrEmpty(productID) && hashID.Add(productID))
					listProduct.Add(BillingProduct.Create(productID, true));
			}
		}
		catch(Exception e)
		{
			// 테이블이 아직 없다: 다음 Init 에서 다시
			Debug.LogWarning("GVBBillingManager: shop table not ready: " + e.Message);
		}
		return listProduct;
	}

	private IEnumerator _OnTimeOut(int requestID, float timeOut)
	{
		yield return new WaitForSecondsRealtime(timeOut);

		if(m_IsRequesting && requestID == m_nRequestID)
		{
			Debug.LogWarning("GVBBillingManager: product request timed out");
			_FinishInit(false);
		}
	}

	private void _FinishInit(bool success)
	{
		m_IsRequesting = false;
		Action<bool>[] callbacks = m_listInitCB.ToArray();
		m_listInitCB.Clear();
		for(int i = 0; i < callbacks.Length; ++i)
			callbacks[i](success);
	}

	private void OnDidFinishProductsRequest(BillingProduct[] products, string error)
	{
		if(false == m_IsRequesting)
			return;

		if(false == string.IsNullOrEmpty(error) || null == products)
		{
			Debug.LogWarning("GVBBillingManager: product request failed: " + error);
			_FinishInit(false);
			return;
		}

		m_hashProduct.Clear();
		for(int i = 0; i < products.Length; ++i)
		{
			if(null != products[i])
				m_hashProduct[products[i].ProductIdentifier] = products[i];
		}
		productRequestFinished = true;
		_FinishInit(true);
	}

	private void OnDidFinishProductPurchase(BillingTransaction transaction)
	{
		if(null == m_callbackBuy || null == transaction || transaction.ProductIdentifier != m_strBuyProduct)
			return;

		Action<E_BILLING_RESULT, BillingTransaction> callback = m_callbackBuy;
		m_callbackBuy = null;
		m_strBuyProduct = null;

		E_BILLING_RESULT eResult = eBillingTransactionState.PURCHASED == transaction.TransactionState ? E_BILLING_RESULT.Success : E_BILLING_RESULT.Fail;
		if(E_BILLING_RESULT.Success != eResult)
			Debug.LogWarning(string.Format("GVBBillingManager: purchase {0} {1}: {2}", transaction.ProductIdentifier, transaction.TransactionState, transaction.Error));
		callback(eResult, transaction);
	}
}
