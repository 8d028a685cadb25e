/*
 * Runs the chest shop screen. Picking an offer moves a highlight and shows that offer's chest
 * panel. buy then either spends gold for a single chest or starts a store purchase. The choice is
 * held in select between the Select_ methods and buy, and Show_shop clears it. Prices come from
 * the product list cached on GoogleIABEventListener and are written into label slots by product
 * id. Valid_item confirms paid chests, and the bonus and arena offers use the same store calls
 * with their own ids.
 */
using UnityEngine;
using System.Collections;

public class ShopScript : MonoBehaviour {


	public Transform highlight;
	public Transform[] all_button;
	public GameObject[] all_chests;
	
	private GameSettingsScript settings;
	
	public UnityEngine.UI.Image buy_image;
	
	public GameObject go_bought_chest;
	
	public Color[] buy_color;

	public AudioClip sound_caisse;

    public GoogleAnalyticsV3 googleAnalytics;

    /// <summary>
    /// Written by the Select_ methods and read by buy; with none, buy does nothing.
    /// </summary>
    private ShopScript.items select;

    public UnityEngine.UI.Text[] chest_name;
    public UnityEngine.UI.Text[] chest_price;

    private GoogleIABEventListener googleIABEventListener;

    public AudioClip[] sounds_chests;

    private bool OpenAutoExplainChest;

    public GameObject panel_bonus;
    public ExplainChestScript explainChestScript;

    private StoreKitScript storeKit;
    /// <summary>
    /// Looked up only when the Amazon flag is set, and buy and Buy_bonus_7days call it only under
    /// that same flag.
    /// </summary>
    private AmazonInAppScript amazonIAP;

    /// <summary>
    /// chest_1 is paid in gold; chest_2 to chest_40 go through a store.
    /// </summary>
    public enum items
    {
        none,
        chest_1,
        chest_2,
        chest_7,
        chest_15,
        arena,
        chest_40
    }

    void Awake()
    {
        // The chest explanation opens on Start as long as the preference is 0; a missing key reads
        // as 0.
        if (PlayerPrefs.GetInt("OpenAutoExplainChest", 0) == 0)
        {
            OpenAutoExplainChest = true;
        }
        else
        {
            OpenAutoExplainChest = false;
        }
            

        settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
        googleAnalytics = GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
        

        if (GameSettingsScript.amazon)
        {
            amazonIAP = GameObject.Find("AmazonInApp").GetComponent<AmazonInAppScript>();
        }
    }

    void Define_price()
    {
        
    }

    void OnEnable()
    {
        Refresh_price();
    }

