/*
 * Runs in-app purchasing through the Android billing plugin, with handlers for iOS StoreKit
 * results: it registers every product SKU, starts a purchase, sends the returned receipt to a
 * verification server and grants the item once the server answers. The purchased SKU is kept
 * enciphered in the static inappItem between the billing callback and the server reply, so a
 * second purchase started before the reply would overwrite it. After a successful check,
 * consumable SKUs are consumed first and granted from the consumed callback, while others are
 * granted at once. ProductProvide writes ownership and flags to UserData and saves them, and
 * restore results also go through it.
 */
using Zalverio.Web;
using IgaworksUnityPluginAOS;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopManager : MonoBehaviour
{
    //조각상점 혹은 구글플레이 콘솔에 등록되어있는 공개 키 넣어줘야함
    private const string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    /// <summary>
    /// The single live ShopManager, set in Awake and read by every static handler, so those
    /// handlers need Awake to have run.
    /// </summary>
    private static ShopManager instance;

    /// <summary>
    /// SKU of the purchase awaiting verification, kept enciphered; it is set when a receipt is sent
    /// and read back by WebConnect and OnVerificationComplete.
    /// </summary>
    private static string inappItem = Lock.Encrypt("asdf");

    /// <summary>
    /// Returns the tracked instance, or else finds one in the scene, or else creates a new
    /// GameObject carrying the component, whose Awake then registers it.
    /// </summary>
    public static ShopManager Instance
    {
        get
        {
            if (null == instance)
            {
                instance = FindObjectOfType(typeof(ShopManager)) as ShopManager;
            }
            if (null == instance)
            {
                var go = new GameObject();
                instance = go.AddComponent<ShopManager>();
            }
            return instance;
        }
    }
    /// <summary>
    /// Enciphered extra gold from the character pack; ProductProvide sets it, and
    /// OnVerificationComplete pays it out and resets it to zero.
    /// </summary>
    public string bonus = Lock.Encrypt("0");

    /// <summary>
    /// Maps short keys such as "Gold_1" or "Character3" to lowercase store SKUs; it is filled in
    /// Awake.
    /// </summary>
    public Dictionary<string, string> InAppList = new Dictionary<string, string>();
    public string GoldPrice = Lock.Encrypt("5000");
    // The gold packs' SKUs and the gold each gives (enciphered).
    Dictionary<string, string> goldPacks = new Dictionary<string, string>();

    string url = "https://receipts.example/admin/receiptverification.php";

    /// <summary>
    /// Index 0 is never given a SKU, so character numbers run from 1 to 14 and 0 can stand for "not
    /// a character".
    /// </summary>
    static string[] charName = { "Mav", "Zenobia", "Roka", "Lion", "Riff", "Laruha", "Modiark", "Julian", "Balter", "Oland", "Scar", "Drake", "Gilbert", "Menath", "Lucia" };

    void Awake()
    {
        // A second copy destroys itself before touching the lists, so the Add calls below never
        // hit duplicate keys on it.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        InAppList.Clear();

        InAppList.Add("Exp", "comboknights.2XEXP".ToLower());
        InAppList.Add("Continue", "comboknights.RemoveAds".ToLower());
        InAppList.Add("BloodSteal", "comboknights.Lifesteal".ToLower());
        InAppList.Add("Equip", "comboknights.2XEquipment".ToLower());
        InAppList.Add("CharacterPack1", "comboknights.CharacterPack1".ToLower());
        InAppList.Add("Gold", "comboknights.5000Gold".ToLower());
        InAppList.Add("Gold_1", "comboknights.12000Gold".ToLower());
        InAppList.Add("Gold_2", "comboknights.30000Gold".ToLower());
        InAppList.Add("RaidOneMore", "comboknights.RaidContinue".ToLower());
        InAppList.Add("Auto", "comboknights.AutoPlay".ToLower());

        // Builds Character1 to Character14; for example, i = 3 gives "comboknights.roka".
        for (int i = 1; i < 15; i++)
        {
            InAppList.Add("Character" + i, "comboknights." + charName[i].ToLower());
        }

        // Gold packs are keyed by the same lowercase SKUs so a purchased SKU can be looked up
        // directly; the first pack reuses GoldPrice.
        goldPacks.Add(InAppList["Gold"], GoldPrice);
        goldPacks.Add(InAppList["Gold_1"], Lock.Encrypt("12000"));
        goldPacks.Add(InAppList["Gold_2"], Lock.Encrypt("30000"));

        // The instance is set only after the lists are filled, then kept across scene loads.
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // Every SKU is registered with the billing plugin before the handlers are attached and the
        // store is loaded.
        for (int i = 1; i < 15; i++)
            AddProduct(InAppList["Character" + i]);

        AddProduct(InAppList["Auto"]);

        AddProduct(InAppList["Exp"]);// exp
        AddProduct(InAppList["Continue"]);// continue
        AddProduct(InAppList["Equip"]);
        AddProduct(InAppList["BloodSteal"]);// 피 흡혈
        AddProduct(InAppList["CharacterPack1"]);
        AddProduct(InAppList["Gold"]);
        AddProduct(InAppList["Gold_1"]);
        AddProduct(InAppList["Gold_2"]);
        AddProduct(InAppList["RaidOneMore"]);

        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;//구입상품 호출했을 때
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

        SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore(publicKey);
    }
    //상품 추가
    void AddProduct(string product)
    {
        //inventory에 추가
        SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(product);
    }
    //상품 구입시 호출하는 함수
    public void Purchase(string product, string number = "")
    {
        // The loading popup stays up until a billing, restore or verification handler destroys it.
        MainManager.loadingPopup = Common.PopupCreate("Popup_Loading");
        // The key is product plus number, so Purchase("Gold", "_1") buys "comboknights.12000gold";
        // a key missing from InAppList throws KeyNotFoundException.
        SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(InAppList[product + number]);
    }
    //상품 구입 복원 시 호출하는 함수(아이템 중복 구입 시)
    public void Restore()
    {
        // Results arrive in OnRetriveProductsFinised, which is subscribed only after billing setup
        // has succeeded.
        SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
    }

    static void OnBillingConnected(BillingResult result)
    {
        if (result.isSuccess)
        {
            // Restore results are handled only once billing setup has succeeded.
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
        }
    }
    static void OnRetriveProductsFinised(BillingResult result)//복원 했을때
    {
        if (result.isSuccess)
        {
            // Re-grants every SKU the store reports as owned, without receipt verification.
            for (int i = 0; i < SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases.Count; i++)
            {
                string item = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases[i].SKU;
                ProductProvide(item);
            }
            Destroy(MainManager.loadingPopup);
            AndroidMessage.Create(Localization.Get("restore"), Localization.Get("restoresuccess"));
        }
    }

    //구입 후(구입 실패시도 여기임)
    static void OnProductPurchased(BillingResult result)//구글 결제 창 완료 눌렀을 때
    {
        if (result.isSuccess)
        {
            OnProcessingPurchasedProduct(result.purchase);
        }
        else
        {
            // On failure the buy buttons are re-enabled and the loading popup is closed; only an
            // already-owned error gets a message.
            MainManager.ButtonSwitch = true;//구입 중일때 눌러버렸을 경우

            Destroy(MainManager.loadingPopup);
            if (result.message.Contains("Item Already Owned"))
            {
                AndroidMessage.Create(Localization.Get("productpurchasefailed"), Localization.Get("productpurchasefailedbody1"));
            }
        }
    }

    static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {
        string productID = purchase.SKU;
        // The SKU must be stored before the request starts, because the verification reply reads
        // it back from inappItem.
        inappItem = Lock.Encrypt(productID);

        // Device "1" sends the signed purchase JSON, its signature and the public key, and leaves
        // the receipt field empty.
        new ReceiptVerification().Connect(new ReceiptVerification.Receipt("1", "", false, purchase.originalJson, purchase.signature, publicKey));
    }

    static void OnProductConsumed(BillingResult result)
    {
        // Consumption is requested only for gold packs and RaidOneMore after a verified receipt,
        // so those items are granted here.
        OnVerificationComplete();
    }

    static void OnStoreKitInitComplete(ISN_Result result)
    {//스토어 킷 연동끝나면 실행됨
        // The handler removes itself after the first StoreKit initialization result.
        IOSInAppPurchaseManager.instance.OnStoreKitInitComplete -= OnStoreKitInitComplete;
    }

    static void OnRestoreComplete(ISN_Result result)
    {
        if (result.IsSucceeded)
        {
            IOSNativePopUpManager.showMessage(Localization.Get("restore"), Localization.Get("restoresuccess"));
        }

        // The loading popup is closed whether or not the restore succeeded.
        Destroy(MainManager.loadingPopup);
    }

    //구입이 되면(구입되었다는 액티비티만 뜸 실제 결제는 아님)
    static void OnTransactionComplete(IOSStoreKitResponse responce)
    {
        //state 는 구입 결과를 말함
        switch (responce.state)
        {//InAppPurchaseState:다른 폰에서 구입 한 것을 복원(Restored), 아이폰 기본 잠금에서 승인이 요구 될 때 (Deferred), 구입하려고 했을 때 실패(Failed)

            case InAppPurchaseState.Purchased://구입했을 때
                {
                    // Device "2" sends the StoreKit receipt alone and leaves the Android fields
                    // empty.
                    inappItem = Lock.Encrypt(responce.productIdentifier);
                    new ReceiptVerification().Connect(new ReceiptVerification.Receipt("2", responce.receipt, false, string.Empty, string.Empty, string.Empty));
                }
                break;
            case InAppPurchaseState.Restored://복원 했을 때
                // Restored purchases are granted directly, without a server check.
                ProductProvide(responce.productIdentifier);
                break;
            case InAppPurchaseState.Deferred:
                Destroy(MainManager.loadingPopup);

                MainManager.ButtonSwitch = true;//앱이 background돌아가다가 결제 팝업 뜨면 Deferred가 실행됨
                break;

            case InAppPurchaseState.Failed:
                //결제 실패할 시 다시 누를 수 있게
                Destroy(MainManager.loadingPopup);
                MainManager.ButtonSwitch = true;
                break;
        }
    }

    static void OnVerificationComplete(IOSStoreKitVerificationResponse responce)
    {
    }

    //영수증 확인을 마쳤으면 보상 지급
    static void OnVerificationComplete()
    {
        // Reads back the SKU stored when the receipt was sent.
        string productID = Lock.Decrypt(inappItem);
        // Calls IgaworksManager's cohort, buy and first reports for the SKU before granting it.
        IgaworksManager.AdbrixCohort(IgaworksUnityPluginAOS.CohortVariable.COHORT_1, "InAppUser");
        IgaworksManager.AdbrixBuy(productID);
        IgaworksManager.AdbrixFirst(productID);

        ProductProvide(productID);

        //캐릭터 추가
        int charID = CharacterInAppToInt(productID);
        // Character SKUs and the pack refresh achievements and any open character popup; gold
        // packs refresh the main UI; RaidOneMore resumes the raid.
        if (charID > 0 || (instance.InAppList["CharacterPack1"] == productID))
        {
            //업적 확인
            AchievementManager.SubmitCharacter();

            if (CharacterPopup.popup)
                CharacterPopup.popup.GetComponent<CharacterPopup>().CharacterInfoSetting();
        }
        else if (instance.goldPacks.ContainsKey(productID))
        {
            MainManager.Refresh();
        }
        else if (instance.InAppList["RaidOneMore"] == productID)
        {
            RaidOneMoreBuySuccess();
        }

        if (InAppAutoPopup.popup)
        {
            InAppAutoPopup.popup.GetComponent<InAppAutoPopup>().Success();
        }

        //인게임에서 인앱 결제 시도한 경우
        if (GameManager.gameResultSystem)
        {
            // On a game result screen, the character offer panel is closed first and then the
            // result popup is rebuilt.
            if (charID > 0 || instance.InAppList["CharacterPack1"] == productID)//캐릭터팩, 캐릭터 팔았으면
                CharBuyPopupHide();

            InAppResultPopupShow();
        }

        // Pays out the character pack's bonus: it is added to gold, counted up on screen by
        // Increase, then reset so it is paid only once.
        if (UserData.EncToDecInt(instance.bonus) > 0)
        {
            UserData.EncPlus(ref UserData.userGold, UserData.EncToDecInt(instance.bonus));
            instance.StartCoroutine(Increase(UserData.EncToDecInt(instance.bonus)));
            UserData.UserGold = UserData.UserGold;
            instance.bonus = Lock.Encrypt("0");
        }
    }

    public static void ProductProvide(string product)
    {
        // This is 0 for any SKU that is not a single character.
        int charID = CharacterInAppToInt(product);

        if (product.Equals(instance.InAppList["CharacterPack1"]))//character Pack
        {
            instance.bonus = Lock.Encrypt("1000");
            // Marks characters 10 to 13 as owned, because j starts at 10 and stops before 14.
            for (int i = 14, j = 10; j < i; j++)
            {
                UserData.charInfo[j].own = Common.True;
            }
        }
        else if (charID > 0)
            UserData.charInfo[charID].own = Common.True;
        else if (product.Equals(instance.InAppList["Continue"]))//remove ads
            UserData.inapplist.ContinueBonus = true;
        else if (product.Equals(instance.InAppList["Exp"]))//exp 2x
            UserData.inapplist.ExpBonus = true;
        else if (product.Equals(instance.InAppList["Equip"]))//equip 2x
            UserData.inapplist.EquipBonus = true;
        else if (product.Equals(instance.InAppList["BloodSteal"]))//blood steal
            UserData.inapplist.BloodStealBonus = true;
        else if (instance.goldPacks.ContainsKey(product))
        {
            // Decodes the pack's enciphered amount and adds it, so "comboknights.12000gold" adds
            // 12000.
            UserData.UserGold += UserData.EncToDecInt(instance.goldPacks[product]);
            if (GoldPopup.popup)
                Destroy(GoldPopup.popup);
        }
        else if (product.Equals(instance.InAppList["Auto"]))
        {
            UserData.InAppAuto = true;
        }

        // Every call refreshes the main UI and saves both character ownership and the in-app
        // flags, even when no branch matched.
        MainManager.Refresh();

        UserData.ClassDataSave<UserData.CharacterInfo[]>(UserData.charInfo, "charInfo");
        UserData.ClassDataSave<UserData.InAppList>(UserData.inapplist, "inapplist");
    }

    /// <summary>
    /// Counts the on-screen gold labels up by gold, one step per frame: 100 while at least 100 is
    /// left, then 10, then 1. For 250 that is 100, 100, then five steps of 10, which is seven
    /// frames in all. Each label is parsed with its commas removed and rewritten with thousand
    /// separators, so "12,000" becomes "12,100".
    /// </summary>
    public static IEnumerator Increase(int gold)
    {
        int temp = gold;
        int minus = 0;

        // The looping sound plays for the whole count and is stopped when the count ends.
        SoundManager.PlaySFXLoop(GameManager.LoopSound, "GoldIncrease");
        while (true)
        {
            if (temp > 0)
            {
                if (temp >= 100)
                    minus = 100;
                else if (temp >= 10)
                    minus = 10;
                else if (temp > 0)
                    minus = 1;

                temp -= minus;

                if (GameManager.instance)
                    GameManager.instance.t_Gold.text = (int.Parse(GameManager.instance.t_Gold.text.Replace(",", string.Empty)) + minus).ToString("N0");
                if (MainManager.instance)
                    MainManager.instance.t_gold.text = (int.Parse(MainManager.instance.t_gold.text.Replace(",", string.Empty)) + minus).ToString("N0");
            }
            else
            {
                SoundManager.StopSFXObject(GameManager.LoopSound);
                break;
            }
            yield return null;
        }
        SoundManager.StopSFXObject(GameManager.LoopSound);
    }

    public void WebConnectProxy<T>(T connectInfo, Dictionary<string, object> param, int delay = 10, bool retry = false)
    {
        // Starts WebConnect on this MonoBehaviour, casting connectInfo to Base and passing delay
        // and retry through.
        StartCoroutine(WebConnect(connectInfo as Base, param, delay, retry));
    }

    /// <summary>
    /// Waits one frame, then posts param as JSON in the "params" form field to url and polls once
    /// per frame until a reply arrives, an error occurs or delay seconds pass.
    /// </summary>
    public IEnumerator WebConnect(Base connectInfo, Dictionary<string, object> param, int delay, bool retry)
    {
        yield return null;
        WWWForm form = new WWWForm();
        form.AddField("params", JsonFx.Json.JsonWriter.Serialize(param));

        WWW w = new WWW(url, form);
        float time = delay;

        while (true)
        {
            time -= Time.deltaTime;

            if (time > 0)
            {
                if (w.isDone && w.error == null)
                {
                    MainManager.ButtonSwitch = true;

                    Destroy(MainManager.loadingPopup);
                    string message = string.Empty;
                    string message1 = string.Empty;
                    // A body of exactly "1000" means the receipt was accepted.
                    if (w.text == "1000")//영수증 확인 성공 했을 때
                    {
                        message = "purchasesuccess";
                        message1 = "successinfo";

                        // Gold packs and RaidOneMore are consumed and then granted from
                        // OnProductConsumed; every other SKU is granted at once.
                        if (instance.goldPacks.ContainsKey(Lock.Decrypt(inappItem)) || Lock.Decrypt(inappItem) == instance.InAppList["RaidOneMore"])//내부 재화는 사용해야함
                        {
                            SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(Lock.Decrypt(inappItem));
                        }
                        else
                        {
                            ShopManager.OnVerificationComplete();
                        }
                    }
                    else
                    {
                        // A rejected receipt is still consumed, and a failure message is shown.
                        SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(Lock.Decrypt(inappItem));
                        message = "purchasefail";
                        message1 = "failinfo";
                    }

                    AndroidMessage.Create(Localization.Get(message), Localization.Get(message1));
                    break;
                }

                // On a request error, or once time runs out, the loop exits without showing a
                // message and the request is disposed.
                if (w.error != null)
                {//영수증 확인 실패 했을 때
                    break;
                }
            }
            else
                break;
            yield return null;
        }

        w.Dispose();
    }

    public static void CharBuyPopupHide()
    {
        // Requires the game result system and its game-over popup to exist.
        GameOverPopup gop = GameManager.gameResultSystem.gameoverpopup.GetComponent<GameOverPopup>();
        gop.inappcharacter.GetComponent<InAppCharacterPanel>().Success();
    }

    public static void RaidOneMoreBuySuccess()
    {
        GameOverPopup gop = GameManager.gameResultSystem.gameoverpopup.GetComponent<GameOverPopup>();
        gop.inappraid.SetActive(false);

        // Reloads the selected character before the raid counts are reset.
        UserData.DataLoad<string>(ref UserData.selectCharacter, "selectCharacter");

        RaidData.EnableCount = RaidData.EnableCharInit();//호스팅 캐릭터 횟수 한번 더 차감
        gop.raidSelectChar = UserData.SelectCharacter;

        RaidData.EnableCount++;//50퍼 버프 생성

        // Adds one ticket back for the selected raid, 1 or 2; any other value adds none.
        if (RaidMapControl.SelectRaid == 1)
            UserData.RaidTicket++;
        else if (RaidMapControl.SelectRaid == 2)
            UserData.RaidTicket1++;

        gop.raid.SetActive(true);
    }

    public static void InAppResultPopupShow()
    {
        GameOverPopup gop = GameManager.gameResultSystem.gameoverpopup.GetComponent<GameOverPopup>();
        gop.InAppProductRandomShow();

        gop.inappAD.SetActive(false);
        gop.inappEXP.SetActive(false);
        gop.inappEquip.SetActive(false);
        gop.inappBlood.SetActive(false);
        gop.inappcharacter.SetActive(false);

        // Shows the result panel, or a success message when the offered item was RaidOneMore.
        if (Lock.Decrypt(GameOverPopup.InAppItem) != "RaidOneMore")
        {
            gop.result.SetActive(true);
        }
        else
        {
            GameObject popup = Common.PopupCreate("Popup_Message");
            popup.GetComponent<MessagePopup>().Init("raidonemoresuccess", true);
        }
    }

    //제품ID를 캐릭터 번호로 변환(캐릭터 구입시에 사용)
    static int CharacterInAppToInt(string productID)
    {
        // Returns the character number whose SKU matches, so "comboknights.roka" gives 3; returns
        // 0 when none matches.
        for (int i = 1; i < charName.Length; i++)
            if (instance.InAppList["Character" + i] == productID)
            {
                return i;
            }

        return 0;
    }
}

