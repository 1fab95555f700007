/*
 * Coin shop dialog that is kept alive between uses. The first InitCash parses the JSON asset,
 * creates one BankItem per currency entry, sizes the scroll container and shows the dialog; later
 * calls only show it again. BuyItem and BuyItemFinish add coins locally when the user has no login
 * id. Otherwise they send the purchased value to the server and show the coins-bought panel only
 * when the response is accepted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class Bank : Dialog
{
    private static Bank _instance;
    public static Bank Instance
    {
        get
        {
            if (_instance == null)
                SetInstance(out _instance);
            return _instance;
        }
    }

    public CoinsBought coinsBought;

    public Image popupBG;

    public int ITEMS_COUNT = 1;
    public GameObject bankItem;
    public ScrollRect scrollContainer;
    public Image itemsContainer;
    public Text tf_title;

    public List<BankItem> bankItems = new List<BankItem> ();

    public override void Awake()
    {
        _instance = this;
        // Keeping the dialog alive preserves the built items and the initializedBank flag across
        // openings.
        destroyable = false;
        buttonClose = gameObject.transform.FindChild("buttonClose").gameObject.GetComponent<Button>();
        Initialize();

		// Symbol lookup keyed by currency code; several codes share the pound sign.
		currencySymbols ["USD"] = "$";
		currencySymbols ["EUR"] = "€";
		currencySymbols ["BRL"] = "R$";
		currencySymbols ["JPY"] = "¥";
		currencySymbols ["GBP"] = "£";
		currencySymbols ["GIP"] = "£";
		currencySymbols ["EGP"] = "£";
		currencySymbols ["LBP"] = "£";
		currencySymbols ["SHP"] = "£";
		currencySymbols ["SYP"] = "£";
		currencySymbols ["SDG"] = "£";
		currencySymbols ["FKP"] = "£";

        GameEvents.OnLocalizationChanged += UpdateLocalization;
        UpdateLocalization();

        coinsBought.Hide();

        base.Awake();
    }

    public void UpdateLocalization()
    {
        tf_title.text = Localization.t("popup_bank_title");
    }


    void Update()
    {

    }

    internal void InitInfo()
    {
        SoundCollection.PlaySound("sound_click_button");
        InitCash();
    }

    public bool initializedBank = false;

    public static string openedFrom;

    public TextAsset jsonData;
    

    public void InitCash()
    {
        if (initializedBank)
        {
            DialogManager.ShowDialog(Instance);
        }
        else
        {
            initPrices();
        }
    }
    
    
    private void initPrices()
    {
        bankItems = new List<BankItem>();
        
        int i;


        
        // Each entry of the "currency" array must provide numeric value, discount, cost, tier and
        // type fields.
        JSONObject json = new JSONObject(jsonData.ToString());

        // i counts from 1 so it can double as the item id; each pass reads entry i-1.
        for (i = 1; i <= json["currency"].list.Count; i ++)
        {
            JSONObject item = json["currency"][i - 1];

            int value = (int)item["value"].n;
            currency.Add(value);

            BankItem bankItem = ((GameObject)Instantiate(this.bankItem.gameObject, this.bankItem.transform.position, this.bankItem.transform.rotation)).GetComponent<BankItem>();
            bankItem.transform.SetParent(itemsContainer.transform);
            // Items are centred vertically on the container origin; with 3 entries, y = -i*80 +
            // 160 gives 80, 0 and -80.
            bankItem.rect.anchoredPosition = new Vector2(0, -i * 80 + (json["currency"].list.Count + 1) * 40);
            // One coin graphic per item is picked by position and capped at the fifth, so items
            // after the fifth reuse it.
            bankItem.coins[Mathf.Clamp(i - 1, 0, 4)].gameObject.SetActive(true);

            bankItem.transform.localScale = this.bankItem.transform.localScale;

            bankItem.value = value;
            bankItem.discount = (float)item["discount"].n;
            bankItem.tf_count.text = value.ToString ();

            float price = (float)item["cost"].n;

            bankItem.tier = (int)item["tier"].n;
            bankItem.price = price;
            // The label always shows a dollar sign in front of the raw cost.
            bankItem.tf_price.text = "$" + price.ToString();
            bankItem.type = (int)item["type"].n;

            bankItem.id = i;
            
            bankItems.Add(bankItem);
        }


        
        // After the loop i equals count+1, so the height is count*80 + 20; with 3 entries that is
        // 260.
        itemsContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(itemsContainer.GetComponent<RectTransform>().sizeDelta.x, (i - 1) * 80 + 20);
        
        initializedBank = true;
        
        DialogManager.ShowDialog(Instance);

    }
    
    public void BuyItem(BankItem item)
    {
        SoundControl.playSound ("sound_buy");
        // An empty lastLoginId takes the offline path, adding coins directly with no server round
        // trip.
        if (Main.user.lastLoginId == string.Empty) 
        {
            Main.user.coins += item.value;
            Debug.Log (item.value + " coins bought successfully");
            // coinsBought.Show takes a zero-based index, hence id - 1 for the 1-based id.
            coinsBought.Show (item.id - 1);
                    

        }
        else
        {
            if (bankItems.Count > 0)
            {
                // Online, the amount goes through SaveBalance, and the panel appears only if
                // BuyItemRespond accepts the reply; on rejection nothing is shown.
                ServerAPI.SaveBalance(delegate(JSONObject json) 
                                        {
                    if (ServerData.BuyItemRespond(json))
                    {
                        Debug.Log (item.value + " coins bought successfully");
                        coinsBought.Show (item.id - 1);
                    }
                }
                                    
                                    , item.value);
            }
        }
    }
    
    /// <summary>
    /// Same flow as BuyItem, but the item is given by its zero-based position in bankItems.
    /// </summary>
    internal void BuyItemFinish(int index, string receipt)
    {
        if (Main.user.lastLoginId == string.Empty) 
        {
            Main.user.coins += bankItems[index].value;
            Debug.Log (bankItems[index].value + " coins bought successfully");
            coinsBought.Show (index);
                    

        }
        else
        {
            Debug.Log ("index = " + index);
            Debug.LogError ("bankItems.Count = " + bankItems.Count);
            if (bankItems.Count > 0 )
            { 
                
                Debug.Log (bankItems[index].value + " coins bought");
                ServerAPI.SaveBalance(delegate(JSONObject json) 
                                        {
                    if (ServerData.BuyItemRespond(json))
                    {
                        Debug.Log (bankItems[index].value + " coins bought successfully");
                        coinsBought.Show (index);
                    }
                }
                                    
                                    , bankItems[index].value);
            }
        }
    }
    
    public override void DestroyDialog()
    {
        GameEvents.OnLocalizationChanged -= UpdateLocalization;
        _instance = null;
        base.DestroyDialog();
    }
    
    /// <summary>
    /// Coin amounts in JSON order, appended by initPrices.
    /// </summary>
    public List<int> currency = new List<int>();
    
    public string[] roundExclude = new string[] { "COP", "CLP", "CRC", "HUF", "ISK", "IDR", "KRW", "PYG", "TWD", "VND" };
    
    public Dictionary<string, string> currencySymbols = new Dictionary<string, string>();
}
