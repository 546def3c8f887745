// Stands in for the Android in-app billing plugin: AndroidInAppPurchaseManager with its Client,
// BillingResult and the Google purchase/product templates. The store connects and loads its
// inventory, but answers every purchase unpaid; only a test's own call can record an owned product.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GooglePurchaseState { purchased, canceled }

public class GooglePurchaseTemplate
{
    public string SKU;
    public GooglePurchaseState State;
}

public class GoogleProductTemplate
{
    public string SKU;
}

public class BillingResult
{
    // Google's response codes used here: 0 OK, 1 user canceled, 7 item already owned, 8 item not owned.
    public int Response;
    public GooglePurchaseTemplate Purchase;
    public bool IsSuccess { get { return Response == 0; } }

    public BillingResult(int response, GooglePurchaseTemplate purchase = null)
    {
        Response = response;
        Purchase = purchase;
    }
}

public class BillingInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    readonly HashSet<string> owned = new HashSet<string>();

    public bool IsProductPurchased(string sku) { return owned.Contains(sku); }

    // For tests only: records the product as bought, as the store would after a paid purchase.
    // Nothing in the game or the start calls it.
    public void RecordPurchaseForTest(string sku) { owned.Add(sku); }

    internal bool Remove(string sku) { return owned.Remove(sku); }
}

public class AndroidInAppPurchaseManager
{
    public static event Action<BillingResult> ActionProductPurchased, ActionProductConsumed,
        ActionBillingSetupFinished, ActionRetrieveProducsFinished;

    public static readonly AndroidInAppPurchaseManager Client = new AndroidInAppPurchaseManager();

    public bool IsInventoryLoaded;
    public BillingInventory Inventory = new BillingInventory();

    // For EngineHost.Reset: not connected, nothing loaded or owned, no listeners.
    internal static void Reset()
    {
        ActionProductPurchased = ActionProductConsumed = ActionBillingSetupFinished = ActionRetrieveProducsFinished = null;
        Client.IsInventoryLoaded = false;
        Client.Inventory = new BillingInventory();
    }

    public void Connect()
    {
        EngineHost.Log("Billing.Connect");
        if (ActionBillingSetupFinished != null) ActionBillingSetupFinished(new BillingResult(0));
    }

    public void RetrieveProducDetails()
    {
        EngineHost.Log("Billing.RetrieveProducDetails");
        // No product details come from a store here; the inventory is loaded with what is owned.
        IsInventoryLoaded = true;
        if (ActionRetrieveProducsFinished != null) ActionRetrieveProducsFinished(new BillingResult(0));
    }

    // Nobody pays here: the purchase is canceled, unless the product is already owned (response 7).
    public void Purchase(string sku)
    {
        bool owned = Inventory.IsProductPurchased(sku);
        EngineHost.Log("Billing.Purchase " + sku + (owned ? ": already owned" : ": not paid"));
        GooglePurchaseTemplate p = new GooglePurchaseTemplate { SKU = sku, State = owned ? GooglePurchaseState.purchased : GooglePurchaseState.canceled };
        if (ActionProductPurchased != null) ActionProductPurchased(new BillingResult(owned ? 7 : 1, p));
    }

    public void Consume(string sku)
    {
        bool owned = Inventory.Remove(sku);
        EngineHost.Log("Billing.Consume " + sku + (owned ? "" : ": not owned"));
        GooglePurchaseTemplate p = new GooglePurchaseTemplate { SKU = sku, State = GooglePurchaseState.purchased };
        if (ActionProductConsumed != null) ActionProductConsumed(new BillingResult(owned ? 0 : 8, p));
    }
}
