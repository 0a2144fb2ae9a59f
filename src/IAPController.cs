using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

/// <summary>
/// Unity IAP listener. It registers the product ids, starts purchases and grants their rewards into
/// userPreferences in ProcessPurchase.
/// </summary>
public class IAPController : MonoBehaviour, IStoreListener
{
    protected List<string> consumableProducts = new List<string>();
    protected List<string> nonConsumableProducts = new List<string>();


    /// <summary>
    /// Static, so the store references outlive this component. A later instance skips
    /// initialization in Start when one is already set.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    protected UserPreferences userPreferences;
    protected MoneyAndPointsUpdater moneyAndPointsUpdater;


    public void BuyProduct( string productId )
    {
        // Purchases are refused until userPreferences exists, because ProcessPurchase writes
        // rewards into it.
        if ( userPreferences == null ) {
            Debug.Log( "User preferences not loaded" );
            return;
        }


        // Any exception while starting a purchase is caught and only logged with the product id.
        try {

            // If Purchasing has been initialized ...
            if ( IsInitialized() ) {

                // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
                Product product = m_StoreController.products.WithID(productId);


                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if ( product != null && product.availableToPurchase ) {
                    Debug.Log( string.Format("Purchasing product: {0}", productId ) );
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    m_StoreController.InitiatePurchase( product );
                }
                // Otherwise ...
                else {
                    // ... report the product look-up failure situation  
                    Debug.Log( string.Format( "Product ID: {0} Fail purchasing product", productId ) );
                }
            }
            // Otherwise ...
            else {
                Debug.Log( "Not initialized" );
            }
        }
        // Report any unexpected error
        catch {

            Debug.Log( string.Format( "Fail to purchasing product: {0}", productId ) );
        }
    }


    // Returns localized price as string or empty string if failed
    public string GetProductLocalizedPriceString( string productId )
    {
        // An empty string is the "no price" value that BuyVipText and SetLocalizedPrice compare
        // against.
        if ( !IsInitialized() ) {
            return string.Empty;
        }

        // If the look up found a product for this device's store ... 
        Product product = m_StoreController.products.WithID(productId);
        if ( product != null ) {
            return product.metadata.localizedPriceString;
        }

        return string.Empty;
    }


    protected bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    void Start()
    {
        userPreferences = FindObjectOfType<UserPreferences>();
        if ( userPreferences == null ) {
            Debug.Log( "No user preferences" );
        }

        moneyAndPointsUpdater = FindObjectOfType<MoneyAndPointsUpdater>();
        if ( m_StoreController == null ) {
            InitializePurchasing();
        }
    }


    protected void InitializePurchasing()
    {
        // The product lists must be filled before the builder reads them. Each call appends the
        // ids again.
        InitializeProducts();

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for ( int i = 0; i<consumableProducts.Count; i++ ) {
            builder.AddProduct( consumableProducts[i], ProductType.Consumable );
        }

        for ( int i = 0; i<nonConsumableProducts.Count; i++ ) {
            builder.AddProduct( nonConsumableProducts[i], ProductType.NonConsumable );
        }

        // Initialization is asynchronous, and IsInitialized stays false until OnInitialized stores
        // both references.
        UnityPurchasing.Initialize(this, builder);
    }

