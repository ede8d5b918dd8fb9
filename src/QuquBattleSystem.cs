/*
 * Runs a best-of-three cricket match between the main actor and enemyActorId in a modal window.
 * ShowQuquBattleWindow resets the state and fills the enemy's three slots, the player fills each
 * of their own slots through SetQuqu and SetQuquId, and the start button unlocks only once all
 * three slots hold a cricket. After the yes/no confirmation, StartQuquBattle runs the DoQuquBattle
 * coroutine. It pits slot against slot through QuquAttack and hands the tally to QuquBattleEnd,
 * which settles prestige and closes the window two seconds later. The battleStart flag is shared
 * by these steps and locks slot choice and both buttons while a fight runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 斗促织: 主角与对手各出三只促织 (物品 2001 为 1), 三局两胜; 每局一回合一回合互咬, 耐力先尽者输
// 促织的值由 GetQuquWindow.GetQuquDate (cricketDate, 伤 2004) 得出: 11 耐力, 12 斗性 (伤害), 21 命中, 22 暴击, 23 闪避
// cricketBattleDate[1~4][0] 为回合文字 (咬中, 重咬, 落空, 胜一局), D0 为进攻方, D1 为受攻方
public class QuquBattleSystem : MonoBehaviour
{
    public static QuquBattleSystem instance;

    public GameObject ququBattleWindow;
    public Image[] actorQuquImage;
    public Image[] enemyQuquImage;
    public Text[] actorQuquNameText;
    public Text[] enemyQuquNameText;
    public Text[] actorQuquHpText;
    public Text[] enemyQuquHpText;
    public QuquPlace[] actorQuquCall;
    public QuquPlace[] enemyQuquCall;
    public Text battleMassageText;
    public Text bodyActorNameText;
    public Button startBattleButton;
    public Button surrenderButton;
    public Transform actorHolder;
    public GameObject actorIcon;

    public GameObject itemWindow;
    public Transform itemHolder;
    public Button useItemButton;
    public bool itemWindowIsShow;

    public int enemyActorId;
    /// <summary>
    /// Actor staked on the match; 0 means none, and QuquBattleEnd recruits the actor on a win only
    /// when the value is above 0.
    /// </summary>
    public int bodyActorId;
    /// <summary>
    /// Item ids of the player's crickets, one per slot; -1 marks an empty slot, and any id at or
    /// below 0 is drawn and checked as empty.
    /// </summary>
    public int[] actorQuquId = new int[3];
    public int[] enemyQuquId = new int[3];
    /// <summary>
    /// When this is set at close time, CloseQuquBattleWindow scores a loss through QuquBattleEnd
    /// instead of closing at once.
    /// </summary>
    public bool surrender;
    /// <summary>
    /// Seconds waited after the crickets are called and after each attack, so the log fills step by
    /// step.
    /// </summary>
    public float roundTime = 0.5f;

    /// <summary>
    /// Slot that SetQuqu opened the item picker for; SetQuquId writes the choice there.
    /// </summary>
    private int chooseIndex;
    private bool battleStart;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        ququBattleWindow.SetActive(false);
        itemWindow.SetActive(false);
    }

    // 与 enemyId 斗促织
    public void ShowQuquBattleWindow(int enemyId)
    {
        enemyActorId = enemyId;
        bodyActorId = 0;
        surrender = false;
        battleStart = false;
        battleMassageText.text = "";
        bodyActorNameText.text = "";
        // Resets the player's slots every time the window opens, so the start button stays
        // disabled until three crickets are picked again.
        actorQuquId = new int[] { -1, -1, -1 };
        List<int> enemyQuqu = GetQuquItems(enemyId);
        // The enemy fields its first three cricket items in sorted order, and each slot left over
        // gets a newly made cricket.
        for (int i = 0; i < enemyQuquId.Length; i++)
        {
            if (i < enemyQuqu.Count)
            {
                enemyQuquId[i] = enemyQuqu[i];
            }
            else
            {
                // The level passed falls as the enemy's value 20 moves away from zero: a value of
                // -4 gives (9 - 4) * 3 = 15, and a value of 0 gives 27.
                enemyQuquId[i] = DateFile.instance.MakRandQuqu((9 - Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(enemyId, 20, false)))) * 3);
                // Hands the made cricket to the enemy as one item, so it is owned the same way as
                // the crickets GetQuquItems found.
                DateFile.instance.GetItem(enemyId, enemyQuquId[i], 1, false, -1, 0);
            }
        }
        SetBodyActors();
        UpdateQuqu();
        YesOrNoWindow.instance.ShwoWindowMask(ququBattleWindow.transform, true, 0.75f, 0.2f, false);
        ququBattleWindow.SetActive(true);
    }

    // 对手一方可作赌注的人物 (OnToggle.SetQuquBodyActorId)
    private void SetBodyActors()
    {
        // Object.Destroy only takes effect at the end of the frame, so the children stay in place
        // and indexing up to childCount reaches each one.
        for (int i = 0; i < actorHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(actorHolder.GetChild(i).gameObject);
        }
        // Candidates are the actors HaveActor reports at the main actor's current part and place,
        // and each actor id travels in the object name.
        List<int> actors = new List<int>(DateFile.instance.HaveActor(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, true, false, false, false));
        for (int i = 0; i < actors.Count; i++)
        {
            GameObject actor = UnityEngine.Object.Instantiate(actorIcon, Vector3.zero, Quaternion.identity);
            actor.name = "Actor," + actors[i];
            actor.transform.SetParent(actorHolder, false);
            actor.GetComponent<Toggle>().group = actorHolder.GetComponent<ToggleGroup>();
            actor.transform.Find("ActorNameText").GetComponent<Text>().text = DateFile.instance.GetActorName(actors[i], false, false);
        }
    }

    public void SetActorId(int actorId)
    {
        bodyActorId = actorId;
        bodyActorNameText.text = DateFile.instance.GetActorName(actorId, false, false);
    }

    /// <summary>
    /// Keeps, in GetItemSort order, the items whose value 2001 is 1 and whose hp (901) is above 0.
    /// A cricket at 0 hp is therefore neither offered to the player nor fielded by the enemy, and
    /// an actor with none gives an empty list.
    /// </summary>
    private List<int> GetQuquItems(int actorId)
    {
        List<int> ququ = new List<int>();
        List<int> items = DateFile.instance.GetItemSort(new List<int>(ActorMenu.instance.GetActorItems(actorId, 0).Keys));
        for (int i = 0; i < items.Count; i++)
        {
            if (int.Parse(DateFile.instance.GetItemDate(items[i], 2001)) == 1 && int.Parse(DateFile.instance.GetItemDate(items[i], 901)) > 0)
            {
                ququ.Add(items[i]);
            }
        }
        return ququ;
    }

    private void UpdateQuqu()
    {
        for (int i = 0; i < 3; i++)
        {
            SetQuquIcon(actorQuquId[i], actorQuquImage[i], actorQuquNameText[i], actorQuquHpText[i]);
            SetQuquIcon(enemyQuquId[i], enemyQuquImage[i], enemyQuquNameText[i], enemyQuquHpText[i]);
        }
        // Start needs an idle window and all three player slots filled; surrender is locked only
        // during a fight.
        startBattleButton.interactable = !battleStart && actorQuquId[0] > 0 && actorQuquId[1] > 0 && actorQuquId[2] > 0;
        surrenderButton.interactable = !battleStart;
    }

    private void SetQuquIcon(int itemId, Image image, Text nameText, Text hpText)
    {
        // An empty slot shows the placeholder sprite cricketImage[36][0] and blank texts; the name
        // colour is 20001 plus the item's value 8.
        image.sprite = (itemId > 0) ? DateFile.instance.GetCricketImage(itemId) : GetSprites.instance.cricketImage[36][0];
        nameText.text = (itemId > 0) ? DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.GetItemDate(itemId, 8)), DateFile.instance.GetItemDate(itemId, 0)) : "";
        if (itemId > 0)
        {
            int hp = int.Parse(DateFile.instance.GetItemDate(itemId, 901));
            int maxHp = int.Parse(DateFile.instance.GetItemDate(itemId, 902));
            // Color3 gives an opening colour tag for hp against maxHp, which the literal </color>
            // closes, so the text reads hp/maxHp with only hp coloured.
            hpText.text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);
        }
        else
        {
            hpText.text = "";
        }
    }

    // 为第 index 只选促织
    public void SetQuqu(int index)
    {
        if (battleStart)
        {
            return;
        }
        chooseIndex = index;
        for (int i = 0; i < itemHolder.childCount; i++)
        {
            UnityEngine.Object.Destroy(itemHolder.GetChild(i).gameObject);
        }
        int actorId = DateFile.instance.MianActorID();
        List<int> ququ = GetQuquItems(actorId);
        for (int i = 0; i < ququ.Count; i++)
        {
            int itemId = ququ[i];
            // Skips crickets already in any slot, including the one being rechosen, so one cricket
            // can never fill two slots.
            if (Array.IndexOf(actorQuquId, itemId) != -1)
            {
                continue;
            }
            GameObject item = UnityEngine.Object.Instantiate(ActorMenu.instance.itemIconNoDrag, Vector3.zero, Quaternion.identity);
            // The item id is carried in both the entry name and its icon name.
            item.name = "Item," + itemId;
            item.transform.SetParent(itemHolder, false);
            item.GetComponent<Toggle>().group = itemHolder.GetComponent<ToggleGroup>();
            Image itemBack = item.transform.Find("ItemBack").GetComponent<Image>();
            itemBack.sprite = GetSprites.instance.itemBackSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 4))];
            itemBack.color = ActorMenu.instance.LevelColor(int.Parse(DateFile.instance.GetItemDate(itemId, 8)));
            int hp = int.Parse(DateFile.instance.GetItemDate(itemId, 901));
            int maxHp = int.Parse(DateFile.instance.GetItemDate(itemId, 902));
            item.transform.Find("ItemNumberText").GetComponent<Text>().text = string.Format("{0}{1}</color>/{2}", ActorMenu.instance.Color3(hp, maxHp), hp, maxHp);
            GameObject itemIcon = item.transform.Find("ItemIcon").gameObject;
            itemIcon.name = "ItemIcon," + itemId;
            itemIcon.GetComponent<Image>().sprite = GetSprites.instance.itemSprites[int.Parse(DateFile.instance.GetItemDate(itemId, 98))];
        }
        // Shows the use button disabled; this method itself does not enable it.
        useItemButton.interactable = false;
        useItemButton.gameObject.SetActive(true);
        itemWindow.SetActive(true);
        itemWindowIsShow = true;
    }

    // useItemButton: ActorMenu.choseItemId 为所选的促织
    public void SetQuquId()
    {
        // Takes whatever ActorMenu.choseItemId holds for the slot SetQuqu opened, then closes the
        // picker; the redraw may unlock the start button.
        actorQuquId[chooseIndex] = ActorMenu.instance.choseItemId;
        CloseItemWindow();
        UpdateQuqu();
    }

    public void CloseItemWindow()
    {
        useItemButton.gameObject.SetActive(false);
        itemWindow.SetActive(false);
        itemWindowIsShow = false;
    }

    // 开斗按钮: 确认后 (OnClick 515) StartQuquBattle
    public void QuquBattle()
    {
        // Title and text are the two '|' parts of message 1005 entry 0, and 515 is the id the
        // confirmation reports back with.
        YesOrNoWindow.instance.SetYesOrNoWindow(515, DateFile.instance.massageDate[1005][0].Split('|')[0], DateFile.instance.massageDate[1005][0].Split('|')[1], false, true);
    }

    // 认输按钮: 确认后 (OnClick 516) 认输并关闭
    public void Surrender()
    {
        YesOrNoWindow.instance.SetYesOrNoWindow(516, DateFile.instance.massageDate[1005][1].Split('|')[0], DateFile.instance.massageDate[1005][1].Split('|')[1], false, true);
    }

    public void StartQuquBattle()
    {
        // Stops a second confirmation from starting a second coroutine on the same match.
        if (battleStart)
        {
            return;
        }
        battleStart = true;
        // Redraws first so both buttons lock before the first round.
        UpdateQuqu();
        StartCoroutine(DoQuquBattle());
    }

    private IEnumerator DoQuquBattle()
    {
        int actorWin = 0;
        int enemyWin = 0;
        // Stops as soon as either side has two wins, so the third pair fights only at 1 to 1; a
        // round cannot tie, so two or three rounds always settle the match.
        for (int i = 0; i < 3 && actorWin < 2 && enemyWin < 2; i++)
        {
            actorQuquCall[i].UpdateBattleQuquCall(actorQuquId[i]);
            enemyQuquCall[i].UpdateBattleQuquCall(enemyQuquId[i]);
            yield return new WaitForSeconds(roundTime);
            // Stamina is read fresh from value 11 each round and kept in one-element arrays that
            // QuquAttack lowers in place; the blows do not touch the items' own hp (901).
            int[] actorHp = new int[] { GetQuquWindow.instance.GetQuquDate(actorQuquId[i], 11, true) };
            int[] enemyHp = new int[] { GetQuquWindow.instance.GetQuquDate(enemyQuquId[i], 11, true) };
            // The player's cricket strikes first, and the enemy strikes back only while it still
            // has stamina, so when both could finish each other in one exchange the player's side
            // wins.
            while (actorHp[0] > 0 && enemyHp[0] > 0)
            {
                QuquAttack(actorQuquId[i], enemyQuquId[i], enemyHp);
                yield return new WaitForSeconds(roundTime);
                if (enemyHp[0] > 0)
                {
                    QuquAttack(enemyQuquId[i], actorQuquId[i], actorHp);
                    yield return new WaitForSeconds(roundTime);
                }
            }
            bool actorWinRound = actorHp[0] > 0;
            int winQuqu = actorWinRound ? actorQuquId[i] : enemyQuquId[i];
            int loseQuqu = actorWinRound ? enemyQuquId[i] : actorQuquId[i];
            ShowBattleMassage(4, winQuqu, loseQuqu);
            // Half the time the loser loses 1 item hp, charged to its owner (the enemy when the
            // player won, otherwise the main actor), and also takes an injury.
            if (UnityEngine.Random.Range(0, 100) < 50)
            {
                DateFile.instance.ChangeItemHp(actorWinRound ? enemyActorId : DateFile.instance.MianActorID(), loseQuqu, -1, 0, false);
                GetQuquWindow.instance.QuquAddInjurys(loseQuqu);
            }
            if (actorWinRound)
            {
                actorWin++;
            }
            else
            {
                enemyWin++;
            }
            UpdateQuqu();
        }
        QuquBattleEnd(actorWin > enemyWin);
    }

    private void QuquAttack(int attackQuqu, int defQuqu, int[] defHp)
    {
        // Hit chance is 50 plus the attacker's value 21 minus the defender's value 23, held to
        // 10..90: values of 30 and 5 give 75, and a roll of 75 to 99 then misses.
        int hit = Mathf.Clamp(50 + GetQuquWindow.instance.GetQuquDate(attackQuqu, 21, true) - GetQuquWindow.instance.GetQuquDate(defQuqu, 23, true), 10, 90);
        if (UnityEngine.Random.Range(0, 100) >= hit)
        {
            ShowBattleMassage(3, attackQuqu, defQuqu);
            return;
        }
        // Damage is value 12 but at least 1, doubled on a crit whose percent chance is value 22:
        // power 0 still deals 1, or 2 on a crit. Stamina can drop below 0, since the loop only
        // checks for above 0.
        int damage = Mathf.Max(1, GetQuquWindow.instance.GetQuquDate(attackQuqu, 12, true));
        bool crit = UnityEngine.Random.Range(0, 100) < GetQuquWindow.instance.GetQuquDate(attackQuqu, 22, true);
        defHp[0] -= crit ? damage * 2 : damage;
        ShowBattleMassage(crit ? 2 : 1, attackQuqu, defQuqu);
    }

    private void ShowBattleMassage(int typ, int attackQuqu, int defQuqu)
    {
        // The log keeps growing through the match until ShowQuquBattleWindow clears it; D0 and D1
        // become the item names (value 0).
        battleMassageText.text += DateFile.instance.cricketBattleDate[typ][0].Replace("D0", DateFile.instance.GetItemDate(attackQuqu, 0)).Replace("D1", DateFile.instance.GetItemDate(defQuqu, 0)) + "\n";
    }

    // 胜者得声望 (对手三只促织的声望), 主角胜且选了赌注人物时, 此人归入同道
    private void QuquBattleEnd(bool actorWin)
    {
        int mianActorId = DateFile.instance.MianActorID();
        int prestige = 0;
        for (int i = 0; i < 3; i++)
        {
            // When the player wins, the enemy's crickets are summed and added; when the player
            // loses, the player's own crickets are summed and subtracted. Each is divided by 10 on
            // its own, so 95 and 99 give 9 + 9 = 18, not 19.
            prestige += DateFile.instance.GetQuquPrestige(actorWin ? enemyQuquId[i] : actorQuquId[i]) / 10;
        }
        UIDate.instance.ChangeResource(mianActorId, 6, actorWin ? prestige : -prestige);
        if (actorWin && bodyActorId > 0)
        {
            // The staked actor joins through GetActor only on a player win.
            DateFile.instance.GetActor(new List<int> { bodyActorId }, 0);
        }
        battleStart = false;
        UpdateQuqu();
        // With battleStart false and all slots still set, UpdateQuqu would re-enable start, so
        // both buttons are locked again here until the window closes.
        startBattleButton.interactable = false;
        surrenderButton.interactable = false;
        StartCoroutine(CloseWindowDone(2f));
    }

    private IEnumerator CloseWindowDone(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        CloseQuquBattleWindow();
    }

    public void CloseQuquBattleWindow()
    {
        // A surrender scores a loss, which schedules another close two seconds later; the flag is
        // cleared first so that second call takes the normal path.
        if (surrender)
        {
            surrender = false;
            QuquBattleEnd(false);
            return;
        }
        // Closes the picker too, so it is not left open over a hidden window.
        if (itemWindowIsShow)
        {
            CloseItemWindow();
        }
        ququBattleWindow.SetActive(false);
        YesOrNoWindow.instance.ShwoWindowMask(ququBattleWindow.transform, false, 0.75f, 0.2f, false);
    }
}
