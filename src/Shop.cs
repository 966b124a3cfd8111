/*
 * Holds fixed product tables behind a lazily created single instance: items bought with in-game
 * coins map to a coin cost, and coin packs map to the number of coins they grant plus a price. The
 * constructor fills both dictionaries from the constants and static fields, and the two getters
 * look a product id up in the matching table, throwing NotExistProductException for ids not
 * present. Because the tables are built once, on the first read of Instance, later changes to the
 * COIN_ITEM_ fields do not reach them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shop {

    public const  string PRODUCT_ITEM_REMOVE5 = "5_clear" ;
    public const string PRODUCT_ITEM_BALLSX2 = "ball_double";
    public const string PRODUCT_ITEM_LINEUP = "line_clear";
    public const string PRODUCT_ITEM_ALLCLEAR = "all_clear";
    public const string PRODUCT_COIN_100 = "iap_coin_100";
    public const string PRODUCT_COIN_550 = "iap_coin_550";
    public const string PRODUCT_COIN_1200 = "iap_coin_1200";

    //coins for shop
    public static int COIN_ITEM_REMOVE5 = 20;
    /// <summary>
    /// These coin costs are copied into coinShop when the instance is built, so a new value only
    /// takes effect if it is set before Instance is first read.
    /// </summary>
    public static int COIN_ITEM_BALLSX2 = 30;
    public static int COIN_ITEM_LINEUP = 60;
    public static int COIN_ITEM_ALLCLEAR = 200;
    
    /// <summary>
    /// Keyed by product id; Dictionary.Add in the constructor would throw if two entries shared an
    /// id.
    /// </summary>
    Dictionary<string, CoinShopProduct>  coinShop = new Dictionary<string, CoinShopProduct>();
    Dictionary<string, IAPShopProduct>  IAPShop = new Dictionary<string, IAPShopProduct>();
    /// <summary>
    /// Created on first access to Instance and then reused for every later access.
    /// </summary>
    private static Shop _instance;

    /// <summary>
    /// Thrown by both getters when the id is missing from their table, with the id in the message.
    /// </summary>
    public class NotExistProductException : System.Exception
    {
        public NotExistProductException(string message)
            : base(message)
        {
        }
    }

    private class CoinShopProduct
    {
        public string name {get; set; }
        public int coin {get; set; }
        
        public CoinShopProduct(string pName, int pCoin)
        {
            this.name = pName;
            this.coin = pCoin;
        }
    }
    
    private class IAPShopProduct
    {
        public string name {get; set; }
        public int rewardCoins {get; set;}
        public int price {get; set; }

        public IAPShopProduct(string pName, int pCoin, int pPrice)
        {
            this.name = pName;
            this.rewardCoins = pCoin;
            this.price = pPrice;
               
        }
    }
    
    /// <summary>
    /// Private, so Instance is the only way to obtain a Shop.
    /// </summary>
    private Shop()
    {
        this.coinShop.Add(PRODUCT_ITEM_REMOVE5, new CoinShopProduct(PRODUCT_ITEM_REMOVE5, COIN_ITEM_REMOVE5));
        this.coinShop.Add(PRODUCT_ITEM_BALLSX2, new CoinShopProduct(PRODUCT_ITEM_BALLSX2, COIN_ITEM_BALLSX2));
        this.coinShop.Add(PRODUCT_ITEM_LINEUP, new CoinShopProduct(PRODUCT_ITEM_LINEUP, COIN_ITEM_LINEUP));
        this.coinShop.Add(PRODUCT_ITEM_ALLCLEAR, new CoinShopProduct(PRODUCT_ITEM_ALLCLEAR, COIN_ITEM_ALLCLEAR));
        
        //IAP
        this.IAPShop.Add(PRODUCT_COIN_100, new IAPShopProduct(PRODUCT_COIN_100, 100, 1100));
        this.IAPShop.Add(PRODUCT_COIN_550, new IAPShopProduct(PRODUCT_COIN_550, 550, 5500));
        this.IAPShop.Add(PRODUCT_COIN_1200, new IAPShopProduct(PRODUCT_COIN_1200, 1200, 11000));
    }

    public static Shop Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Shop();
            }
            
            return _instance;
        }
        // The setter is private and empty, so assigning Instance from inside the class has no
        // effect.
        private set
        {
            
        }
    }   
    
    /// <summary>
    /// Returns the coin cost; with the default fields "line_clear" gives 60. A null name makes
    /// ContainsKey throw ArgumentNullException rather than NotExistProductException.
    /// </summary>
    public int GetCoinShopPrice(string name)
    {
        if(!coinShop.ContainsKey(name))
        {
            throw new NotExistProductException("unknown product:" + name);
        }
        return this.coinShop[name].coin;
    }

    /// <summary>
    /// Returns the coins granted by a coin pack, for example 550 for "iap_coin_550"; the stored
    /// price is not consulted.
    /// </summary>
    public int GetIAPShopReward(string name)
    {
        if(!IAPShop.ContainsKey(name))
        {
            throw new NotExistProductException("unknown product:" + name);
        }
        return this.IAPShop[name].rewardCoins;
    }
}