    protected void InitializeProducts()
    {
        consumableProducts.Add( "ski_jump_challenge_3000_coins" );
        consumableProducts.Add( "ski_jump_challenge_12000_coins" );
        consumableProducts.Add( "ski_jump_challenge_34000_coins" );
        consumableProducts.Add( "ski_jump_challenge_60000_coins" );
        consumableProducts.Add( "ski_jump_challenge_5_sp_2000_coins" );
        consumableProducts.Add( "ski_jump_challenge_8_sp_6000_coins" );
        consumableProducts.Add( "ski_jump_challenge_20_sp_15000_coins" );
        consumableProducts.Add( "ski_jump_challenge_40_sp_25000_coins" );

        nonConsumableProducts.Add( "ski_jump_challenge_no_ads" );
        nonConsumableProducts.Add( "ski_jump_challenge_all_ski_jumps" );
        nonConsumableProducts.Add( "ski_jump_challenge_vip_package" );
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if ( !IsInitialized() ) {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log( "RestorePurchases FAIL. Not initialized." );
            return;
        }

        // If we are running on an Apple device ... 
        if ( Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ) {
            // ... begin restoring purchases
            Debug.Log( "Restoring started..." );

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions( ( result ) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log( "Restore continuing: " + result );
            } );
        }
        // Otherwise ...
        else {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log( "Restore FAIL. Not supported platform" );
        }
    }


    //
    // --- IStoreListener
    //

    public void OnInitializeFailed( InitializationFailureReason error )
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log( "OnInitializeFaile: " + error );
    }

    public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e )
    {
        // Ids are compared ordinally and must match InitializeProducts exactly. The granted
        // amounts differ from the numbers in the ids, e.g. "..._3000_coins" adds 5000.
        if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_3000_coins", StringComparison.Ordinal ) ) {
            AddCoins( 5000 );
        }
        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_12000_coins", StringComparison.Ordinal ) ) {
            AddCoins( 15000 );
        }
        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_34000_coins", StringComparison.Ordinal ) ) {
            AddCoins( 40000 );
        }
        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_60000_coins", StringComparison.Ordinal ) ) {
            AddCoins( 90000 );
        }
        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_5_sp_2000_coins", StringComparison.Ordinal ) ) {
            AddCoins( 4000 );
            AddSkillPoints( 5 );
        }
        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_8_sp_6000_coins", StringComparison.Ordinal ) ) {
            AddCoins( 10000 );
            AddSkillPoints( 8 );
        }
        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_20_sp_15000_coins", StringComparison.Ordinal ) ) {
            AddCoins( 30000 );
            AddSkillPoints( 20 );
        }
        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_40_sp_25000_coins", StringComparison.Ordinal ) ) {
            AddCoins( 60000 );
            AddSkillPoints( 40 );
        }


        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_no_ads", StringComparison.Ordinal ) ) {
            OnNoAds();
        }
        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_all_ski_jumps", StringComparison.Ordinal ) ) {
            OnUnlockAllSkiJumps();
            ReloadScene();
        }
        else if ( string.Equals( e.purchasedProduct.definition.id, "ski_jump_challenge_vip_package", StringComparison.Ordinal ) ) {
            OnLordPurchase();
        }

        else {
            // Unrecognized ids are still saved over and reported as Complete.
            Debug.Log( "ProcessPurchase: FAIL. Unrecognized product: " + e.purchasedProduct.definition.id );
        }

        // Rewards are saved before returning Complete, since Complete marks the purchase as
        // finished for the store.
        userPreferences.Save();
        UpdateMoneyAndPoints();

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    void UpdateMoneyAndPoints()
    {
        if ( moneyAndPointsUpdater == null ) {
            moneyAndPointsUpdater = FindObjectOfType<MoneyAndPointsUpdater>();
        }

        if ( moneyAndPointsUpdater != null ) {
            moneyAndPointsUpdater.updateMoney();
            moneyAndPointsUpdater.updatePoints();
        }
    }

    public void OnPurchaseFailed( Product i, PurchaseFailureReason p )
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log( "PurchaseFailed. Product: " + i.definition.storeSpecificId + " reason: " + p );
    }

    public void OnInitialized( IStoreController controller, IExtensionProvider extensions )
    {
        Debug.Log( "On Initialized: PASS" );

        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    protected void AddCoins( int value )
    {
        userPreferences.playerData.money += value;
    }

    protected void AddSkillPoints( int value )
    {
        userPreferences.playerData.jumperData.unusedPoints += value;
    }

    protected void OnNoAds()
    {
        userPreferences.playerData.adsDisabled_IAP = true;
    }

    protected void OnUnlockAllSkiJumps()
    {
        userPreferences.playerData.allLevelsUnlocked_IAP = true;
    }

    /// <summary>
    /// Only MainMenu and PlayerDevelopmentRoom are reloaded, by passing their own scene name. Any
    /// other scene is left as is.
    /// </summary>
    static void ReloadScene()
    {
        var data = string.Empty;

        var scene = SceneManager.GetActiveScene();
        switch ( scene.name ) {
            case "MainMenu":
                data = "MainMenu";
                break;

            case "PlayerDevelopmentRoom":
                data = "PlayerDevelopmentRoom";
                break;
        }

        if ( data != string.Empty ) {
            FindObjectOfType<LoadingCanvasController>().StartLoadingCanvasAnimation(data);
        }
    }

    protected void OnLordPurchase()
    {
        // Read before SetAsLord sets the flag, so a repeated VIP delivery, e.g. on restore,
        // reapplies the unlocks but grants the coin and point bonus only once.
        var alreadyLord = IsAlreadyLord();

        OnUnlockAllSkiJumps();
        SetAsLord();
        OnNoAds();

        if ( !alreadyLord ) {
            AddCoins(75000);
            AddSkillPoints(30);
        }

        // Resetting this flag lets the free loot box message show again.
        userPreferences.playerData.noFreeLootBoxMessageShown = false;

        ReloadScene();
    }

    protected bool IsAlreadyLord()
    {
        return userPreferences.playerData.lord;
    }

    protected void SetAsLord()
    {
        userPreferences.playerData.lord = true;

        // A missing lord set is skipped, and only the flag and unlocks are applied.
        var lordSet = Singleton<SkinsManager>.instance.GetLordSet();
        if ( lordSet != null ) {
            userPreferences.playerData.purchaseItemsData.BuySet( lordSet.id );
        }
    }

}
