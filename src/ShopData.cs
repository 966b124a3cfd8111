/*
 * Builds a coin shop screen when the scene starts. Start fills a list of Item entries, stretches
 * the scroll content to 160 units per item, and places one ShopItem prefab per entry, stacked
 * downward. Each Item formats its price strings once in its constructor. Start then shows either
 * the plain price or the sale, retail and percent texts, depending on isShowSale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public 
class ShopData : MonoBehaviour
{
    //리스트 자료구조
    private List<Item> items = new List<Item>();
    /// <summary>
    /// These strings are stored only as each Item's icon_image, which has no getter, so Start never
    /// reads them back.
    /// </summary>
    private readonly string icon_1 = "100";
    private readonly string icon_2 = "500";
    private readonly string icon_3 = "1200";

    void Start()
    {
        // 아이템을 리스트에 추가함.
        items.Add(new Item("코인 100", icon_1, "$", 1100));                                    //아이템이름, 이미지, 화폐, 가격
        items.Add(new Item("코인 500", icon_2, "$", 5500, 20));                                //아이템이름, 이미지, 화폐, 가격, 세일퍼센트
        items.Add(new Item("코인 1,200", icon_3, "$", 11000));                                //아이템이름, 이미지, 화폐, 가격


        //스크롤할 컨텐츠 길이를 아이템 갯수에 따라서 길이 조정
        Transform content = transform.Find("Scroll View/Viewport/Content");
        RectTransform contentRect = content.GetComponent<RectTransform>();
        // With three items the content becomes 480 units tall, enough to scroll to the last row.
        contentRect.sizeDelta = new Vector2(0, 160 * items.Count);

        int startY = 360;
        GameObject prefab = Resources.Load("ui/ShopItem") as GameObject;

        //아이템 수 만큼 아이템을 추가함.
        for (int i = 0; i < items.Count; ++i)
        {
            // The row's y is 360 - 160*i, so three rows sit at 360, 200 and 40.
            GameObject Obj = Instantiate(prefab, new Vector2(110, (i * 160 * -1 + startY)), Quaternion.identity);
            Obj.name = "ButtonItem" + (i + 1).ToString();

            // Assigning transform.parent keeps the world position given to Instantiate.
            Obj.transform.parent = transform.Find("Scroll View/Viewport/Content");

            //아이템 정보 넣어주기
            Obj.transform.Find("TextTitle").GetComponent<Text>().text = items[i].GetName();
            Obj.transform.Find("TextPrice").GetComponent<Text>().text = items[i].GetPrice();
            // The sale badge is visible only for discounted items.
            Obj.transform.Find("ShopSale").gameObject.SetActive(items[i].isShowSale);

            if (items[i].isShowSale)
            {
                Obj.transform.Find("TextPrice").gameObject.SetActive(false);
                Obj.transform.Find("TextPriceSale").GetComponent<Text>().text = items[i].GetSalePrice();
                Obj.transform.Find("TextPriceRetail").GetComponent<Text>().text = items[i].GetRetailPrice();
                // The percent is written as a bare number, e.g. "20".
                Obj.transform.Find("ShopSale/TextSale").GetComponent<Text>().text = items[i].GetSalePercent().ToString();
            }
            else
            {
                // For undiscounted items the sale and retail strings are null, so their texts and
                // the retail image are hidden.
                Obj.transform.Find("TextPriceSale").gameObject.SetActive(false);
                Obj.transform.Find("TextPriceRetail").gameObject.SetActive(false);
                Obj.transform.Find("ImageRetail").gameObject.SetActive(false);
            }
        }

    }

    void Update()
    {

    }


	//상점에 표시하는 샵 아이템
	private class Item
    {
        //변수
        private string name; //아이템 이름
        private string icon_image; //아이템 아이콘
        private string price; // 가격
        private int sale_percent; // 세일 퍼센트
        public bool isShowSale;

        private string retail_price; // 정가표시
        private string sale_price; //할인가격 표시

        public Item(string name, string icon_image, string moeny, int price, int sale_percent = 0)
        {
            this.name = name;
            this.icon_image = icon_image;
            // "n0" adds group separators and no decimals, so 5500 becomes "$5,500" in cultures
            // that group digits with commas.
            this.price = moeny + price.ToString("n0");
            this.sale_percent = sale_percent;

            // When sale_percent is zero or negative, sale_price and retail_price stay null and
            // isShowSale stays false.
            if (sale_percent > 0) //할인이 있다면
            {
                //할인 가격 산출
                double tmp = price - (price * sale_percent * 0.01);
                sale_price = moeny + tmp.ToString("n0");
                retail_price = moeny + price.ToString("n0");
                isShowSale = true;
            }

        }

        public string GetName()
        {
            return name;
        }

        public string GetPrice()
        {
            return price;
        }

        public string GetRetailPrice()
        {
            return retail_price;
        }

        public string GetSalePrice()
        {
            return sale_price;
        }

        public int GetSalePercent()
        {
            return sale_percent;
        }
    }
}
