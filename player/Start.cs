using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's part, and no more: the objects that live across scenes, a builder for each scene the game loads, the
/// frame loop, and the commands a player types (a button wired in the scene, a field the UI sets, time passing,
/// the screen's texts).
/// </summary>
public static class Start
{
    /// <summary>The scripts that live across scenes, in the order the scene would wake them.</summary>
    static readonly Type[] kept =
    {
        typeof(GetSprites), typeof(DateFile), typeof(SaveDateFile), typeof(Loading), typeof(YesOrNoWindow),
        typeof(OnClick), typeof(TipsWindow), typeof(SystemSetting), typeof(Teaching),
    };
    /// <summary>The menu scene (LoadingScene(1, ...)).</summary>
    static readonly Type[] menu = { typeof(MainMenu), typeof(NewGame) };
    /// <summary>The world scene (LoadingScene(3, ...)), which BattleSystem.EndAndAIValues.cs loads as "Main".</summary>
    static readonly Type[] world =
    {
        typeof(WorldMapSystem), typeof(UIDate), typeof(UIMove), typeof(WindowManage), typeof(MassageWindow),
        typeof(GetItemWindow), typeof(GetActorWindow), typeof(MissionSystem), typeof(HomeSystem), typeof(ActorMenu),
        typeof(ActorScore), typeof(AgeChanage), typeof(PeopleLifeAI), typeof(BattleSystem), typeof(BattleVaule),
        typeof(StartBattle), typeof(SkillBattleSystem), typeof(SelectDate), typeof(MessageIcon), typeof(GUIManager),
        typeof(StorySystem), typeof(ShopSystem), typeof(BookShopSystem), typeof(MakeSystem), typeof(ReadBook),
        typeof(StudyWindow), typeof(Warehouse), typeof(QuquBox), typeof(GetQuquWindow), typeof(QuquBattleSystem),
        typeof(OnToggle), typeof(DropUpdate), typeof(ResManager),
    };

