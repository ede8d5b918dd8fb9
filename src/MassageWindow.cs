/*
 * Runs the event dialog. SetEventWindow copies an event array into mianEventDate, or queues it in
 * waitEvents while a dialog is open, and SetMassageWindow builds the title, text and numbered
 * choice buttons from DateFile.eventDate. Choices that need an item or a companion go through
 * ShowItemsWindow and UseItem, or ShowActorsWindow and ChooseActor, and both paths end in
 * ChooseEnd. ChooseEnd has GetEventBooty pay rewards and open follow-up windows, then either moves
 * to the next event or closes. CloseMassage clears evenIsShowing and starts the oldest queued
 * event, so events show one at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 事件窗口: 显示 DateFile.eventDate 中的事件 (文字与选项), 选项为 OnChoose ("Choose,下一事件编号")
// 事件数据 mianEventDate: { 0, 事件人物 (-1 为无), 事件编号, 参数... }
// Event_Date 的列: 0 名称, 2 获得奖励的人物 (-1 为主角), 3 文字 (D0 事件人物名, D1 主角名), 5 选项 (事件编号以 | 分隔),
// 6 选择类型 (1 选主角的物品交给事件人物, 2 选事件人物的物品 (robItemId), 3 选同道中的人物),
// 7 选后转到的事件 (> -99; -99 为事件结束), 8 物品奖励 (基础物品编号&数量|..., Dn 为第 n 个参数), 9 资源奖励 (资源&数量|...);
//   数量为负时, 获得者把它交给事件人物 (如 D1&-1, D1&-D2),
// 10 事件人物好感变化|与主角结成的关系 (人物关系编号; 0 无)|事件人物从主角学到的功法,
// 11 教学: 选后教学到的一步 (DateFile.teachingOpening) 与显示的提示 (步|提示|...); -1 为此教学完成, 回到主菜单,
// 12 选后打开的窗口 (种类|参数...; 0 无; 参数 Dn 为第 n 个参数; 事件人物 (不是主角时) 为对手或店主):
//    1|敌人队伍 战斗 (战斗准备窗口已开时直接开战), 2|敌人队伍 较艺, 3|商店类型|价格 商店 (只写 3 则开已备好的商店),
//    4|价格 事件人物的书店, 5|随后的事件 捉促织, 6 与事件人物斗促织
//    7 事件人物加入同道 (得到人物窗口)
// 文字 (列 3) 中事件的第 n 个参数 (n > 0) 所指之物: In 物品名, Gn 功法名, Rn 资源名, Nn 数目
// 与人物交谈 (SetActorMassage) 的选项为事件 9001 的选项
public class MassageWindow : MonoBehaviour
{
    public static MassageWindow instance;

    public GameObject massageWindow;
    public Text massageTitleText;
    public Text massageText;
    public ActorFace actorFace;
    public Text actorNameText;
    public GameObject actorGoodIcon;
    public Transform chooseHolder;
    public GameObject massageChoose;
    public GameObject closeButton;

    public GameObject itemWindow;
    public Transform itemHolder;
    public Button useItemButton;

    public GameObject actorWindow;
    public Transform actorHolder;
    public GameObject actorIcon;

    /// <summary>
    /// Replaced by a clone for each new event, so writes here never reach the caller's array. Index
    /// 1 is the event actor, index 2 is the event currently shown and is overwritten as the dialog
    /// moves on, and index 3 + n holds parameter n.
    /// </summary>
    public int[] mianEventDate = new int[3];
    /// <summary>
    /// Refilled by UpdateChooseEvents on every SetEventWindow: events whose column 6 is 1 or 2 go
    /// here, and those with 3 go to chooseActorEvents.
    /// </summary>
    public List<int> chooseItemEvents = new List<int>();
    public List<int> chooseActorEvents = new List<int>();
    public List<int> massageActors = new List<int>();
    /// <summary>
    /// Set only by UseItem for a select type 2 choice; it keeps the picked item's id and moves no
    /// item.
    /// </summary>
    public int robItemId;
    /// <summary>
    /// Lets CloseMassage close the item window only when it is open.
    /// </summary>
    public bool itemWindowIsShow;
    /// <summary>
    /// True from SetEventWindow or SetActorMassage until CloseMassage. While true, new events are
    /// queued and actor talks are dropped.
    /// </summary>
    public bool evenIsShowing;

    /// <summary>
    /// Events waiting their turn; the oldest is shown first, and addToFirst puts an event ahead of
    /// all the others.
    /// </summary>
    private List<int[]> waitEvents = new List<int[]>();
    /// <summary>
    /// The choice waiting on an item or actor pick; UseItem and ChooseActor pass it on to
    /// ChooseEnd.
    /// </summary>
    private int chooseEventId;

    // 窗口在醒来时就藏起 (别处的 Start 可能已设了事件), 再显示还在菜单中时留下的事件 (如教学的第一个事件)
    private void Awake()
    {
        instance = this;
        massageWindow.SetActive(false);
        itemWindow.SetActive(false);
        actorWindow.SetActive(false);
        closeButton.SetActive(false);
        actorGoodIcon.SetActive(false);
        DateFile.instance.DoEventTrun();
    }

    public void SetEventWindow(int[] eventDate, bool addToFirst = false)
    {
        if (evenIsShowing)
        {
            if (addToFirst)
            {
                waitEvents.Insert(0, (int[])eventDate.Clone());
            }
            else
            {
                waitEvents.Add((int[])eventDate.Clone());
            }
            return;
        }
        evenIsShowing = true;
        // A clone, so later changes to the caller's array cannot change the event shown.
        mianEventDate = (int[])eventDate.Clone();
        UpdateChooseEvents();
        massageActors.Clear();
        // 0 or less means the event has no actor, which hides the face and name in SetActor.
        if (mianEventDate[1] > 0)
        {
            massageActors.Add(mianEventDate[1]);
        }
        ShowMassageWindow();
        SetMassageWindow(mianEventDate[2]);
    }

    // 与人物交谈: 显示此人的一句话 (ActorMenu.GetActorTalk) 与交谈的选项 (事件 9001), 用关闭按钮结束
    public void SetActorMassage(int actorId)
    {
        if (evenIsShowing)
        {
            return;
        }
        evenIsShowing = true;
        // Index 2 stays 0, and index 3 repeats the actor as parameter 0, so a "D0" value in event
        // 9001's choices refers to this actor.
        mianEventDate = new int[] { 0, actorId, 0, actorId };
        massageActors.Clear();
        massageActors.Add(actorId);
        ShowMassageWindow();
        SetMassageWindow(9001);
        // Set after SetMassageWindow, which would otherwise overwrite the title and text with
        // event 9001's.
        massageTitleText.text = DateFile.instance.GetActorName(actorId, false, false);
        List<int> talks = ActorMenu.instance.GetActorTalk(actorId);
        // Picks a random line from the actor's talks, or falls back to massageDate[11][1] when the
        // actor has none.
        massageText.text = (talks.Count > 0) ? DateFile.instance.talkDate[talks[UnityEngine.Random.Range(0, talks.Count)]][0] : DateFile.instance.massageDate[11][1];
        closeButton.SetActive(true);
    }

    public void ChangeMassageWindow(int eventId)
    {
        // Only the sign of eventId matters: a negative id closes the dialog, and any other id
        // redraws the event in mianEventDate[2].
        if (eventId < 0)
        {
            CloseMassage();
            return;
        }
        SetMassageWindow(mianEventDate[2]);
    }

    public void CloseMassage()
    {
        if (itemWindowIsShow)
        {
            CloseItemsWindow();
        }
        actorWindow.SetActive(false);
        closeButton.SetActive(false);
        actorGoodIcon.SetActive(false);
        RemoveChoose();
        massageWindow.SetActive(false);
        YesOrNoWindow.instance.ShwoWindowMask(massageWindow.transform, false, 0.75f, 0.2f, false);
        massageActors.Clear();
        // Cleared before the queued event is started, so SetEventWindow shows it rather than
        // putting it back in the queue.
        evenIsShowing = false;
        if (waitEvents.Count > 0)
        {
            int[] nextEvent = waitEvents[0];
            waitEvents.RemoveAt(0);
            SetEventWindow(nextEvent);
        }
    }

    // 选项的奖励 (列 8~10), actorId 为获得者
    public void GetEventBooty(int actorId, int eventId)
    {
        Dictionary<int, string> eventDate = DateFile.instance.eventDate[eventId];
        string[] items = eventDate[8].Split('|');
        List<int[]> getItems = new List<int[]>();
        for (int i = 0; i < items.Length; i++)
        {
            string[] item = items[i].Split('&');
            // Entries that are empty or "0" give nothing.
            if (item[0] == "0" || item[0] == "")
            {
                continue;
            }
            int itemId = EventValue(item[0]);
            // Without a count, one item is given. With "D1&-1", the recipient hands one of the
            // item named by parameter 1 to the event actor.
            int number = (item.Length > 1) ? EventValue(item[1]) : 1;
            if (number < 0)
            {
                DateFile.instance.ChangeTwoActorItem(actorId, mianEventDate[1], itemId, -number, -1);
                continue;
            }
            // If the id is an existing item that the event actor holds, it passes from that actor.
            // Otherwise GetItem is called with it, and the returned id is what the reward window
            // lists.
            if (DateFile.instance.itemsDate.ContainsKey(itemId) && mianEventDate[1] > 0 && DateFile.instance.GetItemNumber(mianEventDate[1], itemId) > 0)
            {
                DateFile.instance.ChangeTwoActorItem(mianEventDate[1], actorId, itemId, number, -1);
            }
            else
            {
                itemId = DateFile.instance.GetItem(actorId, itemId, number, true, -1, 0);
            }
            getItems.Add(new int[] { itemId, number });
        }
        if (getItems.Count > 0)
        {
            // The first argument is true when the recipient is the warehouse.
            GetItemWindow.instance.ShowGetItemWindow(actorId == ConstValue.warehouseId, getItems, 0);
        }
        string[] resources = eventDate[9].Split('|');
        for (int i = 0; i < resources.Length; i++)
        {
            string[] resource = resources[i].Split('&');
            // Without a count the amount is 0 and the entry is skipped. For example, "2&-D1" moves
            // parameter 1's amount of resource 2 from the recipient to the event actor.
            int number = (resource.Length > 1) ? EventValue(resource[1]) : 0;
            if (number < 0)
            {
                UIDate.instance.ChangeTwoActorResource(actorId, mianEventDate[1], EventValue(resource[0]), -number);
            }
            else if (number > 0)
            {
                UIDate.instance.ChangeResource(actorId, EventValue(resource[0]), number);
            }
        }
        string[] favor = eventDate[10].Split('|');
        // Favor changes only when there is an event actor. This value is parsed plainly, so "Dn"
        // is not allowed here, unlike in the learned skill field.
        if (favor[0] != "0" && mianEventDate[1] > 0)
        {
            DateFile.instance.ChangeFavor(mianEventDate[1], int.Parse(favor[0]), true, true);
        }
        if (favor.Length > 1 && favor[1] != "0")
        {
            DateFile.instance.AddSocial(mianEventDate[1], DateFile.instance.MianActorID(), int.Parse(favor[1]));
        }
        if (favor.Length > 2)
        {
            DateFile.instance.ChangeActorGongFa(mianEventDate[1], EventValue(favor[2]), 0, 0, 0, true);
        }
        // 教学中的选项: BattleSystem 的 TeachingEvent{所在事件}_{第几个选项} (如 TeachingEvent13209_1)
        if (DateFile.instance.teachingOpening != 0 && mianEventDate[2] > 0)
        {
            // IndexOf gives -1 when the choice is missing, which yields index 0. For example,
            // event 13209 with choices "13210|13211" and the choice 13211 gives
            // "TeachingEvent13209_2".
            int chooseIndex = Array.IndexOf(DateFile.instance.eventDate[mianEventDate[2]][5].Split('|'), eventId.ToString()) + 1;
            BattleSystem.instance.SendMessage("TeachingEvent" + mianEventDate[2] + "_" + chooseIndex, SendMessageOptions.DontRequireReceiver);
        }
        string[] teaching = eventDate[11].Split('|');
        int teachingStep = int.Parse(teaching[0]);
        // A positive step becomes teachingOpening, and each later field is a tip shown by
        // Teaching.
        if (teachingStep > 0)
        {
            DateFile.instance.teachingOpening = teachingStep;
            for (int i = 1; i < teaching.Length; i++)
            {
                Teaching.instance.SetTeachingWindow(int.Parse(teaching[i]));
            }
        }
        else if (teachingStep == -1)
        {
            // 完成的教学之后的一个教学开放 (teachingOpening / 100 即下一个的编号)
            DateFile.instance.teachingId = Mathf.Max(DateFile.instance.teachingId, DateFile.instance.teachingOpening / 100);
            SaveDateFile.instance.SaveSystemSetting();
            Loading.instance.LoadingScene(1, 0, false, true, -1, true);
        }
        string[] window = eventDate[12].Split('|');
        int enemyId = EventEnemy();
        // Null when the event has no actor or the actor is the main actor, so fights and contests
        // get no fixed opponent.
        List<int> enemyIds = (enemyId > 0) ? new List<int> { enemyId } : null;
        switch (int.Parse(window[0]))
        {
            case 1:
                if (StartBattle.instance.startBattleWindow.activeSelf)
                {
                    StartBattle.instance.OpenBattleWindow();
                }
                else
                {
                    // The third argument is column 201 of the map data at the main actor's current
                    // place.
                    StartBattle.instance.ShowStartBattleWindow(EventValue(window[1]), 0, int.Parse(DateFile.instance.GetNewMapDate(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, 201)), enemyIds);
                }
                break;
            case 2:
                SkillBattleSystem.instance.ShowSkillBattleWindow(EventValue(window[1]), enemyIds);
                break;
            case 3:
                // With parameters, the shop is stocked from fields 1 and 2 first; with only "3",
                // the shop window opens as it was stocked before.
                if (window.Length > 1)
                {
                    ShopSystem.instance.SetShopItems(EventValue(window[1]), EventValue(window[2]), 0, 0, enemyId);
                }
                ShopSystem.instance.OpenShopWindow();
                break;
            case 4:
                BookShopSystem.instance.OpenShopWindow(enemyId, EventValue(window[1]), false, false);
                break;
            case 5:
                GetQuquWindow.instance.ShowGetQuquWindow(EventValue(window[1]));
                break;
            case 6:
                QuquBattleSystem.instance.ShowQuquBattleWindow(enemyId);
                break;
            case 7:
                DateFile.instance.GetActor(new List<int> { mianEventDate[1] }, 0);
                break;
        }
    }

    // 事件人物 (不是主角时), 即对手或店主; 否则 0
    private int EventEnemy()
    {
        // Excludes the main actor, so the main actor is never treated as opponent or shopkeeper.
        return (mianEventDate[1] > 0 && mianEventDate[1] != DateFile.instance.MianActorID()) ? mianEventDate[1] : 0;
    }

    // 事件数据中的值: Dn 为事件的第 n 个参数 (mianEventDate[3 + n]), -Dn 为其负数
    private int EventValue(string value)
    {
        if (value.StartsWith("-D"))
        {
            // "-D2" strips the "-" and negates the value of "D2", which is mianEventDate[5]. "D0"
            // reads index 3, and a plain "15" returns 15.
            return -EventValue(value.Substring(1));
        }
        return value.StartsWith("D") ? mianEventDate[3 + int.Parse(value.Substring(1))] : int.Parse(value);
    }

    public void ShowItemsWindow(int eventId)
    {
        chooseEventId = eventId;
        RemoveItems();
        int typ = int.Parse(DateFile.instance.eventDate[eventId][6]);
        // Select type 2 lists the event actor's items; every other type lists the main actor's.
        int itemActorId = (typ == 2) ? mianEventDate[1] : DateFile.instance.MianActorID();
        List<int> itemIds = new List<int>(ActorMenu.instance.GetActorItems(itemActorId, 0).Keys);
        if (typ == 2)
        {
            // Equipment of the event actor is added from actor data keys 301 to 312 when a slot
            // holds an item id above 0.
            for (int i = 0; i < 12; i++)
            {
                int equipId = int.Parse(DateFile.instance.GetActorDate(itemActorId, 301 + i, false));
                if (equipId > 0)
                {
                    itemIds.Add(equipId);
                }
            }
        }
        itemIds = DateFile.instance.GetItemSort(itemIds);
        for (int i = 0; i < itemIds.Count; i++)
        {
            int itemId = itemIds[i];
            GameObject item = UnityEngine.Object.Instantiate(ActorMenu.instance.itemIconNoDrag, Vector3.zero, Quaternion.identity);
            item.name = "Item," + itemId;
            item.transform.SetParent(itemHolder, false);
            // Sharing the holder's ToggleGroup lets only one item be toggled on at a time.
            item.GetComponent<Toggle>().group = itemHolder.GetComponent<ToggleGroup>();
            Image itemBack = item.transform.Find("ItemBack").GetComponent<Image>();
            itemBack.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 4))];
            itemBack.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(itemId, 8)));
            // Items with item data column 6 above 0 show a count; the others show durability as
            // current and maximum, from columns 901 and 902.
            if (int.Parse(DateFile.instance.GetItemDate(itemId, 6)) > 0)
            {
                item.transform.Find("ItemNumberText").GetComponent<Text>().text = "×" + DateFile.instance.GetItemNumber(itemActorId, itemId);
            }
            else
            {
                int hp = int.Parse(DateFile.instance.GetItemDate(itemId, 901));
                int maxHp = int.Parse(DateFile.instance.GetItemDate(itemId, 902));
                item.transform.Find("ItemNumberText").GetComponent<Text>().text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);
            }
            GameObject itemIcon = item.transform.Find("ItemIcon").gameObject;
            itemIcon.name = "ItemIcon," + itemId;
            itemIcon.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98))];
        }
        // The button starts non-interactable on every opening.
        useItemButton.interactable = false;
        useItemButton.gameObject.SetActive(true);
        itemWindow.SetActive(true);
        itemWindowIsShow = true;
    }

    // useItemButton: 选定 ActorMenu.choseItemId 后继续事件
    public void UseItem()
    {
        int itemId = ActorMenu.instance.choseItemId;
        // Select type 2 only records the choice. Otherwise the main actor gives one of the item to
        // the event actor, or loses it when there is no event actor.
        if (int.Parse(DateFile.instance.eventDate[chooseEventId][6]) == 2)
        {
            robItemId = itemId;
        }
        else if (mianEventDate[1] > 0)
        {
            DateFile.instance.ChangeTwoActorItem(DateFile.instance.MianActorID(), mianEventDate[1], itemId, 1, -1);
        }
        else
        {
            DateFile.instance.LoseItem(DateFile.instance.MianActorID(), itemId, 1, true, true);
        }
        CloseItemsWindow();
        ChooseEnd(chooseEventId);
    }

    public void CloseItemsWindow()
    {
        RemoveItems();
        useItemButton.gameObject.SetActive(false);
        itemWindow.SetActive(false);
        itemWindowIsShow = false;
    }

    public void ShowActorsWindow(int eventId)
    {
        chooseEventId = eventId;
        RemoveActors();
        // Lists the people returned by GetFamily(false, false).
        List<int> family = DateFile.instance.GetFamily(false, false);
        for (int i = 0; i < family.Count; i++)
        {
            int actorId = family[i];
            GameObject actor = UnityEngine.Object.Instantiate(actorIcon, Vector3.zero, Quaternion.identity);
            actor.name = "Actor," + actorId;
            actor.transform.SetParent(actorHolder, false);
            actor.GetComponent<Toggle>().group = actorHolder.GetComponent<ToggleGroup>();
            actor.transform.Find("ActorNameText").GetComponent<Text>().text = DateFile.instance.GetActorName(actorId, false, false);
            actor.transform.Find("ActorFace").GetComponent<ActorFace>().SetActorFace(actorId, false);
        }
        actorWindow.SetActive(true);
    }

    // 选定的人物成为此后的事件人物
    public void ChooseActor(int actorId)
    {
        RemoveActors();
        actorWindow.SetActive(false);
        // The picked actor replaces the event actor, so rewards, text and later events in this
        // dialog refer to them.
        mianEventDate[1] = actorId;
        massageActors.Clear();
        massageActors.Add(actorId);
        ChooseEnd(chooseEventId);
    }

    // 与 OnChoose.SetChoose 相同的后续: 奖励, 转到的事件, 结束
    private void ChooseEnd(int eventId)
    {
        // Column 2 set to -1 sends rewards to the main actor; any other value is used as the
        // recipient's id.
        int addActorId = int.Parse(DateFile.instance.eventDate[eventId][2]);
        int changTyp = int.Parse(DateFile.instance.eventDate[eventId][7]);
        GetEventBooty(addActorId == -1 ? DateFile.instance.MianActorID() : addActorId, eventId);
        // A value above -99 becomes the current event and is redrawn. With -99, the negated id
        // closes the dialog. With a value below -99, nothing changes and the same event is
        // redrawn.
        if (changTyp > -99)
        {
            mianEventDate[2] = changTyp;
        }
        else if (changTyp == -99)
        {
            eventId = -eventId;
        }
        ChangeMassageWindow(eventId);
    }

    public bool SetBadSocial(int actorId, int toActorId, int socialTyp)
    {
        // Goodness column 15 is a percent chance; a value of 30 succeeds when Random.Range(0, 100)
        // gives 0 to 29, which is 30 of 100 outcomes.
        if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][15]))
        {
            DateFile.instance.AddSocial(actorId, toActorId, socialTyp);
            return true;
        }
        return false;
    }

    private void ShowMassageWindow()
    {
        // Sets the tips timer to -100 before showing the dialog.
        TipsWindow.instance.showTipsTime = -100;
        YesOrNoWindow.instance.ShwoWindowMask(massageWindow.transform, true, 0.75f, 0.2f, false);
        massageWindow.SetActive(true);
    }

    private void SetMassageWindow(int eventId)
    {
        Dictionary<int, string> eventDate = DateFile.instance.eventDate[eventId];
        RemoveChoose();
        SetActor(mianEventDate[1]);
        massageTitleText.text = eventDate[0];
        massageText.text = SetMassageText(eventDate[3]);
        string[] chooses = eventDate[5].Split('|');
        int chooseIndex = 0;
        for (int i = 0; i < chooses.Length; i++)
        {
            int chooseId = int.Parse(chooses[i]);
            // A 0 in the choice list is skipped and takes no number.
            if (chooseId == 0)
            {
                continue;
            }
            // 人物的商店是其所属 (人物 9) 的商店 (GetGangDate 16), 没有商店的人不能与之交易
            string[] window = DateFile.instance.eventDate[chooseId][12].Split('|');
            // Applies only to shop choices with parameters, when there is an event actor.
            if (window[0] == "3" && window.Length > 1 && EventEnemy() > 0 && DateFile.instance.GetGangDate(int.Parse(DateFile.instance.GetActorDate(EventEnemy(), 9, false)), 16) == "0")
            {
                continue;
            }
            GameObject choose = UnityEngine.Object.Instantiate(massageChoose, Vector3.zero, Quaternion.identity);
            choose.name = "Choose," + chooseId;
            choose.transform.SetParent(chooseHolder, false);
            choose.GetComponent<OnChoose>().chooseButton = choose.GetComponent<Button>();
            // The number counts only the shown choices, so hidden ones leave no gaps.
            choose.transform.Find("ChooseText").GetComponent<Text>().text = (++chooseIndex) + ". " + SetMassageText(DateFile.instance.eventDate[chooseId][3]);
        }
    }

    private void SetActor(int actorId)
    {
        bool haveActor = actorId > 0;
        actorFace.gameObject.SetActive(haveActor);
        actorNameText.text = haveActor ? DateFile.instance.GetActorName(actorId, false, false) : "";
        // The good icon shows when actor data key 47 is not 0.
        actorGoodIcon.SetActive(haveActor && int.Parse(DateFile.instance.GetActorDate(actorId, 47, false)) != 0);
        if (haveActor)
        {
            actorFace.SetActorFace(actorId, false);
        }
    }

    private string SetMassageText(string text)
    {
        // D0 names the event actor, or the main actor when there is none; D1 always names the main
        // actor.
        int actorId = mianEventDate[1] > 0 ? mianEventDate[1] : DateFile.instance.MianActorID();
        text = text.Replace("D0", DateFile.instance.GetActorName(actorId, false, false)).Replace("D1", DateFile.instance.GetActorName(DateFile.instance.MianActorID(), false, false));
        // Parameters run from n = 1 while index 3 + n exists; an array of length 6 gives n = 1 and
        // 2.
        for (int n = 1; 3 + n < mianEventDate.Length; n++)
        {
            int value = mianEventDate[3 + n];
            if (text.Contains("I" + n))
            {
                text = text.Replace("I" + n, DateFile.instance.GetItemDate(value, 0, false));
            }
            if (text.Contains("G" + n))
            {
                text = text.Replace("G" + n, DateFile.instance.gongFaDate[value][0]);
            }
            if (text.Contains("R" + n))
            {
                text = text.Replace("R" + n, DateFile.instance.resourceDate[value][0]);
            }
            text = text.Replace("N" + n, value.ToString());
        }
        return text;
    }

    private void UpdateChooseEvents()
    {
        chooseItemEvents.Clear();
        chooseActorEvents.Clear();
        foreach (KeyValuePair<int, Dictionary<int, string>> eventDate in DateFile.instance.eventDate)
        {
            // Column 6 must parse as an integer for every event, since int.Parse runs on each one.
            int typ = int.Parse(eventDate.Value[6]);
            if (typ == 1 || typ == 2)
            {
                chooseItemEvents.Add(eventDate.Key);
            }
            else if (typ == 3)
            {
                chooseActorEvents.Add(eventDate.Key);
            }
        }
    }

    private void RemoveChoose()
    {
        for (int i = 0; i < chooseHolder.childCount; i++)
        {
            // Destroy removes the children at the end of the frame, so the loop still sees all of
            // them while it runs.
            UnityEngine.Object.Destroy(chooseHolder.GetChild(i).gameObject);
        }
    }

    private void RemoveItems()
    {
        for (int i = 0; i < itemHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(itemHolder.GetChild(i).gameObject);
        }
    }

    private void RemoveActors()
    {
        for (int i = 0; i < actorHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(actorHolder.GetChild(i).gameObject);
        }
    }
}