    public void Refresh_price()
    {
        // Looked up on the first call and cached for later refreshes.
        if (!googleIABEventListener)
        {
            googleIABEventListener = GameObject.Find("GoogleIABEventListener").GetComponent<GoogleIABEventListener>();
        }

        // Until the product list exists, the labels keep whatever text they already had.
        if (googleIABEventListener && googleIABEventListener.skus_save != null)
        {
            // Each known product id writes its price string into a fixed label: chest_2 to 0,
            // chest_7 to 1, chest_15 to 2, bonus_7 to 3, bonus_30 to 4, arena to 5, chest_40 to 6.
            // chest_price therefore needs seven entries, and unknown ids are ignored.
            for (int i = 0; i < googleIABEventListener.skus_save.Count; i++)
            {
                if (googleIABEventListener.skus_save[i].productId == "chest_2")
                {
                    chest_price[0].text = googleIABEventListener.skus_save[i].price;
                }
                else if (googleIABEventListener.skus_save[i].productId == "chest_7")
                {
                    chest_price[1].text = googleIABEventListener.skus_save[i].price;
                }
                else if (googleIABEventListener.skus_save[i].productId == "chest_15")
                {
                    chest_price[2].text = googleIABEventListener.skus_save[i].price;
                }
                else if (googleIABEventListener.skus_save[i].productId == "bonus_7")
                {
                    chest_price[3].text = googleIABEventListener.skus_save[i].price;
                }
                else if (googleIABEventListener.skus_save[i].productId == "bonus_30")
                {
                    chest_price[4].text = googleIABEventListener.skus_save[i].price;
                }
                else if (googleIABEventListener.skus_save[i].productId == "arena")
                {
                    chest_price[5].text = googleIABEventListener.skus_save[i].price;
                }
                else if (googleIABEventListener.skus_save[i].productId == "chest_40")
                {
                    chest_price[6].text = googleIABEventListener.skus_save[i].price;
                }
            }
        }
    }
	// Use this for initialization
	void Start () {

        // Labels 0 to 4 get a fixed count followed by LanguageScript string 38 for the single
        // chest or string 39 for the others.
        chest_name[0].text = "1 " + LanguageScript.get_string(38);
        chest_name[1].text = "5 " + LanguageScript.get_string(39);
        chest_name[2].text = "12 " + LanguageScript.get_string(39);

        chest_name[3].text = "25 " + LanguageScript.get_string(39);
        chest_name[4].text = "65 " + LanguageScript.get_string(39);

        if (OpenAutoExplainChest)
        {
            explainChestScript.Show();
        }
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void DefinePriceiOS()
    {
    }

    /// <summary>
    /// Only the gold offer sets the button color from gold; the paid offers always use
    /// buy_color[1].
    /// </summary>
    public void Select_1_chest()
    {
        select = items.chest_1;
        Check_color();
        Hide_all_chests();
        // The button, the highlight and the chest panel all use the same index, from 0 to 4.
        Highlight_position(0);
        all_chests[0].SetActive(true);
    }

    public void Select_2_chests()
    {
        select = items.chest_2;
        buy_image.color = buy_color[1];
        Hide_all_chests();
        Highlight_position(1);
        all_chests[1].SetActive(true);
    }

    public void Select_5_chests()
    {
        select = items.chest_7;
        buy_image.color = buy_color[1];
        Hide_all_chests();
        Highlight_position(2);
        all_chests[2].SetActive(true);
    }

    public void Select_15_chests()
    {
        select = items.chest_15;
        buy_image.color = buy_color[1];
        Hide_all_chests();
        Highlight_position(3);
        all_chests[3].SetActive(true);
    }


    public void Select_40_chests()
    {
        select = items.chest_40;
        buy_image.color = buy_color[1];
        Hide_all_chests();
        Highlight_position(4);
        all_chests[4].SetActive(true);
    }

    /// <summary>
    /// Handles only the paid chest ids; chest_1, none and arena do nothing here. Each paid id shows
    /// the bought panel, plays the chest sound and logs its count to analytics with value 0.
    /// </summary>
    public void Valid_item(ShopScript.items product_id)
    {
        if (product_id == items.chest_2)
        {
            go_bought_chest.SetActive(true);
            AudioSource.PlayClipAtPoint(sound_caisse, Vector3.zero);
            googleAnalytics.LogEvent("Buy", "Chest", "2 chests", 0);
        }

        if (product_id == items.chest_7)
        {
            go_bought_chest.SetActive(true);
            AudioSource.PlayClipAtPoint(sound_caisse, Vector3.zero);
            googleAnalytics.LogEvent("Buy", "Chest", "7 chests", 0);
        }

        if (product_id == items.chest_15)
        {
            go_bought_chest.SetActive(true);
            AudioSource.PlayClipAtPoint(sound_caisse, Vector3.zero);
            googleAnalytics.LogEvent("Buy", "Chest", "15 chests", 0);
        }

        if (product_id == items.chest_40)
        {
            go_bought_chest.SetActive(true);
            AudioSource.PlayClipAtPoint(sound_caisse, Vector3.zero);
            googleAnalytics.LogEvent("Buy", "Chest", "40 chests", 0);
        }
    }


	public void buy(){
        Debug.Log(select);
		// One chest costs 100 gold: with 250 gold a buy adds one chest and leaves 150. With less
		// than 100, nothing happens.
		if (select == items.chest_1 && settings.myGold >= 100){
			Check_color();
			settings.myChest ++;
			settings.myGold -= 100;

			go_bought_chest.SetActive(true);
			AudioSource.PlayClipAtPoint(sound_caisse, Vector3.zero);

            googleAnalytics.LogEvent("Buy", "Chest", "one chest", 100);
		}
        else
        {
            // Starts a purchase on each enabled store. The GoogleIAB ids match the item names
            // while the Amazon ids differ, and nothing is granted in this method.
            if (select == items.chest_2)
            {
                if (GameSettingsScript.google)
                {
                    GoogleIAB.purchaseProduct("chest_2");
                }

                if (GameSettingsScript.amazon)
                {
                    amazonIAP.Purchase("chests_5");
                }
            }

            if (select == items.chest_7)
            {
                if (GameSettingsScript.google)
                {
                    GoogleIAB.purchaseProduct("chest_7");
                }

                if (GameSettingsScript.amazon)
                {
                    amazonIAP.Purchase("chests_12");
                }
            }

            if (select == items.chest_15)
            {
                if (GameSettingsScript.google)
                {
                    GoogleIAB.purchaseProduct("chest_15");
                }

                if (GameSettingsScript.amazon)
                {
                    amazonIAP.Purchase("chests_25");
                }
            }

            if (select == items.chest_40)
            {
                if (GameSettingsScript.google)
                {
                    GoogleIAB.purchaseProduct("chest_40");
                }

                if (GameSettingsScript.amazon)
                {
                    amazonIAP.Purchase("chests_65");
                }
            }
        }
	}

	/// <summary>
	/// -1 hides the highlight; any other value shows it on that button, so pos must be a valid
	/// all_button index.
	/// </summary>
	void Highlight_position(int pos){

		if (!highlight.gameObject.activeInHierarchy){
			highlight.gameObject.SetActive(true);
		}

		if (pos != -1)
        {
			highlight.position = all_button[pos].position;
		}else{
			highlight.gameObject.SetActive(false);
		}
	}

	public void Show_shop(){
        Hide_all_chests();
        Highlight_position(-1);
        select = items.none;
	}

    /// <summary>
    /// Moves the highlight at once and selects the single chest a tenth of a second later.
    /// </summary>
    IEnumerator launch_chest_late()
    {
        Highlight_position(0);
        yield return new WaitForSeconds(0.1f);
        Select_1_chest();
    }

	/// <summary>
	/// buy_color[0] is used when gold is below 100, the price of one chest; otherwise buy_color[1].
	/// </summary>
	void Check_color(){

		if (settings.myGold < 100){
			buy_image.color = buy_color[0];
		}else{
			buy_image.color = buy_color[1];
		}

	}

	void Hide_all_chests(){
        // Hides every chest panel so that only the newly selected one shows afterwards.
        foreach (GameObject g in all_chests)
        {
            g.SetActive(false);
        }
	}


	public void ClosePanelBought(){
		go_bought_chest.SetActive(false);
	}

    public void Show_bonus()
    {
        panel_bonus.SetActive(true);
    }

    public void Hide_bonus()
    {
        panel_bonus.SetActive(false);
    }

    public void Buy_bonus_7days(string type)
    {
        // Only "7" and "30" do anything; each logs its analytics event first and then calls every
        // enabled store.
        if (type == "7")
        {
            googleAnalytics.LogEvent("Buy", "Bonus", "7 days", 0);
            if (GameSettingsScript.google)
            {
                GoogleIAB.purchaseProduct("bonus_7");
            }

            if (GameSettingsScript.amazon)
            {
                amazonIAP.Purchase("bonus_7");
            }
        }

        if (type == "30")
        {
            googleAnalytics.LogEvent("Buy", "Bonus", "30 days", 0);
            if (GameSettingsScript.google)
            {
                GoogleIAB.purchaseProduct("bonus_30");
            }

            if (GameSettingsScript.amazon)
            {
                amazonIAP.Purchase("bonus_30");
            }
        }
    }

    internal void BuyArena()
    {
        // Calls GoogleIAB directly, without a store flag check or an analytics event.
        GoogleIAB.purchaseProduct("arena");
    }
}