    /// <summary>How many elements the scene wires into an array where the code counts on that number (the texts a
    /// data row fills part by part, the five places of a team); every other wired array keeps the stand-in's number.</summary>
    static readonly Dictionary<string, int> counts = new Dictionary<string, int>
    {
        { "SystemSetting.windowText", 9 }, { "MainMenu.buttonText", 6 },
        { "MainMenu.loadSetText1", 6 }, { "MainMenu.loadSetText2", 6 }, { "MainMenu.loadSetText3", 6 },
        { "NewGame.faceColorToggle1", 10 }, { "NewGame.faceColorToggle2", 10 }, { "NewGame.faceColorToggle3", 10 },
        { "NewGame.faceColorToggle4", 10 }, { "NewGame.faceColorToggle5", 10 }, { "NewGame.faceColorToggle6", 10 },
        { "NewGame.faceColorToggle7", 10 }, { "NewGame.faceColorToggle8", 10 }, { "NewGame.toggleNameText", 6 },
        { "NewGame.nameText", 8 }, { "NewGame.goodnessNameText", 5 }, { "NewGame.mapPlaceText", 15 },
        { "NewGame.mapGongText", 15 }, { "NewGame.allHomeTypText", 3 }, { "NewGame.placeToggles", 15 }, { "NewGame.homeTypToggles", 6 },
        { "SystemSetting.itemSortToggle", 3 },
        { "WorldMapSystem.mapPlaceText", 15 }, { "WorldMapSystem.mapGongText", 15 },
        { "WorldMapSystem.worldMapPlaces", 25 },
        { "UIDate.topResourcesName", 7 }, { "UIDate.placeResources", 6 }, { "UIDate.resourceBars", 8 },
        { "HomeSystem.uiTitles", 4 }, { "HomeSystem.pageNameText", 10 },
        { "HomeSystem.needResource", 7 }, { "HomeSystem.needResourceText", 7 }, { "HomeSystem.buildingUpNeedResource", 7 },
        { "HomeSystem.buildingUpNeedResourceText", 7 }, { "HomeSystem.buildingRemoveGetResource", 7 },
        { "HomeSystem.buildingRemoveGetResourceText", 7 }, { "HomeSystem.buildingTyp", 5 }, { "HomeSystem.removeToggle", 2 },
        { "ActorMenu.titleNameText", 7 }, { "ActorMenu.resourceName", 7 }, { "ActorMenu.teamListToggle1Name", 3 },
        { "ActorMenu.teamListToggle2Name", 3 }, { "ActorMenu.teamListToggle3Name", 4 },
        { "ActorMenu.teamResourcesText", 7 }, { "ActorMenu.actorValueText", 7 }, { "ActorMenu.actorResource", 8 },
        { "ActorMenu.qiGongFaLevelUniversal", 9 }, { "ActorMenu.teamDragDes", 4 },
        { "ActorMenu.baseAttrStarHolder", 6 },
        { "ActorScore.scoreBootyName", 6 }, { "ActorScore.getImageName", 6 }, { "ActorScore.getImageMassage", 6 },
        { "ActorScore.scoreBootyValue", 6 }, { "ActorScore.scoreBootyButton", 6 }, { "ActorScore.getImage", 6 },
        { "ActorScore.uiText", 5 }, { "StorySystem.uiNameText", 5 }, { "StorySystem.useItems", 3 }, { "StorySystem.needItem", 3 }, { "StorySystem.need", 3 },
        { "StorySystem.needIcon", 3 }, { "StorySystem.needNameText", 3 }, { "StorySystem.needText", 3 }, { "StorySystem.teamResourcesText", 7 },
        { "StorySystem.useSkillText", 10 }, { "StorySystem.weatherText", 10 }, { "ShopSystem.shopUiText", 5 },
        { "BookShopSystem.shopUiText", 5 }, { "MakeSystem.uiTitle", 4 }, { "ReadBook.pageNameText", 10 },
        { "ReadBook.pageStateHolder", 10 }, { "ReadBook.pageIcon", 10 }, { "ReadBook.readedPageText", 10 }, { "ReadBook.getExpName", 2 },
        { "ReadBook.startReadImage", 3 }, { "ReadBook.endReadImage", 3 }, { "ReadBook.intPowerButton", 3 }, { "ReadBook.intPowerIntText", 3 },
        { "HomeSystem.pageIcon", 10 }, { "HomeSystem.readedPageText", 10 },
        { "HomeSystem.studyWindowName", 4 }, { "HomeSystem.mianActorAgeText", 2 }, { "HomeSystem.levelUPNameText", 2 },
        { "HomeSystem.studyWindowImage", 3 }, { "HomeSystem.studyWindowBack", 3 },
        { "MakeSystem.makeToggle", 4 }, { "MakeSystem.makeMassageWindowName", 4 }, { "MakeSystem.makeSystemWindows", 4 },
        { "MakeSystem.makeStateText", 4 }, { "MakeSystem.makeStateBack", 4 }, { "MakeSystem.fixStateText", 4 }, { "MakeSystem.fixStateBack", 4 },
        { "MakeSystem.changeStateText", 4 }, { "MakeSystem.changeStateBack", 4 }, { "MakeSystem.poisonStateText", 4 }, { "MakeSystem.poisonStateBack", 4 },
        { "MakeSystem.useResource", 6 }, { "MakeSystem.useResourceText", 6 }, { "MakeSystem.fixUseResource", 6 }, { "MakeSystem.fixUseResourceText", 6 },
        { "MakeSystem.changeUseResource", 6 }, { "MakeSystem.changeUseResourceText", 6 }, { "MakeSystem.poisonUseResource", 6 },
        { "MakeSystem.poisonUseResourceText", 6 }, { "MakeSystem.useResourceLevelHolder", 4 }, { "MakeSystem.useResourceLevelText", 4 },
        { "MakeSystem.addResourceLevelButton", 4 }, { "MakeSystem.removeResourceLevelButton", 4 }, { "MakeSystem.startWorkButton", 4 },
        { "MakeSystem.thirdItemHolder", 2 }, { "MakeSystem.changeThirdItemIdIcon", 3 }, { "MakeSystem.changeMassage", 3 },
        { "MakeSystem.changeMassageIcon", 3 }, { "MakeSystem.thirdItemDragDes", 3 }, { "MakeSystem.poisonThirdItemIdIcon", 3 },
        { "MakeSystem.poisonMassage", 3 }, { "MakeSystem.poisonMassageIcon", 3 }, { "MakeSystem.poisonThirdItemDragDes", 3 },
        { "StudyWindow.uiTitles", 4 },
        { "StudyWindow.startStudyImage", 3 }, { "StudyWindow.endStudyImage", 3 }, { "StudyWindow.studyGameobject", 98 },
        { "StudyWindow.chooseButton", 98 }, { "StudyWindow.chooseImage", 98 }, { "StudyWindow.studyGamgeobjectNameText", 98 },
        { "StudyWindow.studyObbsText", 98 }, { "StudyWindow.studyPowerText", 98 },
        { "StartBattle.firstLevelUse1", 4 }, { "StartBattle.firstLevelUse2", 4 },
        { "StartBattle.firstBattleTyp1", 4 }, { "StartBattle.firstBattleTyp2", 4 },
        { "BattleSystem.battleEndName", 4 }, { "BattleSystem.actorPoisonTrunText", 2 }, { "BattleSystem.enemyPoisonTrunText", 2 },
        { "BattleSystem.actorPoisonIcon", 2 }, { "BattleSystem.enemyPoisonIcon", 2 },
        { "BattleSystem.actorMaxSpText", 4 }, { "BattleSystem.enemyMaxSpText", 4 },
        { "BattleSystem.actorActorFace", 5 }, { "BattleSystem.enemyActorFace", 5 }, { "BattleSystem.teamActors", 5 },
        { "BattleSystem.teamEnemys", 5 }, { "BattleSystem.teamActorName", 5 }, { "BattleSystem.teamEnemyName", 5 },
        { "BattleSystem.teamActorAttackStarHolder", 5 }, { "BattleSystem.teamActorDefStarHolder", 5 },
        { "BattleSystem.teamEnemyAttackStarHolder", 5 }, { "BattleSystem.teamEnemyDefStarHolder", 5 },
        { "BattleSystem.teamActorHpBar", 5 }, { "BattleSystem.teamActorSpBar", 5 }, { "BattleSystem.teamEnemyHpBar", 5 },
        { "BattleSystem.teamEnemySpBar", 5 }, { "BattleSystem.teamActorActionIcon", 5 }, { "BattleSystem.teamEnemyActionIcon", 5 },
        { "BattleSystem.teamActorActionCdMask", 5 }, { "BattleSystem.teamEnemyActionCDMask", 5 },
        { "BattleSystem.actorDamagePart", 7 }, { "BattleSystem.otherActorDamagePart", 7 }, { "BattleSystem.enemyDamagePart", 7 },
        { "BattleSystem.otherEnemyDamagePart", 7 }, { "BattleSystem.actorQiDamagePart", 7 }, { "BattleSystem.otherActorQiDamagePart", 7 },
        { "BattleSystem.enemyQiDamagePart", 7 }, { "BattleSystem.otherEnemyQiDamagePart", 7 },
    };

