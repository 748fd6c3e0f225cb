/*
 * Holds the purchase message names and the money packs granted per product; IAB reads the packs
 * and records the last one credited in purchasedMoney.
 */
using UnityEngine;

public class IAP : ObjBase {
    /// <summary>
    /// These texts match the literals IAB broadcasts with PUBLIC.SendMessageDown.
    /// </summary>
    public const string MESSAGE_PURCHASE_COMPLETE = "IAP_PURCHASE_COMPLETE";
    public const string MESSAGE_PURCHASE_FAILED = "IAP_PURCHASE_FAILED";
    public const string MESSAGE_RESTORE_COMPLETE = "IAP_RESTORE_COMPLETE";
    public const string MESSAGE_RESTORE_FAILED = "IAP_RESTORE_FAILED";

    /// <summary>
    /// Last pack credited, set by IAB.onConsumeComplete.
    /// </summary>
    public static Money purchasedMoney = null;

    /// <summary>
    /// Default-valued; the full-version product credits no money, since GetMoney returns null for
    /// it.
    /// </summary>
    public static Money MONEY_ID0 = new Money();
    public static Money MONEY_ID1 = new Money() { ingame = 150 };
    public static Money MONEY_ID3 = new Money() { ingame = 500 };
    public static Money MONEY_ID5 = new Money() { ingame = 850 };
}
