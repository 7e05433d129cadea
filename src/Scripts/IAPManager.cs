/*
 * Wraps Unity IAP for the game. Start registers the products from IAPConfig.itemList and begins
 * initialisation, OnInitialized keeps the controller, PurchaseButtonClick starts a purchase, and
 * the store answers through ProcessPurchase or OnPurchaseFailed. ProcessPurchase validates the
 * receipt, grants the product by id, and fires listeners added through RegisterPurchaseEvent. The
 * static hasUserAction flag is set when the player starts a purchase and cleared on failure, on an
 * invalid receipt and after a success. It decides whether coins are granted, analytics logged and
 * success listeners called. The loading view shown at purchase start is hidden on any outcome or
 * when focus returns.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Mini;

/// <summary>
/// 游戏的IAP功能的产品在IAPConfig的itemList中配置
/// </summary>
public class IAPManager:MonoBehaviour,IStoreListener
{
	/// <summary>
	/// Null until OnInitialized runs; purchase, restore and AllProducts each test it before use.
	/// </summary>
	private IStoreController m_Controller;//Unity IAP 控制层
	private IAppleExtensions m_AppleExtensions;
	CrossPlatformValidator validator;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no live instance exists.
	/// </summary>
	public static IAPManager instance;
	/// <summary>
	/// Cleared in OnPurchaseFailed, on an invalid receipt and after each successful purchase.
	/// </summary>
	public static bool hasUserAction;//防止内购界面打开时被再次初始化
  
	bool hasRestoreClicked;
 
	private bool IsInitialized ()
	{
		return m_Controller != null;
	}
  
	void Awake ()
	{
		instance = this;
	}
  
	void OnDestroy ()
	{
		instance = null;
	}
  
	void Start ()
	{
		StandardPurchasingModule module = StandardPurchasingModule.Instance ();
		ConfigurationBuilder builder = ConfigurationBuilder.Instance (module);

		// Items with an iOS id get a per-store id map, item.id on Google Play and item.id_ios on
		// the App Store. Otherwise item.id is used on every store.
		foreach (var item in IAPConfig.itemList) {	
			if (!string.IsNullOrEmpty (item.id_ios)) {
				builder.AddProduct (item.id, item.type, new IDs (){{item.id, GooglePlay.Name}, {item.id_ios, AppleAppStore.Name}});
			} else {
				builder.AddProduct (item.id, item.type);
			}

		}

		// Initialisation is asynchronous; the outcome arrives later in OnInitialized or
		// OnInitializeFailed.
		UnityPurchasing.Initialize (this, builder);
	}
  
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		m_Controller = controller;
		m_AppleExtensions = extensions.GetExtension<IAppleExtensions> ();
      
		LogUtil.Log ("[TestInfo] IAP OnInitialized:success");
		// Localised prices reach IAPConfig only here, so they exist only after a successful
		// initialisation.
		IAPConfig.InitLocalizedPrice (controller.products.all);

		// The product listing is logged only in debug builds.
		if (Debug.isDebugBuild) {
			LogUtil.Log ("[TestInfo] Available items:");
			foreach (var item in controller.products.all) {
				if (item.availableToPurchase) {
					LogUtil.Log ("[TestInfo]" + string.Join (" - ",
					                                         new[] {
							item.metadata.isoCurrencyCode,
							item.metadata.localizedPrice.ToString (),
							item.metadata.localizedPriceString,
							item.definition.id						
						})
					);
				}
			} 
		}
		
	
		
	}
	    
	public void OnInitializeFailed (InitializationFailureReason error)
	{
		LogUtil.Log ("[TestInfo] Billing failed to initialize!");
		// Reasons without a case below get only the generic log line above.
		switch (error) {
		case InitializationFailureReason.AppNotKnown:
			LogUtil.LogError ("[TestInfo] Is your App correctly uploaded on the relevant publisher console?");
			break;
		case InitializationFailureReason.PurchasingUnavailable:
			LogUtil.Log ("[TestInfo] Billing disabled!");
			break;
		case InitializationFailureReason.NoProductsAvailable:
			LogUtil.Log ("[TestInfo] No products available for purchase!");
			break;
		}
	}
 
	/// <summary>
	/// Multicast delegates built by RegisterPurchaseEvent; null while no listener is registered.
	/// </summary>
	System.Action<Product> purchaseSuccesAction;
	System.Action<PurchaseFailureReason> purchaseFailAction;
	/// <summary>
	/// Both fields are overwritten by each PurchaseButtonClick and read when the purchase
	/// completes, so only the latest source is kept.
	/// </summary>
	IAPPage iAPPage;//打开内购页面的来源
	IAPFrom iAPFrom;//内购数据上传
	//Unity IAP回掉购买失败
	public void OnPurchaseFailed (Product item, PurchaseFailureReason failureReason)
	{
		LogUtil.Log ("[TestInfo] Purchase failed: " + item.definition.id);
		LogUtil.Log (failureReason);
		ReportError.Report(string.Format("IAP:OnPurchaseFailed,productID:{0}---{1}",item.definition.id,failureReason));
		
		
		// Once cleared, a later ProcessPurchase with no new click grants no coins and fires no
		// success listeners.
		hasUserAction = false;

		ShopLoadingView.Hide ();


		// Failure listeners receive only the reason, not the product.
		if (purchaseFailAction != null) {
			purchaseFailAction (failureReason);
		}
	}

	//Unity IAP回掉购买成功
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		LogUtil.Log ("[TestInfo] 购买成功: " + e.purchasedProduct.definition.id);
		LogUtil.Log ("[TestInfo] Receipt: " + e.purchasedProduct.receipt);
		ReportError.Report (string.Format ("IAP:ProcessPurchase,productID:{0}", e.purchasedProduct.definition.id));
			// Hidden before validation, so the loading view closes whether or not the receipt
			// passes.
			ShopLoadingView.Hide ();

		//收据校验
		try {
			var appIdentifier = Application.identifier;
			// A validator is built per purchase from the tangle data and the app identifier.
			// Validate throws when the receipt does not pass, which sends control to the catch
			// below.
			validator = new CrossPlatformValidator (GooglePlayTangle.Data (), AppleTangle.Data (), UnityChannelTangle.Data (), appIdentifier);
			// On Apple stores, receipts contain multiple products.
			IPurchaseReceipt[] result = validator.Validate (e.purchasedProduct.receipt);
			// For informational purposes, we list the receipt(s)
			LogUtil.Log ("[TestInfo] 校验成功 Receipt is valid. Contents:");
			foreach (IPurchaseReceipt productReceipt in result) {
				LogUtil.Log ("[TestInfo] " + productReceipt.productID);
				LogUtil.Log ("[TestInfo] " + productReceipt.purchaseDate);
				LogUtil.Log ("[TestInfo] " + productReceipt.transactionID);
          
			}
		} catch (Exception exception) {
			LogUtil.Log ("[TestInfo] 校验不成功:Invalid receipt, not unlocking content. " + exception);
        
		
			hasUserAction = false;

			ReportError.Report(
				string.Format("ProcessPurchase:{0}-{1}-{2}",
				              e.purchasedProduct.definition.id,
				              e.purchasedProduct.receipt,
				              exception.Message)
			);

			// Complete tells Unity IAP the transaction is finished so it is not delivered again,
			// even though nothing was granted on this path.
			return PurchaseProcessingResult.Complete;
		}
      
		//购买成功
		try {
			// Exceptions while granting are reported, and Complete is still returned below, so the
			// store does not redeliver the purchase.
			OnPurchaseSuccess (e.purchasedProduct);
		} catch (System.Exception exception) {
			
		
			ReportError.Report (string.Format("OnPurchaseSuccess:{0}-{1}", e.purchasedProduct.definition.id, exception.Message));
		}
      
		return PurchaseProcessingResult.Complete;
	}
  
	public void RestoreButtonClick ()
	{
		LogUtil.LogError ("[TestInfo] 开始restore");
		// Restore needs an initialised controller, because m_AppleExtensions is only set in
		// OnInitialized.
		if (m_Controller == null) {
			LogUtil.LogError ("[TestInfo] RestorePurchases FAIL.Purchasing is not initialized");
			return;
		}
      
		hasRestoreClicked = true;
		
		// The callback only logs whether the restore succeeded.
		m_AppleExtensions.RestoreTransactions (OnTransactionsRestored);

	}
  
	void OnTransactionsRestored (bool success)
	{
		LogUtil.Log ("[TestInfo] Transactions restore:" + success);
	}
	
	public void PurchaseButtonClick (string productID, IAPPage page,IAPFrom iAPFrom)
	{
		LogUtil.LogError ("[TestInfo] 开始购买:" + productID);
		ReportError.Report(string.Format("IAP:PurchaseButtonClick,productID:{0}",productID));
		
		
		// ShopView's flag is set before the initialisation check, so it is true even when the
		// purchase is refused below.
		ShopView.hasUserAction = true;
		if (m_Controller == null) {
			LogUtil.LogError ("[TestInfo] Purchasing is not initialized");
			ShopMessageView.ShowMessage (MultiUtils.GetString ("str_Purchasingun"));
			return;
		}

		var product = m_Controller.products.WithID (productID);

         
		// WithID gives null for an unknown id. Both early returns happen before the loading view
		// is shown and before this class's hasUserAction is set.
		if (product == null) {
			LogUtil.LogError ("[TestInfo] No product has id " + productID);
			return;
		}
		if (!product.availableToPurchase) {
			LogUtil.LogError ("[TestInfo] Product is not available, id: " + productID);
			return;
		}
        
       
		// The loading view, user flag and purchase source are set before InitiatePurchase, so the
		// later ProcessPurchase callback can read them.
		ShopLoadingView.Show ();
		hasUserAction = true;

		this.iAPPage = page;
		this.iAPFrom = iAPFrom;
		m_Controller.InitiatePurchase (product);
      
	}
  
	void OnPurchaseSuccess (Product product)
	{
		LogUtil.Log (string.Format ("[TestInfo] 校验通过 OnPurchaseSuccess,hasUserAction:{0},product:{1}", hasUserAction, product.definition.id));
		// The grant runs before the success listeners, and the listeners fire only for
		// player-started purchases.
		OnPurchaseSuccess (product, iAPPage, iAPFrom);

		//触发购买成功回调
		if (hasUserAction && purchaseSuccesAction != null) {
			purchaseSuccesAction (product);
		}
		// The flag is reset after every success, so the next store callback counts as not
		// player-started unless a new click sets it again.
		hasUserAction = false;
		hasRestoreClicked = false;
	}



	public void OnPurchaseSuccess (Product product, IAPPage iAPPage, IAPFrom iAPFrom)
	{

		//购买成功的内容
		string package = null;

		//coin数量
		int coinCount = 0;
		// Any successful purchase, even an id not listed below, marks the user as a payer, which
		// makes DiscountLogic.NeedShow return false.
		GameData.IsRechargeUser = true;
		// Each id maps to a coin amount and a package label; an unlisted id leaves coinCount 0 and
		// package null. Example: 660_coins_no_ads_4_99 records the no-ads purchase, gives 660
		// coins and package 660_no_ads.
		switch (product.definition.id) {
		case "remove_ads_1_99":
			GameData.SetNoAdHasBought ();
			LogUtil.LogError ("[TestInfo] 给与 去广告 商品");
			package = "remove_ads";
			break;
		case "240_coins_1_99":
			coinCount = 240;
			package = "240";
			break;
		case "240_coins_0_99_discount":
			coinCount = 240;
			package = "240sale";
			break;
		case "660_coins_4_99":
			coinCount = 660;
			package = "660";
			break;

		case "660_coins_no_ads_4_99":
			GameData.SetNoAdHasBought ();

			//coin
			coinCount = 660;
			package = "660_no_ads";
			LogUtil.LogError ("[TestInfo] 给与 去广告 商品");
			break;

		case "1440_coins_no_ads_9_99":
			GameData.SetNoAdHasBought ();

			//coin
			coinCount = 1440;
			package = "1440_no_ads";
			LogUtil.LogError ("[TestInfo] 给与 去广告 商品");
			break;

		case "1440_coins_9_99":
			coinCount = 1440;
			package = "1440";
			break;
		case "3120_coins_19_99":
			coinCount = 3120; 
			package = "3120";
			break;


		case "3120_coins_no_ads_19_99":
			GameData.SetNoAdHasBought ();
			//coin
			coinCount = 3120;
			package = "3120_no_ads";
			LogUtil.LogError ("[TestInfo] 给与 去广告 商品");
			break;
		case "480_coins_1_99_discount":
			//促销又固定金币数量
			coinCount = 480;
			package = "480promotion";
			break;
		}

		//全局购买成功处理
		if (hasUserAction) {


		

			//给与金币
			if (coinCount > 0) {
				// Coins and analytics apply only when hasUserAction is true, while the no-ads
				// grant above always applies. Coins are credited after a delay chosen by the page
				// that opened the purchase.
				float delayTime = GetCoinDelayTime (iAPPage);
				GameData.GetPlayerData ().AddCoin (coinCount, enCoinChangeType.shop, true, delayTime);

				LogUtil.LogError ("[TestInfo] 给与 " + coinCount + "金币 商品");
			}

			//内购数据上传
			Dictionary<string,object> custom = new Dictionary<string, object> ();
			custom.Add ("From", iAPFrom.ToString ());
			custom.Add ("Package", package);

		
            // The price is logged in the store's localised amount and currency code, with From and
            // Package as extra fields.
            FBAnalytics.LogPurchase((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, custom);
		}

	}

	/// <summary>
	/// Example: Promotion gives 0.5 seconds, Shop gives 1.2 seconds, and any other page gives 0.
	/// </summary>
	public static float GetCoinDelayTime (IAPPage source)
	{
		float delayTime = 0;
		if (source == IAPPage.Promotion) {
			delayTime = 0.5f;
		}
		//ShopView弹出时
		if (source == IAPPage.Shop) {
			delayTime = 1.2f;
		}
		return delayTime;
	}

	/// <summary>
	/// Returns an empty array, not null, before initialisation.
	/// </summary>
	public Product[] AllProducts ()
	{
		if (m_Controller != null) {
			return m_Controller.products.all;
		}
		return new Product[]{ };
	}


	/// <summary>
	/// Removal in UnRegisterPurchaseEvent matches by delegate, so callers must pass the same
	/// delegates they registered.
	/// </summary>
	public void RegisterPurchaseEvent (Action<Product> successAction, Action<PurchaseFailureReason> failAction)
	{
		purchaseSuccesAction += successAction;
		purchaseFailAction += failAction;
	}

	public void UnRegisterPurchaseEvent (Action<Product> successAction, Action<PurchaseFailureReason> failAction)
	{
		purchaseSuccesAction -= successAction;
		purchaseFailAction -= failAction;
	}

	/// <summary>
	/// Reads the sale start and end strings from the server config. It returns true only when now
	/// lies in [begin, end), with timeSpan set to end minus now; otherwise it returns false with
	/// TimeSpan.Zero. Example: a sale from 10:00 to 12:00 at 11:30 gives true and 30 minutes.
	/// Convert.ToDateTime throws if a string does not parse.
	/// </summary>
	public static bool IsDuringShopPoro (out TimeSpan timeSpan)
	{
		shopSettings setting = MonoSingleton<ServerConfig>.Instance.ServerData.shopSettings;
		if (setting == null || string.IsNullOrEmpty (setting.saleBegin) || string.IsNullOrEmpty (setting.saleOver)) {
			timeSpan = TimeSpan.Zero;
			return false;
		}
		DateTime begin = Convert.ToDateTime (setting.saleBegin);
		DateTime end = Convert.ToDateTime (setting.saleOver);
		DateTime currentTime = DateTime.Now;	
		if (currentTime >= begin && currentTime < end) {
			timeSpan = end - currentTime;
			return true;
		} else {
			timeSpan = TimeSpan.Zero;
			return false;
		}
	}

	/// <summary>
	/// Uses the same saleBegin and saleOver settings and the same window test as IsDuringShopPoro.
	/// </summary>
	public static bool IsDuringNewPlayerPoro (out TimeSpan timeSpan)
	{
		shopSettings setting = MonoSingleton<ServerConfig>.Instance.ServerData.shopSettings;
		if (setting == null || string.IsNullOrEmpty (setting.saleBegin) || string.IsNullOrEmpty (setting.saleOver)) {
			timeSpan = TimeSpan.Zero;
			return false;
		}
		DateTime begin = Convert.ToDateTime (setting.saleBegin);
		DateTime end = Convert.ToDateTime (setting.saleOver);
		DateTime currentTime = DateTime.Now;	
		if (currentTime >= begin && currentTime < end) {
			timeSpan = end - currentTime;
			return true;
		} else {
			timeSpan = TimeSpan.Zero;
			return false;
		}
	}
	//支付中退出游戏再进入时隐藏加载界面,避免卡死
	void OnApplicationFocus (bool focus)
	{
		// Runs on every focus change, but only regaining focus hides the view.
		if (focus) {
			ShopLoadingView.Hide ();
		}
	}
}
