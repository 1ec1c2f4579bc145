/*
 * Starts an in-app purchase of the product named in myProductName when Buy is called.
 */
using UnityEngine;

public class BuyRefreshBtn : MonoBehaviour
{
    public string myProductName;

    void Start()
    {

    }

    public void Buy()
    {
        InappPurchaseManager.instance.BuyProductID(myProductName);
    }
}
