/*
 * Holds the data for one store product: its ID, type, title and description, and the virtual items
 * with the amounts it grants.
 */
using System;
using System.Collections.Generic;

public class VELTEREL_IAPData
{
    public string iapProductID;

    public IAPType iapType;

    public string title;
    public string description;

    public List<VELTEREL_IAPVirtualItemData> listOfItemsToBeGiven;

    public VELTEREL_IAPData(string prodID, string displayname, List<VELTEREL_IAPVirtualItemData> itemsList, string descr = "", IAPType iaptype = IAPType.Consumable)
    {
        iapProductID = prodID;
        title = displayname;
        listOfItemsToBeGiven = itemsList;
        iapType = iaptype;
        // An empty description falls back to the title, but descr must not be null, since Equals
        // is called on it.
        if (descr.Equals(string.Empty)) {
            description = title;
        } else {
            description = descr;
        }
    }

    public enum IAPType { Consumable, NonConsumable }
}

/// <summary>
/// One granted item: its ID and how many to give.
/// </summary>
public class VELTEREL_IAPVirtualItemData
{
    public string itemID;
    public int amountToBeGiven;

    public VELTEREL_IAPVirtualItemData(string id, int amt)
    {
        itemID = id;
        amountToBeGiven = amt;
    }
}
