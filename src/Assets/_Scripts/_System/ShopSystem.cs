/*
 * Runs a shop trading window: it builds stock and prices, lets the player stage purchases and
 * sales, and then applies the trade to shared game data in DateFile.instance. SetShopItems must
 * run before OpenShopWindow, because it sets the shop type, owner actor, renown and stock that the
 * window reads. ChangeItem only edits the pending buyItems, sellItems and wSellItems counts and
 * locks further changes. UpdateMoneyText redraws both panels through SetItems and MakeItem and
 * releases that lock. ShopOK asks for confirmation, ShopingEnd moves items and money, adjusts
 * renown and calls ShopRest, and CloseShopWindow destroys the icons once its slide-out tween ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopSystem : MonoBehaviour {
    /// <summary>
    /// Static reference assigned in Awake; it points at the most recently awakened ShopSystem.
    /// </summary>
    public static ShopSystem instance;
    /// <summary>
    /// Serves as the percentage denominator for prices and renown scaling, and as the largest price
    /// shift renown can cause: at renown 5000 the buy percent drops by the full 100.
    /// </summary>
    const int maxShopCostChange = 100;
    public Dictionary<int, int> shopItems; //物品，数量
    /// <summary>
    /// Pending purchases, mapping item id to a quantity taken from shopItems; only ShopingEnd
    /// applies them and ShopRest empties them.
    /// </summary>
    Dictionary<int, int> buyItems;
    /// <summary>
    /// Pending sales from the main actor; wSellItems below holds pending sales from holder -999,
    /// whose capacity is read from Warehouse.
    /// </summary>
    Dictionary<int, int> sellItems;
    Dictionary<int, int> wSellItems;
    public GameObject shopWindow;
    public Text[] shopUiText;
    public Text shopNameText;
    public Text shopMoneyText,actorMoneyText,actorItemSizeText;
    public Text moneyChangeText;
    public Image shopBaseLevelBarRight,shopBaseLevelBarLeft, shopLevelBarRight , shopLevelBarLeft;
    public Toggle[] actorItemToggle;
    public Toggle[] shopItemToggle;
    public Button shopOkButton, shopRestButton;
    public Transform[] actorItemHolder;
    public Transform[] shopItemHolder;
    public Transform buyItemHolder, sellItemHolder;
    public GameObject itemIcon;
    public Image[] dragItemDes;
    public Image[] equipIcons;
    public Text[] equipHpText;
    public Text equipWeightText;
    public Toggle[] changeItemTypToggle;

    int shopSystemTyp = 0; //商店类型
    int actorShopId = 0; //人物商店人物id
    /// <summary>
    /// Both costs are percentages of an item's field 905 value; for example, cost 120 makes a
    /// 50-value item cost 60 in BaseBuyItemMoney.
    /// </summary>
    int shopSystemCost = 0; //商店价格
    int shopSellCost = 0; //商店回收价格
    /// <summary>
    /// Set to true during the open and close tweens and back to false when each tween completes, so
    /// it acts as a busy flag that makes OpenShopWindow return while a slide is running.
    /// </summary>
    bool shopWindowOpen = false; //商店窗口是否开启
    int newShopLevel = 0; //商店新声望
    int showLevelAdd = 0; //显示声望变化
    public int actorItemTyp = 0; //自己物品类型
    public int shopItemTyp = 0; //商店物品类型
    /// <summary>
    /// Set by ChangeItem and cleared only at the end of UpdateMoneyText; while it is true,
    /// ChangeItem ignores every call.
    /// </summary>
    bool itemChangeIng = false; //道具转移中
    public bool needUpdate = false; //转移完毕后是否立即更新金钱和道具
    /// <summary>
    /// Public drop-end flags consumed in LateUpdate; each one hides its drag description image and
    /// may trigger a refresh.
    /// </summary>
    public bool actorItemDropEnd, actorEquipDropEnd, sellItemDropEnd, shopItemDropEnd, buyItemDropEnd;
    /// <summary>
    /// At 0, the main actor is the browsed holder and receives purchases; at 1, holder -999 does.
    /// ChangeItemTyp changes it, and each open resets it to 0.
    /// </summary>
    int changeItemTyp = 0;

    //调整商店声望
    public void ChangeShopLevel(int shopTyp, int value) {
        int level = DateFile.instance.storyShopLevel[shopTyp];
        // Only gains are scaled; losses apply in full. The factor is the percentage 300 -
        // level*400/5000, floored at 10, or 100 when renown is negative. At level 1000 the factor
        // is 220, so a gain of 10 becomes 22; from level 3625 up the factor stays at 10, so a gain
        // of 10 becomes 1.
        if (value > 0) {
            //声望越高，声望增长越慢，最低降至10%
            value = value * (level >= 0 ? Mathf.Max(300 - level * 400 / 5000, 10) : maxShopCostChange) / maxShopCostChange;
        }
        // Renown is kept within -5000 and 5000*GetMaxWorldValue()/1000, so the upper bound equals
        // 5000 only when GetMaxWorldValue returns 1000.
        DateFile.instance.storyShopLevel[shopTyp] = Mathf.Clamp(level + value, -5000, 5000 * DateFile.instance.GetMaxWorldValue() / 1000);
    }

    //开启商店窗口
    public void OpenShopWindow() {
        // Returns while a slide tween is running; the OnComplete below sets the flag back to
        // false.
        if (shopWindowOpen) { return; }
        shopWindowOpen = true;
        shopWindow.SetActive(true);
        YesOrNoWindow.instance.ShwoWindowMask(shopWindow.transform, true);
        // Every open starts on the first tab of each toggle group, with the main actor as holder.
        changeItemTyp = 0;
        actorItemTyp = 0;
        shopItemTyp = 0;
        changeItemTypToggle[0].isOn = true;
        actorItemToggle[0].isOn = true;
        shopItemToggle[0].isOn = true;
        bool changeWarehouseCanUse = false;
        // Holder 1 can only be chosen when the current place has home data and one of its
        // buildings has field 0 equal to 1004 or 1007; otherwise toggle 1 stays non-interactable.
        if (DateFile.instance.baseHomeDate.ContainsKey(DateFile.instance.mianPartId) && DateFile.instance.baseHomeDate[DateFile.instance.mianPartId].ContainsKey(DateFile.instance.mianPlaceId)) {
            List<int> buildIds = new List<int>(DateFile.instance.homeBuildingsDate[DateFile.instance.mianPartId][DateFile.instance.mianPlaceId].Keys);
            for (int i = 0; i < buildIds.Count; i++) {
                int[] buildDate = DateFile.instance.homeBuildingsDate[DateFile.instance.mianPartId][DateFile.instance.mianPlaceId][buildIds[i]];
                if (buildDate[0] == 1007 || buildDate[0] == 1004) {
                    changeWarehouseCanUse = true;
                    break;
                }
            }
        }
        changeItemTypToggle[1].interactable = changeWarehouseCanUse;
        // All four renown bars are zeroed so fills from an earlier visit do not linger; only
        // ShopingEnd fills the trade bars again.
        shopBaseLevelBarRight.fillAmount = 0;
        shopBaseLevelBarLeft.fillAmount = 0;
        shopLevelBarRight.fillAmount = 0;
        shopLevelBarLeft.fillAmount = 0;
        // For an actor's shop, the shop-type name is joined with a message fragment and the
        // actor's name.
        if (actorShopId != 0) {
            shopNameText.text = string.Format("{0}{1}{2}", DateFile.instance.storyShopDate[shopSystemTyp][0], DateFile.instance.massageDate[11][2], DateFile.instance.GetActorName(actorShopId, false, false));
        } else {
            shopNameText.text = DateFile.instance.storyShopDate[shopSystemTyp][0];
        }
        // Bars fill by renown/5000 on the side matching its sign: renown 2500 fills the right bar
        // to 0.5, and renown -1000 fills the left bar to 0.2.
        if (newShopLevel > 0) {
            shopBaseLevelBarRight.fillAmount = (float)newShopLevel / 5000f;
        } else if (newShopLevel < 0) {
            shopBaseLevelBarLeft.fillAmount = (float)Mathf.Abs(newShopLevel) / 5000f;
        }
        // Pending trades start fresh on each visit, and UpdateMoneyText below needs these
        // dictionaries to exist.
        buyItems = new Dictionary<int, int>();
        sellItems = new Dictionary<int, int>();
        wSellItems = new Dictionary<int, int>();
        UpdateShopEquips();
        UpdateMoneyText();
        // The window starts 1200 units above and slides in over 0.3 s; SetUpdate(true) makes the
        // tween ignore Time.timeScale.
        shopWindow.transform.localPosition = new Vector3(0, 1200, 0);
        shopWindow.transform.DOLocalMoveY(0, 0.3f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(() => { shopWindowOpen = false; });
    }

    //设置商店物品与价格
    public void SetShopItems(int shopTyp, int moneyCost, int levelAdd = 0, int isTaiWu = 0, int shopActorId = 0) {
        actorShopId = shopActorId;
        if (actorShopId != 0) { //人物的商店
            // For an actor's shop, the shopTyp argument is replaced by field 16 of the GetGangDate
            // entry named by the actor's field 9.
            shopTyp = int.Parse(DateFile.instance.GetGangDate(int.Parse(DateFile.instance.GetActorDate(actorShopId, 9, false)), 16)); //势力店类型
        }
        // shopItems is created in Start, so Start must have run before this call.
        shopItems.Clear();
        shopSystemTyp = shopTyp;
        showLevelAdd = levelAdd;
        // levelAdd only shifts the renown used for prices and stock; stored renown is not changed
        // here, and showLevelAdd keeps the shift for the bars in ShopingEnd.
        newShopLevel = DateFile.instance.storyShopLevel[shopTyp] + levelAdd;
        if (actorShopId != 0) {
            // Actor shops price by favor: favor 10 gives a sell percent of 80 and a buy percent of
            // moneyCost - 150.
            int num = DateFile.instance.GetActorFavor(false, DateFile.instance.MianActorID(), actorShopId, true);
            shopSellCost = 30 + num * 5;
            shopSystemCost = moneyCost - num * 15;
        } else {
            // Other shops price by renown: at 2500 the sell percent is 25 + 12 = 37 and the buy
            // percent is moneyCost - 50, with the renown shift clamped to ±100.
            shopSellCost = 25 + newShopLevel / 200;
            shopSystemCost = moneyCost - Mathf.Clamp(maxShopCostChange * newShopLevel / 5000, -maxShopCostChange, maxShopCostChange); //声望价格影响
        }
        // A stock already saved for this actor is reloaded, skipping entries with a non-positive
        // id or count, so the actor's goods persist between visits.
        if (actorShopId != 0 && DateFile.instance.actorShopDate.ContainsKey(actorShopId)) { //有商店物品，直接加载
            List<int> itemIds = new List<int>(DateFile.instance.actorShopDate[actorShopId].Keys);
            for (int i = 0; i < itemIds.Count; i++) {
                int itemId = itemIds[i];
                int num = DateFile.instance.actorShopDate[actorShopId][itemId];
                if (itemId > 0 && num > 0) {
                    shopItems.Add(itemId, num);
                }
            }
        } else { //随机生成商店物品
            // Column 2 is the base list of "id&count" entries separated by '|'.
            List<string> storyShopItems = new List<string>(DateFile.instance.storyShopDate[shopTyp][2].Split(new char[] { '|' })); //商店固定道具
            int level = Mathf.Clamp(newShopLevel, 0, 5000);
            // Renown clamped to 0..5000 unlocks up to five extra lists from columns 3 to 7; level
            // 2500 gives 2, which means columns 3 and 4. Columns equal to "0&0" are skipped.
            int levelItemListCount = level * 5 / 5000; //按声望追加的道具列表数量
            if (levelItemListCount > 0) { //随机道具
                for (int i = 0; i < levelItemListCount; i++) {
                    if (DateFile.instance.storyShopDate[shopTyp][3 + i] != "0&0") {
                        storyShopItems.AddRange(DateFile.instance.storyShopDate[shopTyp][3 + i].Split(new char[] { '|' }));
                    }
                }
            }
            // Collects every id that passes the appearance roll; the extra-event block checks it
            // to avoid stocking repeats.
            List<int> bookItemIds = new List<int>();
            for (int i = 0; i < storyShopItems.Count; i++) {
                string[] itemDate = storyShopItems[i].Split(new char[] { '&' });
                int itemId = int.Parse(itemDate[0]);
                if (itemId <= 0) { continue; }
                // The count after '&' is scaled by renown into a number of follow-on ids: "&4" at
                // level 2500 gives 2, so itemId+1 and itemId+2 may also appear.
                int itemNumber = Mathf.Max(int.Parse(itemDate[1]) * level / 5000, 0);
                // Items whose field 6 is 0 are created as fresh instances by MakeNewItem and
                // stocked as one unit; all others are stocked by id.
                int itemType = int.Parse(DateFile.instance.GetItemDate(itemId, 6, true));
                // Despite its name, itemCost is the stock quantity: 3 times a random 50..150
                // percent, which gives 1 to 4 units.
                int itemCost = itemType == 0 ? 1 : Mathf.Max(3 * UnityEngine.Random.Range(50, 151) / 100, 1);
                if (int.Parse(DateFile.instance.GetItemDate(itemId, 5, true)) == 20) { //书籍固定1本
                    itemCost = 1;
                }
                // Items of grade 3 or lower always appear; higher grades appear with a chance of
                // 100 - grade*10 percent, so grade 7 has 30 percent and grade 10 or higher never
                // appears.
                if (int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)) <= 3 || UnityEngine.Random.Range(0, 100) < 100 - int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)) * 10) { //品级越高出现几率越低
                    bookItemIds.Add(itemId);
                    shopItems.Add(itemType == 0 ? DateFile.instance.MakeNewItem(itemId, 0, 0, 50, 20) : itemId, itemCost);
                    if (itemNumber > 0) {
                        for (int n1 = 0; n1 < itemNumber; n1++) {
                            // Each follow-on id rolls its own grade chance and gets fewer units
                            // the further along it is: a base of 4 with itemNumber 2 gives 4-2=2
                            // for the first and max(0,1)=1 for the second.
                            int stepItemId = itemId + n1 + 1;
                            if (UnityEngine.Random.Range(0, 100) < 100 - int.Parse(DateFile.instance.GetItemDate(stepItemId, 8, true)) * 10) {
                                int stepItemType = int.Parse(DateFile.instance.GetItemDate(stepItemId, 6, true));
                                int stepItemCost = (stepItemType == 0)? 1: Mathf.Max(itemCost - itemCost * (n1 + 1) / itemNumber, 1);
                                shopItems.Add(stepItemType == 0 ? DateFile.instance.MakeNewItem(stepItemId, 0, 0, 50, 20) : stepItemId, stepItemCost);
                            }
                        }
                    }
                }
            }
            // Counts the skill items added below, so the trim step keeps about half of them on top
            // of its normal target.
            int storyItemNumber = 0;
            // Shop type 5 also stocks one unit of each item listed in column 1 of every skill the
            // player has at level 75 or more.
            if (shopTyp == 5) { //技艺达到75时加入相关道具
                List<int> doSkillIds = new List<int>(DateFile.instance.actorSkills.Keys);
                for (int i = 0; i < doSkillIds.Count; i++) {
                    int skillId = doSkillIds[i];
                    if (DateFile.instance.GetSkillLevel(skillId) >= 75) {
                        string[] skillStoryItemIds = DateFile.instance.skillDate[skillId][1].Split('|');
                        for (int n1 = 0; n1 < skillStoryItemIds.Length; n1++) {
                            int itemId = int.Parse(skillStoryItemIds[n1]);
                            if (itemId != 0) {
                                shopItems.Add(itemId, 1);
                                storyItemNumber++;
                            }
                        }
                    }
                }
            }
            // The target size is (15 + level/200) times a random 50..100 percent, plus half the
            // skill items. At level 2500 with no skill items the target is 13 to 27, so a stock of
            // 40 loses 13 to 27 entries.
            int deleteNumber = shopItems.Count - ((15 + Mathf.Max(level / 200, 0)) * UnityEngine.Random.Range(50, 101) / 100 + storyItemNumber / 2);
            if (deleteNumber > 0) { //随机删除多余的商店物品
                for (int n1 = 0; n1 < deleteNumber; n1++) {
                    List<int> itemIds = new List<int>(shopItems.Keys);
                    // Entries are removed at random, and each removed id is also passed to
                    // DeleteItemDate.
                    int itemId = itemIds[UnityEngine.Random.Range(0, itemIds.Count)];
                    shopItems.Remove(itemId);
                    DateFile.instance.DeleteItemDate(itemId);
                }
            }
            // Column 99 is added after the trim, so the trim never removes these items.
            List<string> storyShopItemTwo = new List<string>(DateFile.instance.storyShopDate[shopTyp][99].Split(new char[] { '|' })); //商店追加固定道具
            for (int i = 0; i < storyShopItemTwo.Count; i++) {
                string[] itemDate = storyShopItemTwo[i].Split(new char[] { '&' });
                int itemId = int.Parse(itemDate[0]);
                if (itemId <= 0) { continue; }
                int itemNumber = Mathf.Max(int.Parse(itemDate[1]) * level / 5000, 0);
                int itemType = int.Parse(DateFile.instance.GetItemDate(itemId, 6, true));
                int itemCost = (itemType == 0)? 1: Mathf.Max(3 * UnityEngine.Random.Range(50, 151) / 100, 1);
                if (int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)) <= 3 || UnityEngine.Random.Range(0, 100) < 100 - int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)) * 10) { //品级越高出现几率越低
                    bookItemIds.Add(itemId);
                    shopItems.Add(itemType == 0 ? DateFile.instance.MakeNewItem(itemId, 0, 0, 50, 20) : itemId, itemCost);
                    if (itemNumber > 0) {
                        for (int n1 = 0; n1 < itemNumber; n1++) {
                            int stepItemId = itemId + n1 + 1;
                            if (UnityEngine.Random.Range(0, 100) < 100 - int.Parse(DateFile.instance.GetItemDate(stepItemId, 8, true)) * 10) {
                                int stepItemType = int.Parse(DateFile.instance.GetItemDate(stepItemId, 6, true));
                                int stepItemCost = (stepItemType == 0)? 1: Mathf.Max(itemCost - itemCost * (n1 + 1) / itemNumber, 1);
                                shopItems.Add(stepItemType == 0 ? DateFile.instance.MakeNewItem(stepItemId, 0, 0, 50, 20) : stepItemId, stepItemCost);
                            }
                        }
                    }
                }
            }
            // A positive isTaiWu selects a column of row 99 for extra items, and each entry is
            // dropped with a 25 percent chance.
            if (isTaiWu > 0) {
                List<string> storyShopItemsAdd = new List<string>(DateFile.instance.storyShopDate[99][isTaiWu].Split(new char[] { '|' })); //商店特殊事件道具
                for (int i = 0; i < storyShopItemsAdd.Count; i++) {
                    if (UnityEngine.Random.Range(0, 100) < 25) { continue; }
                    string[] itemDate = storyShopItemsAdd[i].Split(new char[] { '&' });
                    int itemId = int.Parse(itemDate[0]);
                    if (itemId <= 0) { continue; }
                    int itemType = int.Parse(DateFile.instance.GetItemDate(itemId, 6, true));
                    // Non-instanced ids already stocked are skipped because Dictionary.Add throws
                    // on an existing key; instanced items take their key from MakeNewItem.
                    if (itemType != 0 && (bookItemIds.Contains(itemId) || shopItems.ContainsKey(itemId))) { continue; }
                    // The quantity here is the listed count times a random 50..150 percent, with a
                    // minimum of 1; "&10" gives 5 to 15.
                    int itemNumber = (itemType == 0) ? 1 : Mathf.Max((int.Parse(itemDate[1]) * UnityEngine.Random.Range(50, 151) / 100), 1);
                    shopItems.Add(itemType == 0 ? DateFile.instance.MakeNewItem(itemId, 0, 0, 50, 20) : itemId, itemNumber);
                }
            }
            // The new stock is saved for this actor so the next visit takes the reload branch.
            // This branch only runs when no entry exists for the actor, so the Add cannot collide.
            if (actorShopId != 0) {
                DateFile.instance.actorShopDate.Add(actorShopId, new Dictionary<int, int>());
                List<int> itemIds = new List<int>(shopItems.Keys);
                for (int i = 0; i < itemIds.Count; i++) {
                    int itemId = itemIds[i];
                    DateFile.instance.actorShopDate[actorShopId].Add(itemId, shopItems[itemId]);
                }
            }
        }
    }

    //关闭商店窗口
    public void CloseShopWindow() {
        // Marks the window busy so OpenShopWindow is ignored until the slide-out finishes.
        shopWindowOpen = true;
        shopWindow.transform.DOLocalMoveY(1200, 0.3f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(() => {
            // Icons are destroyed only after the tween so the window stays populated while it
            // moves; the next open rebuilds them through MakeItem.
            RemoveAllActorItems();
            RemoveAllShopItems();
            shopWindowOpen = false;
            shopWindow.SetActive(false);
            YesOrNoWindow.instance.ShwoWindowMask(shopWindow.transform, false);
        });
    }

    //确认交易
    public void ShopOK() {
        // A positive value means the player pays, and a negative one means the shop pays. Buying
        // 300 while selling 500 gives -200, which is refused if the shop holds less than 200.
        int spendMonery = GetBuyItemMoney() - GetSellItemMoney();
        if (spendMonery < 0 && Mathf.Abs(spendMonery) > DateFile.instance.storyShopMoney[shopSystemTyp]) { //商店余额不足
            YesOrNoWindow.instance.SetYesOrNoWindow(405, DateFile.instance.massageDate[3005][4].Split('|')[0], DateFile.instance.massageDate[3005][4].Split('|')[1]);
        } else if (spendMonery > 0 && spendMonery > ActorMenu.instance.ActorResource(DateFile.instance.MianActorID())[5]) { //自身资源不足
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[3005][4].Split('|')[0], DateFile.instance.massageDate[3005][4].Split('|')[2]);
        } else {
            // The message shows the absolute amount, with pay or receive wording chosen by the
            // sign.
            string maessge = string.Format("{0}{1}{2}{3}", DateFile.instance.massageDate[3005][4].Split('|')[3], spendMonery > 0 ? DateFile.instance.massageDate[3005][5].Split('|')[1] : DateFile.instance.massageDate[3005][5].Split('|')[0], DateFile.instance.SetColoer(20008, Mathf.Abs(spendMonery).ToString()), DateFile.instance.massageDate[3005][4].Split('|')[4]);
            YesOrNoWindow.instance.SetYesOrNoWindow(405, DateFile.instance.massageDate[3005][4].Split('|')[0], maessge);
        }
    }

    //经营结束
    public void ShopingEnd() {
        // Purchases go to the holder chosen by changeItemTyp, while sales are taken from the main
        // actor and from holder -999 according to their own dictionaries.
        int actorId = changeItemTyp == 0 ? DateFile.instance.MianActorID() : -999;
        List<int> buyItemIds = new List<int>(buyItems.Keys);
        for (int i = 0; i < buyItemIds.Count; i++) {
            int itemId = buyItemIds[i];
            DateFile.instance.GetItem(actorId, itemId, buyItems[itemId], false);
            // Shop stock drops by the amount bought, and entries that reach 0 are removed, so
            // shopItems never keeps empty counts.
            shopItems[itemId] -= buyItems[itemId];
            if (shopItems[itemId] <= 0) {
                shopItems.Remove(itemId);
            }
        }
        int taiWuId = DateFile.instance.MianActorID();
        List<int> sellItemIds = new List<int>(sellItems.Keys);
        for (int i = 0; i < sellItemIds.Count; i++) {
            int itemId = sellItemIds[i];
            // Sold items leave the seller and join the shop stock, merging with any existing
            // count.
            DateFile.instance.LoseItem(taiWuId, itemId, sellItems[itemId]);
            if (shopItems.ContainsKey(itemId)) {
                shopItems[itemId] += sellItems[itemId];
            } else {
                shopItems.Add(itemId, sellItems[itemId]);
            }
        }
        sellItemIds = new List<int>(wSellItems.Keys);
        for (int i = 0; i < sellItemIds.Count; i++) {
            int itemId = sellItemIds[i];
            DateFile.instance.LoseItem(-999, itemId, wSellItems[itemId]);
            if (shopItems.ContainsKey(itemId)) {
                shopItems[itemId] += wSellItems[itemId];
            } else {
                shopItems.Add(itemId, wSellItems[itemId]);
            }
        }
        // Totals are taken after the transfer; this works because the pending dictionaries are
        // only cleared by ShopRest at the end.
        int buyMoney = GetBuyItemMoney();
        int sellMoney = GetSellItemMoney();
        int getMoney = buyMoney - sellMoney;
        // The shop pays out at most what it holds: selling 500 and buying nothing against a shop
        // holding 300 gives -300, so the shop ends at 0 and the player gains 300.
        if (getMoney < 0) {
            getMoney = Mathf.Max(getMoney, -DateFile.instance.storyShopMoney[shopSystemTyp]);
        }
        DateFile.instance.storyShopMoney[shopSystemTyp] += getMoney;
        // The player's resource 5 moves opposite to the shop's money: buying 300 against selling
        // 100 gives the shop +200 and the player -200.
        UIDate.instance.ChangeResource(DateFile.instance.MianActorID(), 5, -getMoney, false);
        if (actorShopId != 0) { //保存人物商店内容
            // The saved actor stock is rewritten from shopItems so the next visit sees the traded
            // goods.
            DateFile.instance.actorShopDate[actorShopId].Clear();
            List<int> itemIds = new List<int>(shopItems.Keys);
            for (int i = 0; i < itemIds.Count; i++) {
                int itemId = itemIds[i];
                DateFile.instance.actorShopDate[actorShopId].Add(itemId, shopItems[itemId]);
            }
        }
        //声望变化
        if (buyMoney > 0 || sellMoney > 0) {
            // Each full 80 of combined trade value gives one point: 400 bought plus 90 sold gives
            // 6. That adds 6 favor for an actor shop and passes 6 to ChangeShopLevel, which may
            // scale it.
            int addLevel = (buyMoney + sellMoney) / 80;
            if (addLevel > 0) {
                if (actorShopId != 0) { //人物商店：好感变化
                    DateFile.instance.ChangeFavor(actorShopId, addLevel);
                }
                ChangeShopLevel(shopSystemTyp, addLevel);
            }
            // The trade bars show stored renown plus showLevelAdd, matching the base bars filled
            // on open.
            int level = DateFile.instance.storyShopLevel[shopSystemTyp] + showLevelAdd;
            if (level > 0) {
                shopLevelBarRight.fillAmount = (float)level / 5000f;
            } else if (level < 0) {
                shopLevelBarLeft.fillAmount = (float)Mathf.Abs(level) / 5000f;
            }
        }
        // Clears the pending trades and redraws, which also refreshes the money texts.
        ShopRest();
    }

    //停止商店交易
    public void ShopRest() {
        // Drops all pending trades without touching items or money; the redraw then puts
        // everything back in the browse panels.
        buyItems.Clear();
        sellItems.Clear();
        wSellItems.Clear();
        UpdateMoneyText();
    }

    //更新商店金额文本
    public void UpdateMoneyText() {
        // Holder -999 replaces the main actor when changeItemTyp is 1, but money is always read
        // from the main actor's resource 5.
        int holderTyp = changeItemTyp == 0 ? DateFile.instance.MianActorID() : -999;
        int actorMoney = ActorMenu.instance.ActorResource(DateFile.instance.MianActorID())[5];
        shopMoneyText.text = DateFile.instance.storyShopMoney[shopSystemTyp].ToString();
        actorMoneyText.text = actorMoney.ToString();
        // Capacity comes from ActorMenu for the main actor and from Warehouse for holder 1.
        int maxSize = changeItemTyp == 0 ? ActorMenu.instance.GetMaxItemSize(holderTyp) : Warehouse.instance.GetWarehouseMaxSize();
        int useSize = ActorMenu.instance.GetUseItemSize(holderTyp);
        // Sizes are stored in hundredths and shown with one decimal, so 1234 of 5000 reads 12.3 /
        // 50.0, after the label chosen by changeItemTyp.
        actorItemSizeText.text = string.Format("{0}{3}{1} / {2}</color>", ActorMenu.instance.Color8(useSize, maxSize), ((float)useSize / 100f).ToString("f1"), ((float)maxSize / 100f).ToString("f1"), DateFile.instance.massageDate[807][2].Split('|')[changeItemTyp]);
        int moneyChange = GetBuyItemMoney() - GetSellItemMoney();
        // Payments show with '-' and receipts with '+'. The colour key is 20010 when the cost
        // exceeds the player's money, 20002 at zero and 20008 otherwise.
        moneyChangeText.text = DateFile.instance.SetColoer(moneyChange > actorMoney ? 20010 : moneyChange == 0 ? 20002 : 20008, (moneyChange > 0 ? "-" : moneyChange < 0 ? "+" : "") + Mathf.Abs(moneyChange));
        // The confirm and reset buttons are enabled only while a trade is pending.
        bool upDateBool = buyItems.Count > 0 || sellItems.Count > 0 || wSellItems.Count > 0;
        shopOkButton.interactable = upDateBool;
        shopRestButton.interactable = upDateBool;
        SetItems(false, shopItemTyp);
        SetItems(true, actorItemTyp);
        // Clearing the lock here is what lets ChangeItem accept the next change.
        itemChangeIng = false;
    }

    //生成物品图标
    public void SetItems(bool actor, int typ) {
        // uiItemSize counts the icons shown in the browse panel and tells MakeItem which pooled
        // child to reuse.
        int uiItemSize = 0;
        int actorId = DateFile.instance.MianActorID();
        if (actor) {//自己的物品
            // Switching to a different nonzero tab turns its toggle on; when the current tab is 0
            // the toggle is left alone.
            if (actorItemTyp != 0 && actorItemTyp != typ) {
                actorItemToggle[typ].isOn = true;
            }
            actorItemTyp = typ;
            // sellata counts sell-list icons across both holder loops, because sales from the main
            // actor and from holder -999 share sellItemHolder.
            int sellata = 0;
            int actorIcons = actorItemHolder[typ].childCount;
            int sellIcons = sellItemHolder.childCount;
            List<int> sellItemIds = new List<int>(sellItems.Keys);
            List<int> bookItemIds = new List<int>(DateFile.instance.GetItemSort(new List<int>(ActorMenu.instance.GetActorItems(actorId, 0).Keys)));
            for (int i = 0; i < bookItemIds.Count; i++) {
                int itemId = bookItemIds[i];
                int havedCounts = DateFile.instance.GetItemNumber(actorId, itemId);
                int price = BaseSellItemMoney(itemId);
                // An item being sold appears in the sell list with its pending count. If that
                // covers the whole stack it is left out of the browse panel; otherwise the
                // remainder is shown, so 5 held with 2 pending shows 2 and 3.
                if (sellItemIds.Contains(itemId)) { //出售物品
                    sellata++;
                    MakeItem(itemId, sellItems[itemId], price, 0, sellItemHolder, 0, sellIcons, sellata);
                    if (sellItems[itemId] >= DateFile.instance.GetItemNumber(actorId, itemId)) {
                        continue;
                    } else {
                        havedCounts -= sellItems[itemId];
                    }
                }
                // Main actor items are browsed only when holder 0 is selected, but their pending
                // sales are shown either way.
                if (changeItemTyp == 0) { //已持有物品
                    // Tab 0 shows everything; other tabs show only items whose field 4 equals the
                    // tab.
                    if (typ == 0 || typ == int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))) {
                        uiItemSize++;
                        MakeItem(itemId, havedCounts, price, 1, actorItemHolder[typ], 0, actorIcons, uiItemSize);
                    }
                }
            }
            sellItemIds = new List<int>(wSellItems.Keys);
            // The same pass for holder -999, whose sales live in wSellItems and are tagged with
            // changeTyp 1.
            List<int> wBookItemIds = new List<int>(DateFile.instance.GetItemSort(new List<int>(ActorMenu.instance.GetActorItems(-999, 0).Keys)));
            for (int i = 0; i < wBookItemIds.Count; i++) {
                int itemId = wBookItemIds[i];
                int havedCounts = DateFile.instance.GetItemNumber(-999, itemId);
                int price = BaseSellItemMoney(itemId);
                if (sellItemIds.Contains(itemId)) { //出售物品
                    sellata++;
                    MakeItem(itemId, wSellItems[itemId], price, 0, sellItemHolder, 1, sellIcons, sellata);
                    if (wSellItems[itemId] >= DateFile.instance.GetItemNumber(-999, itemId)) {
                        continue;
                    } else {
                        havedCounts -= wSellItems[itemId];
                    }
                }
                if (changeItemTyp == 1) { //已持有物品
                    if (typ == 0 || typ == int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))) {
                        uiItemSize++;
                        MakeItem(itemId, havedCounts, price, 1, actorItemHolder[typ], 1, actorIcons, uiItemSize);
                    }
                }
            }
            // Surplus pooled icons are hidden rather than destroyed so later redraws can reuse
            // them; a holder with 5 children and 3 shown hides children 3 and 4.
            if (actorIcons > uiItemSize) {
                for (int i = uiItemSize; i < actorIcons; i++) {
                    actorItemHolder[typ].GetChild(i).gameObject.SetActive(false);
                }
            }
            if (sellIcons > sellata) {
                for (int i = sellata; i < sellIcons; i++) {
                    sellItemHolder.GetChild(i).gameObject.SetActive(false);
                }
            }
        } else { //商店商品
            if (shopItemTyp != 0 && shopItemTyp != typ) {
                shopItemToggle[typ].isOn = true;
            }
            shopItemTyp = typ;
            int buyAata = 0;
            int shopIcons = shopItemHolder[typ].childCount;
            int buyIcons = buyItemHolder.childCount;
            List<int> buyItemIds = new List<int>(buyItems.Keys);
            // The shop side mirrors the actor side using shopItems and buyItems, with desIndex 3
            // for stock and 2 for the buy list.
            List<int> bookItemIds = new List<int>(DateFile.instance.GetItemSort(new List<int>(shopItems.Keys)));
            for (int i = 0; i < bookItemIds.Count; i++) {
                int itemId = bookItemIds[i];
                int havedCounts = shopItems[itemId];
                int price = BaseBuyItemMoney(itemId);
                if (buyItemIds.Contains(itemId)) { //购买物品
                    buyAata++;
                    MakeItem(itemId, buyItems[itemId], price, 2, buyItemHolder, 0, buyIcons, buyAata);
                    if (buyItems[itemId] >= shopItems[itemId]) {
                        continue;
                    } else {
                        havedCounts -= buyItems[itemId];
                    }
                }
                if (typ == 0 || typ == int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))) {
                    uiItemSize++;
                    MakeItem(itemId, havedCounts, price, 3, shopItemHolder[typ], 0, shopIcons, uiItemSize);
                }
            }
            if (shopIcons > uiItemSize) {
                for (int i = uiItemSize; i < shopIcons; i++) {
                    shopItemHolder[typ].GetChild(i).gameObject.SetActive(false);
                }
            }
            if (buyIcons > buyAata) {
                for (int i = buyAata; i < buyIcons; i++) {
                    buyItemHolder.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }

    //生成物品图标
    void MakeItem(int itemId, int itemSize, int itemMoney, int desIndex, Transform holder, int changeTyp, int showSize, int doShowSize) {
        // Icons are pooled per holder, and doShowSize is a 1-based position. While it is within
        // the child count measured before the caller's loop, child doShowSize-1 is reused;
        // otherwise a new icon is appended, which lands at that same index because positions rise
        // by one.
        GameObject itemSet = null;
        if (showSize >= doShowSize) {
            itemSet = holder.GetChild(doShowSize - 1).gameObject;
            itemSet.SetActive(true);
        } else {
            itemSet = Instantiate(itemIcon, new Vector3(0, 0, 0), Quaternion.identity);
            itemSet.transform.SetParent(holder, false);
        }
        // The name packs the item id, desIndex and changeTyp as comma-separated parts.
        itemSet.name = string.Format("Item,{0},{1},{2}", itemId, desIndex, changeTyp);
        // desIndex also selects which dragItemDes image the icon receives.
        itemSet.GetComponent<SetItem>().SetShopItemIcon(itemId, itemSize, desIndex, changeTyp, itemMoney, dragItemDes[desIndex]);
    }

    //移除所有道具
    void RemoveAllActorItems() {
        // Destroy takes effect at the end of the frame, so childCount stays constant while these
        // loops walk the indexes.
        for (int i = 0; i < actorItemHolder.Length; i++) {
            for (int j = 0; j < actorItemHolder[i].childCount; j++) {
                Destroy(actorItemHolder[i].GetChild(j).gameObject);
            }
        }
        for (int i = 0; i < sellItemHolder.childCount; i++) {
            Destroy(sellItemHolder.GetChild(i).gameObject);
        }
    }

    //移除所有道具
    void RemoveAllShopItems() {
        for (int i = 0; i < shopItemHolder.Length; i++) {
            for (int j = 0; j < shopItemHolder[i].childCount; j++) {
                Destroy(shopItemHolder[i].GetChild(j).gameObject);
            }
        }
        for (int i = 0; i < buyItemHolder.childCount; i++) {
            Destroy(buyItemHolder.GetChild(i).gameObject);
        }
    }

    //计算单件最终物品价格
    int BaseSellItemMoney(int itemId) {
        // The price is field 905 times the percent over 100, truncated: a value of 200 at
        // shopSellCost 37 gives 74.
        int itemPrice = (int.Parse(DateFile.instance.GetItemDate(itemId, 905, true)) * shopSellCost / maxShopCostChange);
        return itemPrice;
    }

    int BaseBuyItemMoney(int itemId) {
        // Same formula with the buy percent: 200 at 150 gives 300.
        int itemPrice = (int.Parse(DateFile.instance.GetItemDate(itemId, 905, true)) * shopSystemCost / maxShopCostChange);
        return itemPrice;
    }

    //计算总价格
    int GetBuyItemMoney() {
        int buyMoney = 0;
        List<int> itemIds = new List<int>(buyItems.Keys);
        for (int i = 0; i < itemIds.Count; i++) {
            // Instanced items (field 6 equal to 0) are always priced as one unit, whatever count
            // is stored.
            int itemSize = int.Parse(DateFile.instance.GetItemDate(itemIds[i], 6, true)) == 0 ? 1 : buyItems[itemIds[i]];
            buyMoney += BaseBuyItemMoney(itemIds[i]) * itemSize;
        }
        return buyMoney;
    }

    int GetSellItemMoney() {
        int sellMoney = 0;
        List<int> itemIds = new List<int>(sellItems.Keys);
        for (int i = 0; i < itemIds.Count; i++) {
            int itemSize = int.Parse(DateFile.instance.GetItemDate(itemIds[i], 6, true)) == 0 ? 1 : sellItems[itemIds[i]];
            sellMoney += BaseSellItemMoney(itemIds[i]) * itemSize;
        }
        // Sales from both holders are added into one total.
        itemIds = new List<int>(wSellItems.Keys);
        for (int i = 0; i < itemIds.Count; i++) {
            int itemSize = int.Parse(DateFile.instance.GetItemDate(itemIds[i], 6, true)) == 0 ? 1 : wSellItems[itemIds[i]];
            sellMoney += BaseSellItemMoney(itemIds[i]) * itemSize;
        }
        return sellMoney;
    }
    
    //调整买卖物品
    public void ChangeItem(int itemId, int typ, int changeTyp, int number = 1) {
        // The item's field 3 must equal 1; otherwise, or while an earlier change still awaits
        // UpdateMoneyText, nothing happens. typ 0 and 1 remove from or add to a sale, and typ 2
        // and 3 do the same for a purchase; changeTyp 0 or 1 picks sellItems or wSellItems.
        if (itemChangeIng || int.Parse(DateFile.instance.GetItemDate(itemId, 3, true)) != 1) { return; } //转移有延迟，转移中不允许继续转移；不可买卖的道具不生成买卖列表
        // The lock is not cleared here, so something must lead to UpdateMoneyText, such as
        // needUpdate together with a drop flag in LateUpdate; until then, further changes are
        // ignored.
        itemChangeIng = true;
        // For instanced items, or when number is -99, the whole amount moves and number is
        // replaced by the full count.
        bool notCanChange = int.Parse(DateFile.instance.GetItemDate(itemId, 6, true)) == 0;
        switch (typ) {
            case 0: //卖出，减少
                if (changeTyp == 0) {
                    // Removing at least the pending amount deletes the entry: removing 3 from a
                    // pending 2 leaves no entry.
                    if (notCanChange || number == -99) { number = sellItems[itemId]; }
                    sellItems[itemId] -= number;
                    if (sellItems[itemId] <= 0) {
                        sellItems.Remove(itemId);
                    }
                } else {
                    if (notCanChange || number == -99) { number = wSellItems[itemId]; }
                    wSellItems[itemId] -= number;
                    if (wSellItems[itemId] <= 0) {
                        wSellItems.Remove(itemId);
                    }
                }
                // After an item is returned, the holder toggle and, unless tab 0 is on, the item's
                // field-4 tab are switched so the item shows again.
                if (changeItemTyp != changeTyp) {
                    changeItemTypToggle[changeTyp].isOn = true;
                }
                if (!actorItemToggle[0].isOn) {
                    actorItemToggle[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))].isOn = true;
                }
                break;
            case 1: //卖出，增加
                if (changeTyp == 0) {
                    if (notCanChange || number == -99) {
                        // The full-amount rule sets the pending count to everything the holder
                        // has, replacing any earlier count; otherwise amounts add up, so 2 pending
                        // plus 3 gives 5.
                        number = DateFile.instance.GetItemNumber(changeTyp == 0 ? DateFile.instance.MianActorID() : -999, itemId);
                        sellItems[itemId] = number;
                    } else {
                        if (sellItems.ContainsKey(itemId)) {
                            sellItems[itemId] += number;
                        } else {
                            sellItems.Add(itemId, number);
                        }
                    }
                } else {
                    if (notCanChange || number == -99) {
                        number = DateFile.instance.GetItemNumber(changeTyp == 0 ? DateFile.instance.MianActorID() : -999, itemId);
                        wSellItems[itemId] = number;
                    } else {
                        if (wSellItems.ContainsKey(itemId)) {
                            wSellItems[itemId] += number;
                        } else {
                            wSellItems.Add(itemId, number);
                        }
                    }
                }
                break;
            case 2://买入，减少
                if (notCanChange || number == -99) { number = buyItems[itemId]; }
                buyItems[itemId] -= number;
                if (buyItems[itemId] <= 0) {
                    buyItems.Remove(itemId);
                }
                if (!shopItemToggle[0].isOn) {
                    shopItemToggle[int.Parse(DateFile.instance.GetItemDate(itemId, 4, true))].isOn = true;
                }
                break;
            case 3://买入，增加
                if (notCanChange || number == -99) {
                    // Buying the full amount takes the shop's entire stock of that id.
                    number = shopItems[itemId];
                    buyItems[itemId] = number;
                } else {
                    if (buyItems.ContainsKey(itemId)) {
                        buyItems[itemId] += number;
                    } else {
                        buyItems.Add(itemId, number);
                    }
                }
                break;
        }
    }

    void Awake() {
        // Unity runs every Awake in a loaded scene before any Start, so the reference exists by
        // the time other objects start.
        instance = this;
    }

    void Start() {
        // The dictionary is created here rather than in SetShopItems, which only clears it.
        shopItems = new Dictionary<int, int>();
        for (int i = 0; i < shopUiText.Length; i++) {
            // Labels come from consecutive '|' parts of one message entry, one part per Text in
            // shopUiText.
            shopUiText[i].text = DateFile.instance.massageDate[3005][2].Split('|')[i];
        }
    }

    //更新装备
    void UpdateShopEquips() {
        // Equipment slots are actor fields 301 upward, one per equipIcons entry; an empty slot (id
        // 0) gets no durability text.
        int actorId = DateFile.instance.MianActorID();
        for (int i = 0; i < equipIcons.Length; i++) {
            equipIcons[i].sprite = GetShopEquipIcon(actorId, 301 + i);
            int itemId = int.Parse(DateFile.instance.GetActorDate(actorId, 301 + i, false));
            if (itemId == 0) {
                equipHpText[i].text = "";
            } else {
                // Durability is shown as current/max from item fields 901 and 902, coloured by
                // Color3.
                int itemHp = int.Parse(DateFile.instance.GetItemDate(itemId, 901, true)), itemMaxHp = int.Parse(DateFile.instance.GetItemDate(itemId, 902, true));
                equipHpText[i].text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(itemHp, itemMaxHp), itemHp, itemMaxHp);
            }
        }
        // Weight is stored in hundredths and shown with one decimal, like the item size.
        int useWeight = DateFile.instance.GetEquipWeight(actorId);
        int maxWeight = DateFile.instance.GetActorMaxWeight(actorId);
        equipWeightText.text = string.Format("{0}{3}{1:f1} / {2:f1}</color>", ActorMenu.instance.Color8(useWeight, maxWeight), ((float)useWeight / 100f).ToString("f1"), ((float)maxWeight / 100f).ToString("f1"), DateFile.instance.massageDate[1001][3]);
    }

    //获取装备图标
    Sprite GetShopEquipIcon(int key, int id) {
        Sprite itemSp;
        // An empty slot uses sprite 0; an equipped item uses the sprite index in its field 98.
        if (int.Parse(DateFile.instance.GetActorDate(key, id, false)) == 0) {
            itemSp = GetSprites.instance.itemSprites[0];
        } else {
            itemSp = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(int.Parse(DateFile.instance.GetActorDate(key, id, false)), 98, true))];
        }
        return itemSp;
    }

    //放下道具结束
    void LateUpdate() {
        // Each flag is handled once and then cleared. needUpdate is consumed by the first of the
        // four item blocks that sees it, so several drops in one frame cause at most one refresh.
        if (actorItemDropEnd) { //个人物资-未用物品，放下时总结
            actorItemDropEnd = false;
            dragItemDes[0].gameObject.SetActive(false);
            if (needUpdate) {
                needUpdate = false;
                UpdateMoneyText();
            }
        }
        if (sellItemDropEnd) { //个人物资-出售物品，放下时总结
            sellItemDropEnd = false;
            dragItemDes[1].gameObject.SetActive(false);
            if (needUpdate) {
                needUpdate = false;
                UpdateMoneyText();
            }
        }
        if (shopItemDropEnd) { //商店物品-未购物品，放下时总结
            shopItemDropEnd = false;
            dragItemDes[2].gameObject.SetActive(false);
            if (needUpdate) {
                needUpdate = false;
                UpdateMoneyText();
            }
        }
        if (buyItemDropEnd) { //商店物品-购入物品，放下时总结
            buyItemDropEnd = false;
            dragItemDes[3].gameObject.SetActive(false);
            if (needUpdate) {
                needUpdate = false;
                UpdateMoneyText();
            }
        }
        // An equipment drop switches back to holder 0, redraws the actor panel on tab 4 unless tab
        // 0 is active, and refreshes the equipment display.
        if (actorEquipDropEnd) { //个人装备，放下时总结；更新界面
            actorEquipDropEnd = false;
            dragItemDes[4].gameObject.SetActive(false);
            if (changeItemTyp == 1) {
                changeItemTypToggle[0].isOn = true;
            }
            SetItems(true, actorItemTyp != 0 ? 4 : 0);
            UpdateShopEquips();
        }
    }

    /// <summary>
    /// Switching holder redraws the actor panel, then UpdateMoneyText redraws everything, updates
    /// the capacity text and releases the change lock.
    /// </summary>
    public void ChangeItemTyp(int typ) {
        changeItemTyp = typ;
        SetItems(true, actorItemTyp);
        UpdateMoneyText();
    }
}
