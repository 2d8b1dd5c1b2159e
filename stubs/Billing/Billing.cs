// Stand-in for the app stores' in-app billing plugin: the product type and the calls StoreManager
// makes. No store is reached. Billing is always supported; every product asked for is listed at 0.99
// USD; a purchase is answered unpaid unless a test has called PayPurchases(true); a restore answers
// each product bought in this run. Answers come at once, inside the call. Each request is recorded in
// Asked and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A product as the store lists it.</summary>
public class IAPProduct
{
    public readonly string productId;
    public readonly string price;
    public readonly string currency;

    public IAPProduct(string productId, string price, string currency)
    {
        this.productId = productId;
        this.price = price;
        this.currency = currency;
    }
}

public static class Billing
{
    public const string PRICE = "0.99";
    public const string CURRENCY = "USD";

    private static bool s_pay;

    /// <summary>Each request, in order: "init", "products id1,id2", "purchase id paid|unpaid", "restore".</summary>
    public static List<string> Asked { get { return s_asked ?? (s_asked = new List<string>()); } }
    private static List<string> s_asked;

    /// <summary>Products paid for in this run, in order.</summary>
    public static List<string> Bought { get { return s_bought ?? (s_bought = new List<string>()); } }
    private static List<string> s_bought;

    /// <summary>Answers whether billing is supported: always true.</summary>
    public static void Init(string publicKey, Action<bool> onSupported)
    {
        Record("init");
        onSupported(true);
    }

    /// <summary>Answers with a product for each id, at PRICE in CURRENCY.</summary>
    public static void RequestProducts(string[] productIds, Action<List<IAPProduct>> onProducts)
    {
        Record("products " + string.Join(",", productIds));
        List<IAPProduct> products = new List<IAPProduct>();
        foreach (string id in productIds) products.Add(new IAPProduct(id, PRICE, CURRENCY));
        onProducts(products);
    }

    /// <summary>Answers false (unpaid) unless a test has called PayPurchases(true).</summary>
    public static void Purchase(string productId, Action<bool> onResult)
    {
        bool paid = s_pay;
        Record("purchase " + productId + (paid ? " paid" : " unpaid"));
        if (paid) Bought.Add(productId);
        onResult(paid);
    }

    /// <summary>Answers each product bought in this run.</summary>
    public static void Restore(Action<string> onRestored)
    {
        Record("restore");
        foreach (string productId in Bought.ToArray()) onRestored(productId);
    }

    /// <summary>Test-only: makes the next purchases paid (true) or unpaid (false).</summary>
    public static void PayPurchases(bool pay) { s_pay = pay; }

    private static void Record(string request)
    {
        Asked.Add(request);
        Debug.Log("[BILLING] " + request);
    }
}
