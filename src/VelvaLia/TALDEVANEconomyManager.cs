/*
 * Wraps Unity IAP in a MonoBehaviour base class. Start builds a ConfigurationBuilder from the
 * standard purchasing module and hands it to the virtual Initialize, where a derived class adds
 * products, then waits for OnInitialized to store the store controller and extension provider in
 * static fields shared by every instance. Queries and purchases go through GetProduct and work
 * only once both references are set. A purchase shows a processing UI, and the store answers later
 * through ProcessPurchase, which checks the receipt and passes the product on to
 * ProcessPurchasedProduct, or through OnPurchaseFailed. The UI and product hooks only log here and
 * are replaced in a derived class.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelvaLia {

        //--------------------------------------
        // TALDEVAN IAP Service Manager
        //--------------------------------------
        public class TaldevanEconomyManager : MonoBehaviour, IStoreListener {

                //--------------------------------------

                protected static IStoreController    s_storeController;
                /// <summary>
                /// Set in OnInitialized together with s_storeController; being static, the pair is
                /// shared by every instance, so once one instance has initialized, any later Start
                /// finds IsInitialized true and skips setup.
                /// </summary>
                protected static IExtensionProvider   s_storeExtensions;
                
                /// <summary>
                /// True from the start of an Apple restore request until RestoreTransactions calls
                /// back.
                /// </summary>
                protected bool m_restoringPurchases;
        
        
                // Use this for initialization
                protected virtual IEnumerator Start()
                {
                                // Runs as a coroutine: when the static store references are
                                // already set, Start ends at once; otherwise it triggers setup and
                                // then yields one frame at a time until OnInitialized has filled
                                // both.
                                if(!IsInitialized())
                                {
                                                PreInitialize();
                                                
                                                // OnInitializeFailed leaves both references null, so
                                                // after a failed setup this loop keeps yielding
                                                // every frame.
                                                while(!IsInitialized())
                                                {
                                                                yield return null;
                                                }
                                }
                }

                
                // Initialize the purchasing system
                protected void PreInitialize()
                {
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager PreInitialize" );
                                
                                // Create a builder, first passing in a suite of Unity provided stores.
                                var module = StandardPurchasingModule.Instance();
                                // The standard module supplies the platform stores Unity IAP ships
                                // with; the builder collects product definitions against it.
                                var builder = ConfigurationBuilder.Instance( module );
                                
                                // An override of Initialize that adds products and then calls
                                // base.Initialize keeps the flow going; one that skips the base
                                // call never reaches UnityPurchasing.Initialize, so OnInitialized
                                // never runs.
                                Initialize( builder );
                }
                
                // Called from PreInitialize().  Must be overridden.
                // Call AddProduct() before building.
                protected virtual void Initialize( ConfigurationBuilder builder )
                {
                                // The product list is logged only in debug builds; the count
                                // reflects what has been added to the builder before this base
                                // method runs.
                                if(Debug.isDebugBuild) 
                                {
                                                Debug.Log( string.Format("TaldevanEconomyManager Initialize: Builder added {0} products.", builder.products.Count) );
                                                foreach(var product in builder.products)
                                                {
                                                                Debug.Log(product.id);
                                                }
                                }
                
                                // Now proceed with IStoreListener initialization
                                UnityPurchasing.Initialize(this, builder);
                }
                
                
                // Implementation of IStoreListener Initialize().
                public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
                {
                                // Called by Unity IAP once the UnityPurchasing.Initialize request
                                // made in Initialize has succeeded.
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager OnInitialized: PASS" );
                                
                                s_storeController = controller;

                                if(Debug.isDebugBuild) 
                                {
                                                // Logging this count next to the builder count from
                                                // Initialize shows how many configured products the
                                                // store returned.
                                                Debug.Log( string.Format("TaldevanEconomyManager OnInitialized: Received {0} products.", s_storeController.products.all.Length) );
                                                foreach(var product in s_storeController.products.all)
                                                {
                                                                Debug.Log( product.definition.id );
                                                }
                                }
                                                
                                // Assigned last: IsInitialized needs both references, so it turns
                                // true only after this line, and the waiting loop in Start ends on
                                // its next frame.
                                s_storeExtensions = extensions;
                }
                
                
                // Implementation of IStoreListener OnInitializeFailed().
                public void OnInitializeFailed(InitializationFailureReason error)
                {
                                // Only logs the reason; the static references stay null, so every
                                // later call that checks IsInitialized keeps failing.
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager OnInitializeFailed InitializationFailureReason: " + error );
                }
                
                
                /// <summary>
                /// Both references must be non-null; Start, GetProduct and PurchaseProduct gate on
                /// this check, while RestorePurchases repeats the same test inline.
                /// </summary>
                protected bool IsInitialized()
                {
                                // Only say we are initialized if both the Purchasing references are set.
                                return s_storeController != null && s_storeExtensions != null;
                }
                
                
                // Restore purchases previously made by this customer.
                public void RestorePurchases()
                {
                                // If Purchasing has not yet been set up ...
                                if (s_storeController == null || s_storeExtensions == null)
                                {
                                                // fail
                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager RestorePurchases: FAIL. Not initialized." );
                                                // Without the store references nothing can be
                                                // restored, and no callback or UI hook is triggered.
                                                return;
                                }
                                
                                // If we are running on an Apple device ... 
                                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer )
                                {
                                                // Restoring is done only for the iPhone and macOS
                                                // players; on every other platform the method
                                                // returns without doing anything.
                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager RestorePurchases started ..." );
                                                
                                                // ... begin restoring purchases
                                                m_restoringPurchases = true;
                                                
                                                // Fetch the Apple store-specific subsystem.
                                                var apple = s_storeExtensions.GetExtension<IAppleExtensions>();
                                                
                                                // Begin the asynchronous process of restoring purchases. 
                                                //Expect a confirmation for each item that was purchased.
                                                apple.RestoreTransactions((result) => {
                                                                // The first phase of restoration is complete.
                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore." );
                                                                // Runs asynchronously when the store has finished
                                                                // the restore request; result only says whether the
                                                                // request succeeded, not how many items came back.
                                                                m_restoringPurchases = false;
                                                });
                                }
                                else
                                {
                                                // We are not running on an Apple device. No work is necessary to restore purchases.
                                }
                }
                
                /// <summary>
                /// Returns the store's Product for the id when initialized; the lookup itself can
                /// still yield null for an id the store does not know, which is why every caller
                /// checks for null.
                /// </summary>
                protected Product GetProduct( string productID )
                {
                                if(IsInitialized())
                                {
                                                // No reason to add a null check to availableToPurchase, it will return false if null.
                                                return s_storeController.products.WithID( productID );
                                }
                                // Reached only when the store is not initialized; an unknown id on
                                // an initialized store returns the lookup result without this log.
                                if(Debug.isDebugBuild) Debug.Log( string.Format("TaldevanEconomyManager GetProduct: FAIL. ProductID '{0}' not found.", productID ) );
                                return null;
                }
                
                /// <summary>
                /// False for an unknown id, before initialization, or when the store reports the
                /// product as not for sale.
                /// </summary>
                protected bool IsProductAvailableToPurchase( string productID )
                {
                                var product = GetProduct( productID );
                                if(product != null)
                                {
                                                return product.availableToPurchase;
                                }
                                return false;
                }
                
                /// <summary>
                /// Ownership is read from the store's receipt data, so only products whose type is
                /// not Consumable can report true.
                /// </summary>
                protected bool IsProductOwned( string productID )
                {
                                var product = GetProduct( productID );
                                if(product != null)
                                {
                                                // If we know they have this product in their inventory, then the profile data reflects this.
                                                if(product.definition.type == ProductType.Consumable) {
                                                                // Consumables always answer false here, whatever
                                                                // receipt the store holds.
                                                                if(Debug.isDebugBuild) Debug.Log( string.Format("TaldevanEconomyManager IsProductOwned: FAIL. ProductID '{0}' is consumable.", productID ) );
                                                                return false;
                                                }
                                                else
                                                {
                                                                // hasReceipt is true when the store holds a receipt
                                                                // for this product, for example after a purchase or
                                                                // a restore.
                                                                return product.hasReceipt;
                                                }
                                }
                                return false;
                }
                
                /// <summary>
                /// Returns the store's localized price text only when the product exists and is for
                /// sale; in every other case the result is an empty string.
                /// </summary>
                protected string GetProductPrice( string productID )
                {
                                var product = GetProduct( productID );
                                if(product != null && product.availableToPurchase)
                                {
                                                return product.metadata.localizedPriceString;
                                }
                                return string.Empty;
                }
                
                /// <summary>
                /// Returns true as soon as the purchase request has been handed to the store, not
                /// when it completes; the outcome arrives later through ProcessPurchase or
                /// OnPurchaseFailed, both of which hide the processing UI shown here. A false
                /// return has already shown an error through ShowErrorUI.
                /// </summary>
                protected bool PurchaseProduct( string productID )
                {
                                try
                                {
                                                if(IsInitialized())
                                                {
                                                                // If the stores throw an unexpected exception, use try..catch to protect my logic here.
                                                                Product product = s_storeController.products.WithID( productID );
                                                                
                                                                // If the look up found a product for this device's store and that product is ready to be sold ... 
                                                                if( product != null && product.availableToPurchase)
                                                                {
                                                                                if(Debug.isDebugBuild) Debug.Log( string.Format( "TaldevanEconomyManager PurchaseProduct: Purchasing product asychronously: '{0}'", product.definition.id ) );
                                                                                
                                                                                // Shown before InitiatePurchase; ProcessPurchase,
                                                                                // OnPurchaseFailed and the catch block below each
                                                                                // call HideProcessingUI to take it down again.
                                                                                ShowProcessingUI();
                                                                                
                                                                                s_storeController.InitiatePurchase(product);
                                                                                
                                                                                // Reports the transaction to Unity Analytics with
                                                                                // the product id, the localized price as a decimal
                                                                                // and the ISO currency code, right after the
                                                                                // purchase is started rather than after it succeeds.
                                                                                Analytics.Transaction( product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode, GooglePlayTangle.Data().ToString(), null );
                                                                                
                                                                                return true;
                                                                }
                                                                else
                                                                {
                                                                                // Reached for an id the store does not know and for
                                                                                // a product the store reports as not for sale; both
                                                                                // show the same message.
                                                                                if(Debug.isDebugBuild) Debug.Log( string.Format( "TaldevanEconomyManager PurchaseProduct({0}): FAIL. Not purchasing product, either is not found or is not available for purchase", productID ) );
                                                                                ShowErrorUI( "Product not found." );
                                                                }
                                                }
                                                else
                                                {
                                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager PurchaseProduct: FAIL. Not initialized." );
                                                                // The processing UI was never shown on this path, so
                                                                // only the error is displayed.
                                                                ShowErrorUI( "IAP not ready." );
                                                }
                                }
                                catch (Exception e)
                                {
                                                // Catch any unexpected exception.
                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager PurchaseProduct: FAIL. Exception during purchase. " + e );
                                                
                                                // Hide UI
                                                HideProcessingUI();
                                                // The exception's own message is shown to the user,
                                                // and the method falls through to return false.
                                                ShowErrorUI( e.Message );
                                }   
                                return false;
                }
                
                
                // Implementation of IStorelistener ProcessPurchase().
                public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
                                // Hide UI
                                HideProcessingUI();
                                
                                // Starts as valid and turns false only if the validator throws
                                // IAPSecurityException; any other exception from Validate is not
                                // caught here.
                                bool validPurchase = true;
                                // The validator is built from the Google Play and Apple tangle
                                // data plus the app's bundle identifier, which it compares with
                                // the identifier in the receipt.
                                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
                                // On Google Play, result will have a single product in it.
                                // On Apple stores, receipts contain multiple products.
                                try
                                {
                                                var result = validator.Validate(args.purchasedProduct.receipt);
                                }
                                catch (IAPSecurityException)
                                {
                                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager PurchaseProcessingResult: Invalid receipt, not unlocking content" );
                                                ShowErrorUI( "Invalid purchase receipt." );
                                                // The purchase is still passed on to the derived
                                                // class, just flagged invalid, so
                                                // ProcessPurchasedProduct decides what an invalid
                                                // receipt means.
                                                validPurchase = false;
                                }
                                
                                if(Debug.isDebugBuild) Debug.Log( string.Format( "TaldevanEconomyManager PurchaseProcessingResult: Valid: {0}. Product: '{1}'", validPurchase, args.purchasedProduct.definition.id ) );
                                
                                // Call into derived class to do specific handling
                                ProcessPurchasedProduct( args.purchasedProduct, validPurchase );
                                
                                // Complete is returned for valid and invalid receipts alike, which
                                // tells Unity IAP the transaction is finished and need not be
                                // delivered again.
                                return PurchaseProcessingResult.Complete;
                }
                
                // Implementation of IStoreListener OnPurchaseFailed().
                public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason){
                                // Called by Unity IAP when a purchase started in PurchaseProduct
                                // does not go through; the log uses the store-specific id rather
                                // than the generic product id.
                                if(Debug.isDebugBuild) Debug.Log( string.Format( "TaldevanEconomyManager OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason ) );

                                // Hide UI
                                HideProcessingUI();
                                // The failure reason's enum name, such as a cancelled or
                                // unavailable purchase, is the text the user sees.
                                ShowErrorUI( failureReason.ToString() );
                }
                
                
                //--------------------------------------
                // Methods to override
                //--------------------------------------
                
                // Perform product-specific processing
                protected virtual void ProcessPurchasedProduct( Product purchasedProduct, bool success )
                {
                                // Receives every processed purchase together with the receipt
                                // check result; the base version only logs, so without an override
                                // nothing is granted.
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager ProcessPurchasedProduct(): FAIL. Should be overridden by derived class." );
                }
                
                /// <summary>
                /// These UI hooks only log in this class; a derived class supplies the actual
                /// display.
                /// </summary>
                protected virtual void ShowProcessingUI()
                {
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager ShowProcessingUI(): FAIL. Should be overridden by derived class." );
                }
                
                protected virtual void HideProcessingUI()
                {
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager HideProcessingUI(): FAIL. Should be overridden by derived class." );
                }
                
                /// <summary>
                /// Gets a short text: a fixed message, an exception message or a failure reason
                /// name, depending on the caller.
                /// </summary>
                protected virtual void ShowErrorUI( string error )
                {
                                if(Debug.isDebugBuild) Debug.Log( "TaldevanEconomyManager ShowErrorUI(): FAIL. Should be overridden by derived class." );
                }
   }
}