    /// <summary>What else the scene sets on its objects that the code counts on: slider ranges, objects it holds
    /// hidden until the code shows them.</summary>
    static readonly Dictionary<Type, Action<Component>> wiring = new Dictionary<Type, Action<Component>>
    {
        { typeof(YesOrNoWindow), c => ((YesOrNoWindow)c).getItemWindowMask.SetActive(false) },
        // the tip's text is in the tip, and the notice of what a read page taught in its window (the code clears and hides them there)
        { typeof(TipsWindow), c => Into(((TipsWindow)c).tips.gameObject, ((TipsWindow)c).tipsMassage.gameObject) },
        { typeof(ReadBook), c => Into(((ReadBook)c).getSkillWindow, ((ReadBook)c).getSkillNameText.gameObject) },
        { typeof(HomeSystem), c => { HomeSystem h = (HomeSystem)c; Listen(h.listHome, t => t.HomeListToggle());
            // a booty of the shop ("ShopBooty,i") is taken by a click on it
            Button booty = h.shopBootyIcon.GetComponent<Button>(); booty.onClick.AddListener(() => h.GetShopBooty(int.Parse(booty.name.Split(',')[1])));
            foreach (Transform t in new[] { h.buildingState.transform, h.buildingLevelText.transform, h.buildingLevelUPText.transform,
                h.buildingLevelMoveText.transform, h.gongFaIcon.transform, h.levelUPIcon.transform, h.readBookIcon.transform }) Holder(t);
            // the studied, levelled-up and read gongfa's icons ("GongFaIcon,id" names their holder) are in the study window
            Into(h.studyWindow, h.gongFaIcon.transform.parent.gameObject, h.levelUPIcon.transform.parent.gameObject, h.readBookIcon.transform.parent.gameObject);
            // the study room's lists: a book ("Item,id") is chosen, a gongfa kind opens its list, a gongfa ("GongFa,id") is chosen
            Listen(h.bookIcon, t => t.HomeBookToggle()); Listen(h.studygongFa, t => t.HomeGongFaToggle());
            foreach (Transform kind in h.baseMianActorGongFa) Listen(kind.gameObject, t => t.StudyGongFa());
            foreach (Button b in new[] { h.canBuildingButton, h.buildingUpCanBuildingButton }) b.gameObject.AddComponent<PointerEnter>(); } },
        { typeof(SystemSetting), c => { Range(((SystemSetting)c).BGMVolumeSlider, 0, 10); Range(((SystemSetting)c).SEVolumeSlider, 0, 10);
            SettingToggles((SystemSetting)c); } },
        { typeof(NewGame), c => { Range(((NewGame)c).ageSlider, 14, 60); Range(((NewGame)c).birthdaySlider, 1, 24);
            ((NewGame)c).newGameButton.onClick.AddListener(((NewGame)c).ToNewGame); NewGameToggles((NewGame)c); } },
        { typeof(SkillBattleSystem), c => SkillBattleWindow((SkillBattleSystem)c) },
        { typeof(BattleSystem), c => BattleWindow((BattleSystem)c) },
        { typeof(StudyWindow), c => NameStudyDisk(((StudyWindow)c).studyGameobject) },
        { typeof(QuquBox), c => QuquBoxWindow((QuquBox)c) },
        { typeof(ShopSystem), c => { ((ShopSystem)c).shopWindow.SetActive(false); ClickItem(((ShopSystem)c).itemIcon, t => t.ChangeShopItem()); } },
        { typeof(BookShopSystem), c => { ((BookShopSystem)c).shopWindow.SetActive(false); ClickItem(((BookShopSystem)c).itemIcon, t => t.ChangeShopBook()); } },
        // each row of the got-item and got-actor windows holds its icon and texts (the code shows and hides the row), and the
        // window holds its rows (the code shuts the window)
        { typeof(GetItemWindow), c => { GetItemWindow g = (GetItemWindow)c; Rows(g.toWarehouseTextBack, g.toWarehouseText);
            // toWarehouseTextBack comes last, after its text was put in it above, so the text
            // moves into the row inside it. Every parts array must be at least as long as the
            // rows.
            Rows(g.itemBack, g.mianGetItemLight, g.itemIcon, g.itemNameBack, g.itemNameText, g.itemHpText, g.getTypText, g.toWarehouseTextBack);
            // The rows are moved after they are filled, so each carries its parts into the window.
            Into(g.getItemWindow, g.itemBack); } },
        { typeof(GetActorWindow), c => { GetActorWindow g = (GetActorWindow)c; Rows(g.actorBack, g.actorFace, g.getTypText, g.getTypBack, g.actorAgeText,
            g.actorHealthText, g.actorHealthBar, g.actorNameText, g.actorGenderText, g.actorCharmText, g.actorGoodnessText, g.actorSamsaraText,
            g.getActorLightBack, g.getActorLight); Into(g.getActorWindow, g.actorBack); } },
        { typeof(WorldMapSystem), c => { ((WorldMapSystem)c).partWorldMapWindow.SetActive(false); foreach (GameObject b in ((WorldMapSystem)c).partButton) b.GetComponent<Button>().onClick.AddListener(b.AddComponent<MoveToNewMap>().moveToNewMapButton);
            foreach (WorldMapPlace p in ((WorldMapSystem)c).worldMapPlaces) p.gameObject.AddComponent<PointerEnter>();
            // a person of the place's list ("Actor,id") is talked to by a click on its button
            SetPlaceActor person = ((WorldMapSystem)c).actorIcon.GetComponent<SetPlaceActor>();
            // The id is read when clicked, so the name the list gives the object by then counts,
            // for example "Actor,10005" gives 10005.
            person.actorButton.onClick.AddListener(() => MassageWindow.instance.SetActorMassage(int.Parse(person.name.Split(',')[1])));
            PlaceActorToggles((WorldMapSystem)c); } },
        // the people a cricket fight is staked on, and the companions an event asks for, are chosen by a click ("Actor,id")
        { typeof(QuquBattleSystem), c => Listen(((QuquBattleSystem)c).actorIcon, t => t.SetQuquBodyActorId()) },
        { typeof(MassageWindow), c => Listen(((MassageWindow)c).actorIcon, t => t.SetMassageActorId()) },
        { typeof(ActorMenu), c => ActorMenuScene((ActorMenu)c) },
        { typeof(Warehouse), c => WarehouseScene((Warehouse)c) },
        // what a pointer rests on to open the information window (its PointerEnter calls WindowManage.WindowSwitch): the
        // resources at the top ("Resource,i"), the map places, the home's build and level-up buttons, the making buttons
        { typeof(UIDate), c => { for (int i = 0; i < 8; i++) Place(c.transform, "Resource," + i).AddComponent<PointerEnter>(); } },
        { typeof(MakeSystem), c => { foreach (Button b in ((MakeSystem)c).startWorkButton) b.gameObject.AddComponent<PointerEnter>(); } },
        { typeof(WindowManage), c => { WindowManage w = (WindowManage)c; w.informationName.transform.SetParent(w.informationWindow.transform, false);
            w.informationMassage.transform.SetParent(w.informationWindow.transform, false); } },
    };
    /// <summary>The battle window's gongfa mask is an image; its end window's close button shows once the end is shown.</summary>
    static void BattleWindow(BattleSystem b)
    {
        // a gongfa of the actor's list is used by a click on its icon ("GongFaIcon,id")
        Button gongFa = b.battleGongFa[0].transform.Find("GongFaIcon").GetComponent<Button>();
        // The id is parsed at click time from the text after the first comma, so the name must
        // read "GongFaIcon,id" by then.
        gongFa.onClick.AddListener(() => b.SetUseGongFa(true, int.Parse(gongFa.name.Split(',')[1])));
        b.useGongFaMask = b.transform.Find("useGongFaMask").gameObject.AddComponent<Image>();
        b.closeBattleEndWindowButton.gameObject.SetActive(false);
    }
    /// <summary>The settings' two pairs of choices (damage values or hit parts, names shown or hidden) are each a toggle
    /// group; each item sort toggle updates the sort.</summary>
    static void SettingToggles(SystemSetting s)
    {
        // One group on the first toggle's object holds both toggles, so turning one on turns the
        // other off.
        s.DamageValueToggle.group = s.DamagePartToggle.group = s.DamageValueToggle.gameObject.AddComponent<ToggleGroup>();
        s.ShowTaiwuToggle.group = s.HeidTaiwuToggle.group = s.ShowTaiwuToggle.gameObject.AddComponent<ToggleGroup>();
        // The listener ignores the value, so a switch inside a group sorts twice, once for the
        // toggle going off and once for the one coming on.
        foreach (Toggle t in s.itemSortToggle) t.onValueChanged.AddListener(on => DateFile.instance.UpdateItemSort());
    }
    /// <summary>The new game's birthplaces (a toggle group, each its place id - 1) and home types (a toggle group, each its
    /// type) choose what they show when turned on.</summary>
    static void NewGameToggles(NewGame n)
    {
        ToggleGroup places = n.placeToggles[0].gameObject.AddComponent<ToggleGroup>(), homes = n.homeTypToggles[0].gameObject.AddComponent<ToggleGroup>();
        for (int i = 0; i < n.placeToggles.Length; i++)
        {
            // The loop index is copied because a for loop's variable is shared by every lambda.
            // Toggles 0..14 give places 1..15.
            int placeId = i + 1;
            n.placeToggles[i].group = places;
            // The toggle the group turns off is ignored; only the one turned on sets the place.
            n.placeToggles[i].onValueChanged.AddListener(on => { if (on) n.SetBirthPlaceId(placeId); });
        }
        for (int i = 0; i < n.homeTypToggles.Length; i++)
        {
            // Toggles 0..5 give home types 0..5.
            int typ = i;
            n.homeTypToggles[i].group = homes;
            n.homeTypToggles[i].onValueChanged.AddListener(on => { if (on) n.SetHomeTypId(typ); });
        }
    }
    /// <summary>The place's list shows its people, its enemies or the hero's companions (1..3) by the toggle turned on, a
    /// toggle group.</summary>
    static void PlaceActorToggles(WorldMapSystem w)
    {
        ToggleGroup tabs = w.placeActorToggle[0].gameObject.AddComponent<ToggleGroup>();
        for (int i = 0; i < w.placeActorToggle.Length; i++)
        {
            // The toggles give types 1, 2 and 3.
            int typ = i + 1;
            w.placeActorToggle[i].group = tabs;
            w.placeActorToggle[i].onValueChanged.AddListener(on => { if (on) w.SetShowPlaceActorTyp(typ); });
        }
    }
    /// <summary>The contest's question power runs 0..1000; each skill kind's icon holds its masks and its name (the
    /// kind is read from the icon's name); the close button sits hidden in the end window.</summary>
    static void SkillBattleWindow(SkillBattleSystem s)
    {
        Range(s.questionPowerSlider, 0, 1000);
        // SetParent with false keeps the local position, rotation and scale instead of the world
        // ones.
        s.closeBattleButton.transform.SetParent(s.battleEndWindow.transform, false);
        s.closeBattleButton.SetActive(false);
        // The masks and names arrays must be at least as long as skillTypIcons.
        for (int i = 0; i < s.skillTypIcons.Length; i++)
        {
            s.skillMaskIcons[i].transform.SetParent(s.skillTypIcons[i].transform, false);
            s.skillShowMaskIcons[i].transform.SetParent(s.skillTypIcons[i].transform, false);
            s.skillTypName[i].transform.SetParent(s.skillTypIcons[i].transform, false);
        }
    }
    /// <summary>The cricket box as the scene holds it: each place's cricket name and health on its calling cricket (shown
    /// while a cricket is in), its recovery bar in a holder (the code shows and hides the bar's parent).</summary>
    static void QuquBoxWindow(QuquBox q)
    {
        for (int i = 0; i < q.ququCall.Length; i++)
        {
            q.ququNameText[i].transform.SetParent(q.ququCall[i].transform, false);
            q.ququHpText[i].transform.SetParent(q.ququCall[i].transform, false);
            Holder(q.ququReBar[i].transform);
        }
    }
    /// <summary>The actor menu as the scene holds it: the change texts in holders, the item prefabs dragged by their
    /// icon, the twelve equipment places (slots 301..312) and the take-off place that take a drop, the equipped
    /// items that can be dragged off, the places an item can be used on. What is dragged also sounds the drag's end.</summary>
    static void ActorMenuScene(ActorMenu a)
    {
        foreach (Text t in a.baseAttChangeText.Concat(a.defAttChangeText).Concat(a.maxHspChangeText)) Holder(t.transform);
        // the talk button talks with the actor the menu shows, and the menu closes (a fight waits while it is open)
        a.actorTalkButton.GetComponent<Button>().onClick.AddListener(() => { a.ActorTalk(-1); a.CloseActorMenu(); });
        foreach (GameObject prefab in new[] { a.equip, a.itemIcon, a.itemIconNoToggle, a.itemIconNoDrag })
        {
            SetItem item = prefab.GetComponent<SetItem>();
            item.itemDrag = item.itemIcon.gameObject.AddComponent<DragObject>();
            item.itemIcon.gameObject.AddComponent<PointerDrag>();
        }
        // The places are named "Equip,301" to "Equip,312", and their images are added to equipDes
        // in that order.
        for (int i = 0; i < 12; i++) a.equipDes.Add(DropPlace(a.transform, "Equip," + (301 + i), 0).containerImage);
        Drop(a.equipOffBack, 1);
        for (int i = 0; i < 12; i++)
        {
            // For i = 0 the name is "EquipDrag,301,301"; equipDropDes must hold twelve entries.
            a.equipDropDes[i].name = "EquipDrag," + (301 + i) + "," + (301 + i);
            a.equipDropDes[i].dragDes.Add(a.equipOffBack);
            a.equipDropDes[i].gameObject.AddComponent<PointerDrag>();
        }
        // A negative type gives a plain image with no drop, as for index 3. For example, index 0
        // becomes "useItemDes,0" with drop type 4.
        for (int i = 0; i < 7; i++) a.useItemDes.Add(useTyps[i] < 0 ? Place(a.transform, "useItemDes," + i).AddComponent<Image>() : DropPlace(a.transform, "useItemDes," + i, useTyps[i]).containerImage);
        // an injury icon takes a cure (9), a listed actor (its face held before its own image) an item given (2): the drop
        // reads the id from the name of its image's parent
        Drop(a.injuryBack.GetComponent<Image>(), 9).containerImage = a.injuryBack.transform.Find("InjuryIcon").GetComponent<Image>();
        // The container image is a new child, so the image's parent is listActor itself, whose
        // name carries the id.
        Drop(a.listActor.GetComponent<SetListActor>().GetComponent<Image>(), 2).containerImage = Place(a.listActor.transform, "ActorBack").AddComponent<Image>();
        Listen(a.samsaraActor, t => t.SamsaraActorToggle());
        // the gongfa list ("GongFa,id", "GongFaIcon,id") is in the menu's window
        Into(a.actorMenu, a.gongFaHolder.gameObject);
        // each of the five places of the team holds its actor's face, name, favour and past lives (the code shows and hides the place)
        for (int i = 0; i < 5; i++) foreach (Component c in new Component[] { a.teamActorFace[i], a.teamActorName[i] }.Concat(i > 0 ? new Component[] { a.teamActorFavor[i - 1], a.teamActorSamsara[i - 1] } : new Component[0])) c.transform.SetParent(a.teamManages[i].transform, false);
        // the four team places (1..4) that take an actor dragged from the team list, the place that takes one off
        for (int i = 0; i < a.teamDragDes.Length; i++) Drop(a.teamDragDes[i], 5).gameObject.name = "TeamPlace," + (i + 1);
        Drop(a.teamOffBack, 6);
        // Starting at 1 leaves teamDropDes[0] without a drag name or a take-off place.
        for (int i = 1; i < 5; i++)
        {
            a.teamDropDes[i].name = "TeamDrag," + i;
            a.teamDropDes[i].dragDes.Add(a.teamOffBack);
        }
        OnToggle pick = a.listActor.AddComponent<OnToggle>();
        a.listActor.GetComponent<Toggle>().onValueChanged.AddListener(on => pick.ActorAttrOnToggle());
        // the menu's pages: the toggle of each calls ActorToggleName with its page (0 team, 1 attributes, 2 equipment, 5 gongfa, 6 life, 7 people)
        Toggle[] pages = { a.actorTeamToggle, a.actorAttrToggle, a.actorEquipToggle, a.actorGongFaToggle, a.actorMassageToggle, a.actorPeopleToggle };
        // This array must match pages one to one: the nth toggle opens page[n].
        int[] page = { 0, 1, 2, 5, 6, 7 };
        ToggleGroup group = a.actorMenu.AddComponent<ToggleGroup>();
        foreach (Toggle t in pages) t.group = group;
        // This is set on after grouping but before the listeners below are added, so it does not
        // call ActorToggleName during wiring.
        a.actorAttrToggle.isOn = true;
        for (int i = 0; i < pages.Length; i++)
        {
            OnToggle name = pages[i].gameObject.AddComponent<OnToggle>();
            int typ = page[i];
            // The listener ignores the value, so ActorToggleName runs for the page going off as
            // well as for the one coming on.
            pages[i].onValueChanged.AddListener(on => name.ActorToggleName(typ));
        }
    }
    /// <summary>The warehouse as the scene holds it: an item (the icon prefab, named "ActorItem,id" / "WarehouseItem,id") is
    /// dragged whole; the warehouse's side takes the hero's items (201), the hero's side the warehouse's (202).</summary>
    static void WarehouseScene(Warehouse w)
    {
        w.warehouseItemIcon.GetComponent<SetItem>().itemDrag = w.warehouseItemIcon.AddComponent<DragObject>();
        w.warehouseItemIcon.AddComponent<PointerDrag>();
        Drop(w.warehouseItemDes, 201);
        Drop(w.actorItemDes, 202);
    }
    /// <summary>What each place an item is used on does with it (SetItem lights them: 0 cures or gives poison, 1 health and
    /// food, 2 qi, 4 scraps one, 5 scraps all, 6 fixes; 3 is lit by nothing).</summary>
    static readonly int[] useTyps = { 4, 3, 7, -1, 10, 11, 401 };
    static DropObject DropPlace(Transform parent, string name, int typ)
    {
        return Drop(Place(parent, name).AddComponent<Image>(), typ);
    }
    static GameObject Place(Transform parent, string name)
    {
        GameObject place = Placeholders.Blank(name);
        place.transform.SetParent(parent, false);
        return place;
    }
    static DropObject Drop(Image image, int typ)
    {
        DropObject drop = image.gameObject.AddComponent<DropObject>();
        drop.dropObjectTyp = typ;
        // The given image is both the drop's target and its container; callers may replace
        // containerImage afterwards.
        drop.dropDesImage = drop.containerImage = image;
        return drop;
    }