public class ReceiptVerification : Base
{
    /// <summary>
    /// Fields posted for verification: callers set device "1" with signed data, signature and key,
    /// or device "2" with a receipt.
    /// </summary>
    public class Receipt
    {
        public string receipt;
        public bool isTest;
        public string signed_data;
        public string signature;
        public string public_key_base64;
        public string device;

        public Receipt(string device = "", string receipt = "", bool isTest = false, string signed_data = "", string signature = "", string publicKey = "")
        {
            this.receipt = receipt;
            this.isTest = isTest;
            this.signed_data = signed_data;
            this.signature = signature;
            this.public_key_base64 = publicKey;
            this.device = device;
        }
    }

    /// <summary>
    /// Passes straight on to InputData.
    /// </summary>
    public override void Response(object data)
    {
        InputData();
    }

    public override void Connect(object param = null)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        // Round-trips the Receipt through JSON to get a name-to-value dictionary of its fields.
        dic = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(JsonFx.Json.JsonWriter.Serialize(param));

        // Needs a GameObject named ShopManager in the scene; verification gets a 7-second timeout
        // and no retry.
        GameObject.Find("ShopManager").GetComponent<ShopManager>().WebConnectProxy<ReceiptVerification>(this, dic, 7, false);
    }

    public override void InputData()
    {
    }
}
