/*
 * Connects the game to in-app billing. Init creates one listener component, and its OnEnable
 * subscribes to the billing events. An inventory query decides whether the account is the full
 * version and records store prices. A purchase first passes an echo-server check, then goes
 * through the store purchase. Consumable packs are consumed, and the receipt is checked by a
 * verification server before money is credited. Outcomes are broadcast with
 * PUBLIC.SendMessageDown, and the static flags and SKU list are shared by the static methods and
 * the event handlers.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class IAB : ObjBase
{
    public const string ID0 = "mobi.fenvanex.bibi.full";
    public const string ID1 = "mobi.fenvanex.bibi.1";
    public const string ID3 = "mobi.fenvanex.bibi.3";
    public const string ID5 = "mobi.fenvanex.bibi.5";

    private const string ECHO_URL = "http://server.example/echo.php";
    private const string URL = "http://server.example/verifyGooglePurchase.php";
    private const string PSK = "YOUR_PRE_SHARED_KEY";

    /// <summary>
    /// True after a successful inventory query, false when billing is unsupported; it gates
    /// purchases and live prices.
    /// </summary>
    private static bool available;
    private static bool hack;
    private static bool phoophell;
    /// <summary>
    /// Time of the last failed inventory query, or -1 when no retry is pending.
    /// </summary>
    private float lastQueryTime = -1f;
    /// <summary>
    /// SKU details from the last successful query, read by GetProductPrice.
    /// </summary>
    private static List<GoogleSkuInfo> skuListAvailable = null;

    /// <summary>
    /// The one billing component; static methods also use it to run coroutines.
    /// </summary>
    static IAB listener = null;
    
    public static bool Available()
    {
        return available;
    }

    /// <summary>
    /// Does nothing once the listener exists, so repeated calls are harmless.
    /// </summary>
    public static void Init()
    {
        if (listener == null)
        {
            listener = new GameObject("IAB-Listener") { transform = { parent = ObjBase.ROOT.transform } }.AddComponent<IAB>();
            GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        }
    }

    /// <summary>
    /// Maps the consumable ids to their money packs; the full-version id and unknown ids give null.
    /// </summary>
    public static Money GetMoney(string product_id)
    {
        switch(product_id) {
            case ID1: return IAP.MONEY_ID1;
            case ID3: return IAP.MONEY_ID3;
            case ID5: return IAP.MONEY_ID5;
            default: return null;
        }
    }

    /// <summary>
    /// Before Init has run, this initializes instead of querying.
    /// </summary>
    public static void QueryInventory()
    {
        if (listener != null)
        {
            listener.queryInventory();
        }
        else
        {
            Init();
        }
    }

    /// <summary>
    /// Uses the store price when one was fetched, otherwise a fixed fallback; unknown ids give
    /// null.
    /// </summary>
    public static string GetProductPrice(string id)
    {
        if (available && skuListAvailable != null)
        {
            foreach (var sku in skuListAvailable)
            {
                if (sku != null && sku.productId == id)
                {
                    return sku.price;
                }
            }
        }
        if (id == ID0) return "$0.99";
        else if (id == ID1) return "$0.99";
        else if (id == ID3) return "$2.99";
        else if (id == ID5) return "$4.99";
        return null;
    }

    /// <summary>
    /// The echo check comes first; success calls StartPurchase with the id, and failure calls
    /// onBuyFail.
    /// </summary>
    public static void Purchase(string purchase_id)
    {
        listener.StartCoroutine(CheckServer(new System.Action<string>(StartPurchase), new System.Action<string>(onBuyFail), purchase_id));
    }

    /// <summary>
    /// When billing isn't available, failure is broadcast at once and no store request is made.
    /// </summary>
    public static void StartPurchase(string purchase_id)
    {
        if (available)
        {
            FLURRY.bufferEvent("IABRequest", purchase_id);
            GoogleIAB.purchaseProduct(purchase_id);
            hack = true;
        }
        else
        {
            PUBLIC.SendMessageDown("IAP_PURCHASE_FAILED");
            phoophell = true;
        }
    }

    /// <summary>
    /// The full-version product is not consumed and goes straight to onConsumeComplete; a pack is
    /// consumed first, and the consume event leads on to server verification.
    /// </summary>
    public static void onBuyComplete(string id)
    {
        if (id == ID0)
        {
            onConsumeComplete(id);
        }
        else
        {
            GoogleIAB.consumeProduct(id);
        }
    }

    /// <summary>
    /// Grants the full version or credits the pack's money. An unknown id sends no success event,
    /// but the complete message is broadcast in every case.
    /// </summary>
    public static void onConsumeComplete(string id)
    {
        bool result = true;
        Money money = null;
        switch (id)
        {
            case ID0:
                ACCOUNT.SetFull();
                BANNER.Close();
                break;
            case ID1:
                money = IAP.MONEY_ID1;
                break;
            case ID3:
                money = IAP.MONEY_ID3;
                break;
            case ID5:
                money = IAP.MONEY_ID5;
                break;
            default:
                result = false;
                break;
        }
        if (money != null)
        {
            ACCOUNT.AddMoney(money);
            IAP.purchasedMoney = money;
            phoophell = false;
        }
        if(result) {
            FLURRY.bufferEvent("IABSuccess", id);
        }
        else
        {
            phoophell = false;
        }
        hack = false;
        PUBLIC.SendMessageDown("IAP_PURCHASE_COMPLETE");
    }

    private static void onBuyFail(string error)
    {
        hack = false;
        PUBLIC.SendMessageDown("IAP_PURCHASE_FAILED");
        FLURRY.bufferEvent("IABFail", error);
    }

    void OnEnable()
    {
        // Listen to all billing events
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    /// <summary>
    /// Retries a failed inventory query 30 s later; resetting lastQueryTime first makes it one
    /// retry per failure.
    /// </summary>
    void Update()
    {
        if(lastQueryTime >= 0 && Time.time - lastQueryTime > 30)
        {
            lastQueryTime = -1;
            queryInventory();
        }
    }

    void billingSupportedEvent()
    {
        queryInventory();
    }

    void queryInventory()
    {
        GoogleIAB.queryInventory(new string[] { ID0 });
    }

    /// <summary>
    /// Without billing, the game drops to the wild version and purchases stay unavailable.
    /// </summary>
    void billingNotSupportedEvent(string error)
    {
        SetWildVersion();
        available = false;
    }


    /// <summary>
    /// Sends a restored purchase to the verification server, with the result going to
    /// onRestoreComplete.
    /// </summary>
    private static void VerifyRestoredPurchase(GooglePurchase purchase)
    {
        if (purchase != null)
        {
            VerifyGooglePurchase(purchase, new System.Action<GooglePurchase, string>(onRestoreComplete));
        }
    }

    private static void VerifyRestoredUnable(string error)
    {
    }

    /// <summary>
    /// Cuts levels, makes sure a banner shows, sets the WILD version and saves it.
    /// </summary>
    private static void SetWildVersion()
    {
        LEVELS.CutLevels();
        if (!BANNER.IsVisible())
        {
            BANNER.Create();
        }
        ACCOUNT.SetVersion(RecordAccount.Version.WILD);
        ACCOUNT.Save();
    }

    /// <summary>
    /// A missing purchase or a server answer that differs from the purchase token downgrades to the
    /// wild version; a match changes nothing.
    /// </summary>
    private static void onRestoreComplete(GooglePurchase purchase, string purchaseToken)
    {
        if (purchase == null || purchase.purchaseToken != purchaseToken)
        {
            hack = true;
            SetWildVersion();
        }
        else
        {

        }
    }

    /// <summary>
    /// An owned full-version purchase grants FULL at once, then is checked in the background
    /// through the echo and verification servers. Without one, an account marked full is downgraded
    /// through onRestoreComplete(null, null), and otherwise it is set to LITE. Either way the SKUs
    /// are stored, billing becomes available and any pending retry is cancelled.
    /// </summary>
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Check VERITY server
        bool have = false;
        GooglePurchase purchaseToVerify = null;
        if (purchases != null)
        {
            foreach (var purchase in purchases)
            {
                if (purchase != null && purchase.productId == ID0)
                {
                    have = true;
                    phoophell = true;
                    purchaseToVerify = purchase;
                }
            }
        }
        if (have)
        {
            BANNER.Close();
            ACCOUNT.SetVersion(RecordAccount.Version.FULL);
            ACCOUNT.Save();
            if (purchaseToVerify != null)
            {
                listener.StartCoroutine(CheckServer(new System.Action<GooglePurchase>(VerifyRestoredPurchase), new System.Action<string>(VerifyRestoredUnable), purchaseToVerify));
            }
        }
        else
        {
            // LITE VERSION

            if (ACCOUNT.IsFull())
            {
                onRestoreComplete(null, null);
            }
            else
            {
                ACCOUNT.SetVersion(RecordAccount.Version.LITE);
            }

            ACCOUNT.Save();
        }

        skuListAvailable = skus;

        available = true;
        lastQueryTime = -1;
    }

    void queryInventoryFailedEvent(string error)
    {
        // Schedules the retry that Update performs 30 s later.
        lastQueryTime = Time.time;
    }

    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
    }

    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        onBuyComplete(purchase.productId);
    }

    void purchaseFailedEvent(string error, int response)
    {
        onBuyFail(error);
    }

    void consumePurchaseFailedEvent(string error)
    {
        onBuyFail(error);
    }

    /// <summary>
    /// A consumed pack is only credited after the server has verified its receipt.
    /// </summary>
    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        VerifyGooglePurchase(purchase, new System.Action<GooglePurchase, string>(onVerifyComplete));
    }

    /// <summary>
    /// The decrypted server answer must equal the purchase token; a network error arrives as null
    /// and fails.
    /// </summary>
    private static void onVerifyComplete(GooglePurchase purchase, string response)
    {
        if (response == purchase.purchaseToken)
        {
            onConsumeComplete(purchase.productId);
        }
        else
        {
            onBuyFail("verification failed");
        }
    }

    /// <summary>
    /// Fetches the echo URL and succeeds only without an error and when the body parses to a
    /// positive integer. Convert.ToInt32 throws on non-numeric text, which ends the coroutine with
    /// neither callback called.
    /// </summary>
    public static IEnumerator CheckServer(System.Action<string> callbackOk, System.Action<string> callbackFail, string id)
    {
        WWW www = new WWW(ECHO_URL);
        yield return www;
        if (www.error == null && Convert.ToInt32(www.text) > 0)
        {
            callbackOk.Invoke(id);
        }
        else
        {
            callbackFail.Invoke("server echo failed");
        }
    }
    /// <summary>
    /// Same check for a purchase object; here the failure callback may be null.
    /// </summary>
    public static IEnumerator CheckServer(System.Action<GooglePurchase> callbackOk, System.Action<string> callbackFail, GooglePurchase purchase)
    {
        WWW www = new WWW(ECHO_URL);
        yield return www;
        if (www.error == null && Convert.ToInt32(www.text) > 0)
        {
            callbackOk.Invoke(purchase);
        }
        else if (callbackFail != null)
        {
            callbackFail.Invoke("server echo failed");
        }
    }

    /// <summary>
    /// Encrypts the receipt JSON and its signature with the pre-shared key. It also makes a random
    /// 32-byte session key and encrypts that with the pre-shared key. The three are posted, and the
    /// reply is later decrypted with the session key.
    /// </summary>
    private static void VerifyGooglePurchase(GooglePurchase purchase, System.Action<GooglePurchase, string> onComplete)
    {
        byte[] encryptedReceipt = CryptoHelper.EncryptUTF8(purchase.originalJson, PSK);
        string encryptedReceiptBase64 = System.Convert.ToBase64String(encryptedReceipt);

        byte[] encryptedSignature = CryptoHelper.EncryptUTF8(purchase.signature, PSK);
        string encryptedSignatureBase64 = System.Convert.ToBase64String(encryptedSignature);

        byte[] sessionKey = CryptoHelper.GetRandomBytes(32);
        byte[] encryptedSessionKey = CryptoHelper.Encrypt(sessionKey, PSK);
        string encryptedSessionKeyBase64 = System.Convert.ToBase64String(encryptedSessionKey);

        listener.StartCoroutine(DoPOSTRequest(URL, encryptedReceiptBase64, encryptedSignatureBase64, encryptedSessionKeyBase64, purchase, sessionKey, onComplete));
    }

    /// <summary>
    /// Posts the receipt as r, the session key as k and the signature as s; a network error reports
    /// a null response.
    /// </summary>
    private static IEnumerator DoPOSTRequest(string url, string encryptedReceiptBase64, string encryptedSignatureBase64, string encryptedSessionKeyBase64, GooglePurchase purchase, byte[] sessionKey, System.Action<GooglePurchase, string> onComplete)
    {
       WWWForm form = new WWWForm();
       form.AddField("r", encryptedReceiptBase64);
       form.AddField("k", encryptedSessionKeyBase64);
       form.AddField("s", encryptedSignatureBase64);

       WWW www = new WWW(url, form);
       yield return www;

       if(www.error != null) 
       { 
            onComplete.Invoke(purchase, null);
       }
       else 
       {
           // get response bytes as a Base64 string
           byte[] responseBytes = www.bytes;
           // The body is read as ASCII text holding Base64.
           string response = System.Text.Encoding.ASCII.GetString(responseBytes);

           verifyResponse(response, purchase, sessionKey, onComplete);
       }
   }

   /// <summary>
   /// Decodes the Base64 and decrypts it with the session key kept from the request; text that is
   /// not valid Base64 makes FromBase64String throw.
   /// </summary>
   private static void verifyResponse(string responseBase64, GooglePurchase purchase, byte[] sessionKey, System.Action<GooglePurchase, string> onComplete)
   {
        // get bytes from Base64 and decrypt byte data back to string
        byte[] receiptBytes64 = System.Convert.FromBase64String(responseBase64);
        string response = CryptoHelper.DecryptUTF8(receiptBytes64, sessionKey);

        onComplete.Invoke(purchase, response);
    }
}