    /// <summary>The study disk's tiles as the scene names them: "tile,i|" and the sides (StudyWindow.GetStudyGameobjectNeighbor:
    /// 0 left, 3 right, 1/2 below, 4/5 above) that lie off the board, -1 for none. Tiles 0..55 are 7 rows of 8, tiles 56..97 the
    /// 6 rows of 7 between them.</summary>
    static void NameStudyDisk(GameObject[] tiles)
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            List<int> off = new List<int>();
            if (i < 56)
            {
                // Tiles 0..55 form 7 rows of 8. For example, tile 0 gives "tile,0|0,1,5,4" and
                // tile 20 gives "tile,20|-1".
                int r = i / 8, c = i % 8;
                if (c == 0) off.AddRange(new[] { 0, 1, 5 });
                if (c == 7) off.AddRange(new[] { 3, 2, 4 });
                if (r == 6) off.AddRange(new[] { 1, 2 });
                if (r == 0) off.AddRange(new[] { 4, 5 });
            }
            else
            {
                // Tiles 56..97 form rows of 7, where only the ends lie off the board. For example,
                // tile 63 gives "tile,63|0".
                int c = (i - 56) % 7;
                if (c == 0) off.Add(0);
                if (c == 6) off.Add(3);
            }
            // Distinct removes a side listed twice by a corner, such as 5 for tile 0.
            tiles[i].name = "tile," + i + "|" + (off.Count > 0 ? string.Join(",", off.Distinct()) : "-1");
        }
    }
    /// <summary>A toggle of a list item (a prefab) wired to an OnToggle call on its own object.</summary>
    static void Listen(GameObject item, Action<OnToggle> call)
    {
        OnToggle target = item.AddComponent<OnToggle>();
        // The listener ignores the value, so the call runs when the toggle turns off as well as
        // on.
        item.GetComponent<Toggle>().onValueChanged.AddListener(on => call(target));
    }
    /// <summary>A click on the icon of an item (a prefab) calls an OnToggle on the icon, unless the no-take mark lies over it.</summary>
    static void ClickItem(GameObject prefab, Action<OnToggle> call)
    {
        SetItem item = prefab.GetComponent<SetItem>();
        OnToggle target = item.itemIcon.gameObject.AddComponent<OnToggle>();
        // The mark is checked at click time, not when the listener is wired.
        item.itemIcon.GetComponent<Button>().onClick.AddListener(() => { if (!item.notakeIcon.activeSelf) call(target); });
    }
    /// <summary>Each row's parts (arrays of objects or components, one a row) held in the row's object.</summary>
    static void Rows(GameObject[] rows, params Array[] parts)
    {
        for (int i = 0; i < rows.Length; i++)
            foreach (Array part in parts)
                ((part.GetValue(i) as GameObject)?.transform ?? ((Component)part.GetValue(i)).transform).SetParent(rows[i].transform, false);
    }
    /// <summary>Puts wired objects into the window that holds them in the scene (the code shuts the window).</summary>
    static void Into(GameObject window, params GameObject[] parts)
    {
        foreach (GameObject part in parts) part.transform.SetParent(window.transform, false);
    }
    /// <summary>Puts a wired object into a holder of its own, as the scene holds it (the code shows and hides its parent).</summary>
    static void Holder(Transform t)
    {
        // The holder is named after the object, for example "buildingState" gives
        // "buildingStateBack". It is made under the old parent before the object moves in, so
        // hiding the holder hides the object.
        Transform holder = Placeholders.Blank(t.name + "Back").transform;
        holder.SetParent(t.parent, false);
        t.SetParent(holder, false);
    }
    static void Range(Slider slider, float min, float max)
    {
        slider.minValue = min;
        slider.maxValue = max;
        // Whole numbers make the slider snap, for example 0..10 gives eleven steps.
        slider.wholeNumbers = true;
    }

    /// <summary>Starts the game as its first scene would: a fresh engine, the kept objects, the scenes registered,
    /// then the menu scene loaded through Loading (which reads the base data on the way).</summary>
    public static void Boot()
    {
        // The engine is reset first, so a second Boot starts from nothing.
        Engine.Reset();
        SkeletonArt();
        // Scenes 1 and 3 are built anew by these builders each time Loading loads them; only the
        // kept objects survive between them.
        SceneManager.Register(1, "Menu", () => Build(menu));
        SceneManager.Register(3, "Main", () => Build(world));
        foreach (GameObject go in Build(kept)) UnityEngine.Object.DontDestroyOnLoad(go);
        // One frame passes before Loading.instance is used, so the kept scripts have woken and run
        // their first frame.
        Engine.Frame();
        Loading.instance.LoadingScene(1, 0);
        Engine.Frame();
    }

    /// <summary>The placeholder skeletons' art (there is none): the events each animation raises, by its name's first
    /// part, the plainest a battle runs on (an attack "A_..." strikes once; a gongfa "S_..." gathers three times, then strikes).</summary>
    static void SkeletonArt()
    {
        // An animation whose name starts with "A" raises one event; one starting with "S" raises
        // four, in this order.
        Spine.Unity.SkeletonAnimation.PlaceholderEvents["A"] = new[] { "act0" };
        Spine.Unity.SkeletonAnimation.PlaceholderEvents["S"] = new[] { "act3", "act2", "act1", "act4" };
    }

    static List<GameObject> Build(Type[] scripts)
    {
        List<GameObject> made = new List<GameObject>();
        foreach (Type t in scripts)
        {
            GameObject go = Placeholders.Blank(t.Name);
            // The object is made inactive before the script is added, so Awake and OnEnable wait
            // until Count and the wiring have shaped the script's arrays and children. Without
            // this a script would wake on the arrays as first created.
            go.SetActive(false);
            Component script = go.AddComponent(t);
            Count(script);
            if (wiring.TryGetValue(t, out Action<Component> wire)) wire(script);
            made.Add(go);
        }
        // Objects are switched on only after every script in the list is built and wired, and in
        // list order, so reordering kept, menu or world changes the order in which they wake.
        foreach (GameObject go in made) go.SetActive(true);
        return made;
    }

    /// <summary>Cuts the wired arrays the scene holds fewer of down to the scene's number (and fills those it holds more
    /// of with copies of the first, named "field,i"), before the script wakes.</summary>
    static void Count(Component script)
    {
        // Only public instance fields whose key "TypeName.field" is listed in counts and whose
        // value is an array are reshaped; any other field is left as it is.
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!counts.TryGetValue(script.GetType().Name + "." + f.Name, out int n) || !(f.GetValue(script) is Array all)) continue;
            Array kept = Array.CreateInstance(f.FieldType.GetElementType(), n);
            Array.Copy(all, kept, Math.Min(n, all.Length));
            // Growing copies element 0 under element 0's own parent. For example, 3 elements with
            // a count of 6 keep elements 0..2 and add copies named "field,3" to "field,5". Such an
            // array needs at least one element.
            for (int i = all.Length; i < n; i++)
            {
                UnityEngine.Object first = (UnityEngine.Object)all.GetValue(0);
                // A Component is cloned with its whole GameObject. Setting its name on the next
                // line renames that GameObject.
                UnityEngine.Object more = UnityEngine.Object.Instantiate(first, first is Component fc ? fc.transform.parent : ((GameObject)first).transform.parent);
                more.name = f.Name + "," + i;
                kept.SetValue(more, i);
            }
            // Shrinking keeps elements 0..n-1 and removes the rest. For example, 12 wired with a
            // count of 9 removes 9..11.
            for (int i = n; i < all.Length; i++)
            {
                UnityEngine.Object extra = (UnityEngine.Object)all.GetValue(i);
                // DestroyImmediate removes the whole object at once, so the cut elements are gone
                // before the script wakes and before any name lookup could find them.
                UnityEngine.Object.DestroyImmediate(extra is Component c ? c.gameObject : extra);
            }
            // The shortened or lengthened copy replaces the field; the old array is not written
            // back.
            f.SetValue(script, kept);
        }
    }

    /// <summary>Carries out one typed line and runs a frame after it, as a click happens within a frame.</summary>
    public static void Execute(string line, TextWriter output)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        try
        {
            // Returning here skips the frame at the end, so show, wait, blank and "#" lines never
            // advance a frame. Only calls, sets and failed lines do.
            if (line == "show") { Show(output); return; }
            if (line.StartsWith("wait ")) { Engine.Run(float.Parse(line.Substring(5))); return; }
            int eq = line.IndexOf(" = ", StringComparison.Ordinal);
            // A set needs " = " with a space on each side; "a=b" is treated as a call.
            if (eq > 0) Set(line.Substring(0, eq).Trim(), line.Substring(eq + 3).Trim());
            else Call(line);
        }
        catch (Exception e)
        {
            // A failure inside a reflected call arrives wrapped, so the script's own exception is
            // unwrapped and printed in its place.
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
        }
        // This runs after errors as well, since the catch does not return.
        Engine.Frame();
    }

    /// <summary>The texts of the active Text components, as the screen shows them (without their colour tags), and what shakes.</summary>
    public static void Show(TextWriter output)
    {
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // Rich-text tags are stripped and newlines joined, so "<b>12</b>\nHP" prints as "12 /
            // HP"; only active Text components are found.
            string text = Regex.Replace(t.text ?? "", "<[^>]+>", "").Trim();
            if (text.Length > 0) output.WriteLine(PathOf(t.transform) + ": " + text.Replace("\n", " / "));
        }
        // what shakes, as the screen shows it move: turned anew in the last frame (the patch where a cricket calls)
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.turnedFrame == Time.frameCount && t.localEulerAngles != Vector3.zero) output.WriteLine(PathOf(t) + ": (shakes)");
    }
    static string PathOf(Transform t)
    {
        // The path runs from the root down to the object, for example "Root/Child/Leaf".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static void Call(string line)
    {
        List<string> words = Words(line);
        string path = words[0];
        int dot = path.LastIndexOf('.');
        if (dot < 0) throw new ArgumentException("unknown command: " + line);
        object target = Resolve(path.Substring(0, dot), out Type type);
        string name = path.Substring(dot + 1);
        List<string> args = words.Skip(1).ToList();
        MethodInfo m = Find(type, name, args.Count);
        // The pointer-event path is taken only when the resolved target has no matching public
        // method and is a Component or GameObject.
        if (m == null && (target as Component ?? (object)(target as GameObject)) != null)
        {
            // as a pointer event reaches every script on the object under the pointer that handles it (a drop place, a
            // dragged icon); the mouse is held from the start of a drag until it is let go on a place or ends
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            Component[] scripts = go.GetComponents<Component>().Where(c => Find(c.GetType(), name, args.Count) != null).ToArray();
            // The mouse is held down before the handlers run, so scripts that read Input during
            // OnBeginDrag see button 0 pressed. OnDrop and OnEndDrag release it.
            if (name == "OnBeginDrag" || name == "OnDrop" || name == "OnEndDrag") Input.Hold(0, name == "OnBeginDrag");
            // The dragged object is named by the first argument, the same string Convert turns
            // into PointerEventData.pointerDrag. It is looked up before the drop handlers run.
            // OnDrop therefore needs that argument, and the name must match exactly one live
            // object.
            GameObject dragged = name == "OnDrop" && scripts.Length > 0 ? Named(args[0]) : null;
            foreach (Component script in scripts) Invoke(Find(script.GetType(), name, args.Count), script, args);
            // the event system ends the drag where it is let go, in the same frame: what is dragged gets its OnEndDrag
            if (dragged != null) foreach (Component end in dragged.GetComponents<Component>().Where(c => Find(c.GetType(), "OnEndDrag", 1) != null)) Invoke(Find(end.GetType(), "OnEndDrag", 1), end, args);
            // When no script on the object handles the name, the call falls through to the
            // missing-method error below.
            if (scripts.Length > 0) return;
        }
        if (m == null) throw new MissingMethodException(type.Name + " has no public method " + name + " taking " + args.Count + " argument(s)");
        Invoke(m, target, args);
    }

    static void Invoke(MethodInfo m, object target, List<string> args)
    {
        ParameterInfo[] ps = m.GetParameters();
        // Arguments beyond those typed are filled with the parameter defaults; Find only returns
        // methods whose extra parameters have defaults.
        object[] values = ps.Select((p, i) => i < args.Count ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object result = m.Invoke(m.IsStatic ? null : target, values);
        // A method that returns a routine is started on its target, as a button wired to a
        // coroutine would be. The routine is only run when the target is a MonoBehaviour.
        if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
    }

    static MethodInfo Find(Type type, string name, int count)
    {
        // Methods that take at least count parameters qualify when every extra one has a default,
        // and the one with the fewest parameters wins. For example, F(int a, bool b = false)
        // answers to one or two arguments.
        return type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(x => x.Name == name && x.GetParameters().Length >= count
                && x.GetParameters().Skip(count).All(p => p.HasDefaultValue))
            .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
    }

    static void Set(string path, string value)
    {
        // Exactly one pair of surrounding quotes is removed, so x = "" sets the empty string.
        if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"")) value = value.Substring(1, value.Length - 2);
        // The path must contain a dot; without one Substring throws and the error is printed by
        // Execute.
        int dot = path.LastIndexOf('.');
        object target = Resolve(path.Substring(0, dot), out Type type);
        string name = path.Substring(dot + 1);
        Match indexed = Regex.Match(name, @"^(\w+)\[(\d+)\]$");
        if (indexed.Success)
        {
            IList list = (IList)Member(target, type, indexed.Groups[1].Value, out Type listType);
            Type element = listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
            // Arrays and lists are reference objects, so writing the element changes the one the
            // field already holds; nothing is written back.
            list[int.Parse(indexed.Groups[2].Value)] = Convert(value, element);
            return;
        }
        // For a static field or property the target is ignored.
        FieldInfo f = type.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
        if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
        PropertyInfo p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
        if (p == null || !p.CanWrite) throw new MissingMemberException(type.Name + " has no public field " + name);
        p.SetValue(target, Convert(value, p.PropertyType));
    }

    /// <summary>"Type.a.b[2]": the live object of the type (its instance, or the one live object), then each member (or a script the object holds, by its type name).</summary>
    static object Resolve(string path, out Type type)
    {
        string[] parts = path.Split('.');
        // a path starts at a script (its type's name), or at an object on the screen by its name ("EquipIcon,1000001")
        type = FindType(parts[0]);
        // A first part that is not a public type name is taken as the name of a live object.
        // Because the path is split on '.', an object whose name contains a dot cannot start a
        // path.
        object current = type != null ? Live(type) : Named(parts[0]);
        type = type ?? typeof(GameObject);
        foreach (string part in parts.Skip(1))
        {
            Match indexed = Regex.Match(part, @"^(\w+)\[(\d+)\]$");
            current = Member(current, type, indexed.Success ? indexed.Groups[1].Value : part, out type);
            if (indexed.Success)
            {
                current = ((IList)current)[int.Parse(indexed.Groups[2].Value)];
                type = current.GetType();
            }
            if (current == null) throw new NullReferenceException(part + " is null");
            // The runtime type replaces the declared one, so members of a subclass can be reached
            // through a field declared as a base type.
            type = current.GetType();
        }
        return current;
    }

    static object Member(object target, Type type, string name, out Type memberType)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        FieldInfo f = type.GetField(name, flags);
        // The lookup order is field, then property, then a component by type name, then a direct
        // child by name. A field therefore hides a child of the same name, and grandchildren are
        // not searched.
        if (f != null) { memberType = f.FieldType; return f.GetValue(target); }
        PropertyInfo p = type.GetProperty(name, flags);
        if (p != null) { memberType = p.PropertyType; return p.GetValue(target); }
        // a script or widget the object holds, by its type's name ("WorldMapSystem.partButton[1].Button.onClick.Invoke")
        if (((target as Component)?.gameObject ?? target as GameObject)?.GetComponent(name) is Component held) { memberType = held.GetType(); return held; }
        // a child of the object, by its name ("QuquBattleSystem.actorHolder.Actor,10005.Toggle.isOn = true")
        Transform parent = (target as Component)?.transform ?? (target as GameObject)?.transform;
        for (int i = 0; parent != null && i < parent.childCount; i++)
            if (parent.GetChild(i).name == name) { memberType = typeof(GameObject); return parent.GetChild(i).gameObject; }
        throw new MissingMemberException(type.Name + " has no public member " + name);
    }

    static Type FindType(string name)
    {
        foreach (Assembly a in new[] { typeof(DateFile).Assembly, typeof(GameObject).Assembly })
        {
            // The game's assembly is searched first, so a game type hides a UnityEngine type of
            // the same simple name.
            Type t = a.GetTypes().FirstOrDefault(x => x.Name == name && x.IsPublic);
            if (t != null) return t;
        }
        return null;
    }

    static object Live(Type type)
    {
        foreach (string n in new[] { "instance", "Instance" })
        {
            FieldInfo f = type.GetField(n, BindingFlags.Public | BindingFlags.Static);
            // The implicit bool check skips a static instance that has been destroyed.
            if (f != null && f.GetValue(null) is UnityEngine.Object o && o) return o;
        }
        // A type that is not a Component and has no live instance field resolves to null, which
        // still allows its static members.
        if (!typeof(Component).IsAssignableFrom(type)) return null;
        // Only active objects are found; subclasses of the type count too.
        Component[] live = UnityEngine.Object.FindObjectsOfType<Component>().Where(type.IsInstanceOfType).ToArray();
        if (live.Length == 1) return live[0];
        // the scene's own object (at its top) before the ones that windows and lists hold
        Component[] top = live.Where(c => c.transform.parent == null).ToArray();
        // Given one object at the scene's top and several copies held under lists, the top one is
        // chosen.
        if (top.Length == 1) return top[0];
        if (live.Length == 0) throw new InvalidOperationException("no live " + type.Name);
        throw new InvalidOperationException(live.Length + " live objects of type " + type.Name);
    }

    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        // Enum.Parse takes a member's name, or its number as text.
        if (type.IsEnum) return Enum.Parse(type, value);
        if (type == typeof(bool)) return bool.Parse(value);
        // The list is written without spaces, for example "1,2,3".
        if (type == typeof(List<int>)) return value.Split(',').Select(int.Parse).ToList();
        if (type == typeof(UnityEngine.EventSystems.PointerEventData) && value.Length == 0) return new UnityEngine.EventSystems.PointerEventData();
        if (type == typeof(UnityEngine.EventSystems.PointerEventData)) return new UnityEngine.EventSystems.PointerEventData { pointerDrag = Named(value) };
        // Invariant culture reads "0.5" the same whatever the machine's locale.
        return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>The one live object of that name (what the pointer drags).</summary>
    static GameObject Named(string name)
    {
        // Only active objects are searched; zero matches or several matches both throw.
        GameObject[] found = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ToArray();
        if (found.Length != 1) throw new ArgumentException(found.Length + " live objects named " + name);
        return found[0];
    }

    static List<string> Words(string line)
    {
        // A quoted word keeps its spaces and loses its quotes. For example, F "a b" 3 gives F, a b
        // and 3; "" gives an empty word.
        return Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>()
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
    }
}
