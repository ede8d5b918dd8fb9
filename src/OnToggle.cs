/*
 * Holds UI callbacks for toggles and list entries across the actor menu, warehouse, shops, home,
 * making, battle and message windows. Many of them parse an id from the object's comma-separated
 * name, usually field 1, and pass it to the matching singleton. Others pass a typ argument or act
 * on the Toggle's isOn state. ActorToggleName and GongFaTeachingToggle also show or remove
 * teaching windows while teachingOpening holds 101 or 500.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class OnToggle : MonoBehaviour
{
    public void ActorToggleName(int typ)
    {
        // The label becomes the typ-th '|' piece of massageDate[1003][0], so typ must be below
        // that piece count. The label is then moved onto this toggle's position.
        ActorMenu.instance.actorMenuToggleNameText.text = DateFile.instance.massageDate[1003][0].Split('|')[typ];
        ActorMenu.instance.actorMenuToggleName.localPosition = transform.localPosition;
        // Attributes are rebuilt only when the tab really changes. Reselecting the current tab
        // only moves the label.
        if (ActorMenu.instance.actorMenuIndex != typ)
        {
            ActorMenu.instance.actorMenuIndex = typ;
            ActorMenu.instance.SetActorAttr(ActorMenu.instance.acotrId);
            if (DateFile.instance.teachingOpening > 0)
            {
                // With teachingOpening 101, teaching window 2 is removed on tab 2 and set again on
                // any other tab. With 500, window 1 behaves the same way for tab 5.
                switch (DateFile.instance.teachingOpening)
                {
                    case 101:
                        if (typ == 2)
                        {
                            Teaching.instance.RemoveTeachingWindow(2);
                        }
                        else
                        {
                            Teaching.instance.SetTeachingWindow(2);
                        }
                        break;
                    case 500:
                        if (typ == 5)
                        {
                            Teaching.instance.RemoveTeachingWindow(1);
                        }
                        else
                        {
                            Teaching.instance.SetTeachingWindow(1);
                        }
                        break;
                }
            }
        }
    }
    public void GongFaTeachingToggle(bool show)
    {
        if (DateFile.instance.teachingOpening == 500)
        {
            int mianId = DateFile.instance.MianActorID();
            // When show is true, window 2 is set and windows 3 to 6 are removed. When false,
            // window 2 is removed and window 6 is set. Windows 3, 4 and 5 come back only while the
            // main actor's fields 902, 903 and 904 differ from 60, 35 and 50. For example, once
            // field 903 equals 35, window 4 stays hidden.
            if (show)
            {
                Teaching.instance.SetTeachingWindow(2);
                Teaching.instance.RemoveTeachingWindow(6);
                Teaching.instance.RemoveTeachingWindow(3);
                Teaching.instance.RemoveTeachingWindow(4);
                Teaching.instance.RemoveTeachingWindow(5);
            }
            else
            {
                Teaching.instance.RemoveTeachingWindow(2);
                Teaching.instance.SetTeachingWindow(6);
                if (int.Parse(DateFile.instance.actorsDate[mianId][902]) != 60)
                {
                    Teaching.instance.SetTeachingWindow(3);
                }
                if (int.Parse(DateFile.instance.actorsDate[mianId][903]) != 35)
                {
                    Teaching.instance.SetTeachingWindow(4);
                }
                if (int.Parse(DateFile.instance.actorsDate[mianId][904]) != 50)
                {
                    Teaching.instance.SetTeachingWindow(5);
                }
            }
        }
    }
    public void ActorAttrOnToggle()
    {
        int thisActorId = int.Parse(name.Split(',')[1]);
        // The actor is only rebuilt when a different actor is chosen, but the tips window closes
        // either way.
        if (thisActorId != ActorMenu.instance.acotrId)
        {
            ActorMenu.instance.SetActorAttr(thisActorId);
        }
        ClossTipsWindow();
    }
    public void ActorPeopleToggle()
    {
        ActorMenu.instance.SetActorPeopleAttr(int.Parse(name.Split(',')[1]));
    }
    public void AcotrInjuryTyp(int typ)
    {
        ActorMenu.instance.GetActorInjury(ActorMenu.instance.acotrId, typ);
    }
    public void AcotrEquipTyp(int typ)
    {
        ActorMenu.instance.UpdateEquips(ActorMenu.instance.acotrId, typ);
    }
    public void AcotrItemTyp(int typ)
    {
        ActorMenu.instance.UpdateItems(ActorMenu.instance.acotrId, typ);
    }
    public void WarehouseActorItemTyp(int typ)
    {
        Warehouse.instance.UpdateActorItems(true, typ);
    }
    public void WarehouseItemTyp(int typ)
    {
        Warehouse.instance.UpdateActorItems(false, typ);
    }
    public void ChangeWarehouseItem()
    {
        // Field 0 of the name is passed as a raw string; only field 1 is parsed.
        Warehouse.instance.ChangeItem(name.Split(',')[0], int.Parse(name.Split(',')[1]));
    }
    public void SamsaraActorToggle()
    {
        ActorMenu.instance.ShowSamsaraActor(int.Parse(name.Split(',')[1]));
    }
    public void ShopActorItemTyp(int typ)
    {
        ShopSystem.instance.SetItems(true, typ);
    }
    public void ShopItemTyp(int typ)
    {
        ShopSystem.instance.SetItems(false, typ);
    }
    public void ChangeShopItem()
    {
        // Name fields 1, 2 and 3 are all parsed, and the money text is refreshed after every
        // change. ChangeShopBook does the same for the book shop.
        ShopSystem.instance.ChangeItem(int.Parse(name.Split(',')[1]), int.Parse(name.Split(',')[2]), int.Parse(name.Split(',')[3]));
        ShopSystem.instance.UpdateMoneyText();
    }
    public void ChangeShopBook()
    {
        BookShopSystem.instance.ChangeItem(int.Parse(name.Split(',')[1]), int.Parse(name.Split(',')[2]), int.Parse(name.Split(',')[3]));
        BookShopSystem.instance.UpdateMoneyText();
    }
    public void ActorItemToggle()
    {
        ActorMenu.instance.UpdateItemInformation(int.Parse(name.Split(',')[1]));
    }
    public void ActorTeamListToggle()
    {
        // All five team list groups are cleared and all five sort flags reset, whatever this
        // toggle's state. The list is rebuilt, unsorted, only when this toggle has turned on.
        ActorMenu.instance.list1Toggles.GetComponent<ToggleGroup>().SetAllTogglesOff();
        ActorMenu.instance.list2Toggles.GetComponent<ToggleGroup>().SetAllTogglesOff();
        ActorMenu.instance.list3Toggles.GetComponent<ToggleGroup>().SetAllTogglesOff();
        ActorMenu.instance.list4Toggles.GetComponent<ToggleGroup>().SetAllTogglesOff();
        ActorMenu.instance.list5Toggles.GetComponent<ToggleGroup>().SetAllTogglesOff();
        ActorMenu.instance.sortTeamList1Typ = false;
        ActorMenu.instance.sortTeamList2Typ = false;
        ActorMenu.instance.sortTeamList3Typ = false;
        ActorMenu.instance.sortTeamList4Typ = false;
        ActorMenu.instance.sortTeamList5Typ = false;
        if (GetComponent<Toggle>().isOn)
            ActorMenu.instance.SetTeamList(false);
    }
    public void SortActorTeamList()
    {
        // Turning on rebuilds the list sorted. Turning off only clears the five sort flags and
        // does not rebuild.
        if (GetComponent<Toggle>().isOn)
            ActorMenu.instance.SetTeamList(true);
        else
        {
            ActorMenu.instance.sortTeamList1Typ = false;
            ActorMenu.instance.sortTeamList2Typ = false;
            ActorMenu.instance.sortTeamList3Typ = false;
            ActorMenu.instance.sortTeamList4Typ = false;
            ActorMenu.instance.sortTeamList5Typ = false;
        }
    }
    public void ClossTipsWindow()
    {
        // Writes -100 into showTipsTime. ActorAttrOnToggle also calls this after every pick.
        TipsWindow.instance.showTipsTime = -100;
    }
    public void ActorGongFa()
    {
        ActorMenu.instance.SetGongFa(int.Parse(name.Split(',')[1]));
    }
    public void StudyGongFa()
    {
        HomeSystem.instance.SetGongFa(int.Parse(name.Split(',')[1]));
    }
    public void StudySkill()
    {
        HomeSystem.instance.SetSkill(int.Parse(name.Split(',')[1]));
    }
    public void ScoreGongFa()
    {
        ActorScore.instance.SetGongFa(int.Parse(name.Split(',')[1]));
    }
    public void ActorGongFaToggle()
    {
        ActorMenu.instance.UpdateGongFaInformation(int.Parse(name.Split(',')[1]));
    }
    public void HomeGongFaToggle()
    {
        HomeSystem.instance.UpdateGongFaInformation(int.Parse(name.Split(',')[1]));
    }
    public void ScoreGongFaToggle()
    {
        ActorScore.instance.UpdateGongFaInformation(int.Parse(name.Split(',')[1]));
    }
    public void UpdatePlaceActor(int typ)
    {
        WorldMapSystem.instance.SetShowPlaceActorTyp(typ);
    }
    public void IconOpenToStory()
    {
        // Unlike most callbacks here, this reads name field 3 and takes the part from mianPartId.
        // IconRemoveWork reads the same way.
        WorldMapSystem.instance.IconOpenToStory(DateFile.instance.mianPartId, int.Parse(transform.name.Split(',')[3]));
    }
    public void IconRemoveWork()
    {
        WorldMapSystem.instance.IconRemoveWorking(DateFile.instance.mianPartId, int.Parse(transform.name.Split(',')[3]));
    }
    public void HomeSkillToggle()
    {
        HomeSystem.instance.UpdateSkillInformation(int.Parse(name.Split(',')[1]));
    }
    public void HomeBookToggle()
    {
        HomeSystem.instance.UpdateBookInformation(int.Parse(name.Split(',')[1]));
    }
    public void HomeListToggle()
    {
        // The map holder returns to the origin on every click, even for the same home. The map is
        // rebuilt only for a different part or place.
        HomeSystem.instance.homeMapHolder.localPosition = new Vector3(0f, 0f, 0f);
        int newPartId = int.Parse(name.Split(',')[1]);
        int newPlaceId = int.Parse(name.Split(',')[2]);
        if (newPartId != HomeSystem.instance.homeMapPartId || newPlaceId != HomeSystem.instance.homeMapPlaceId)
        {
            HomeSystem.instance.MakeHomeMap(newPartId, newPlaceId);
        }
    }
    public void WorkingActorToggle()
    {
        HomeSystem.instance.SetWorkingActor(int.Parse(name.Split(',')[1]));
    }
    public void ShowGongFaView(bool showCloseButton)
    {
        // This and CloseGongFaView act only when the toggle is on, so the off event sent when a
        // group switches toggles is ignored.
        if (GetComponent<Toggle>().isOn)
            ActorMenu.instance.ShowGongFaView(showCloseButton);
    }
    public void CloseGongFaView()
    {
        if (GetComponent<Toggle>().isOn)
            ActorMenu.instance.CloseGongFaView();
    }
    public void ToggleChoose()
    {
        Image img = GetComponent<Toggle>().graphic.GetComponent<Image>();
        // Any running tween on the check image is killed first, so pulses never stack. When the
        // toggle is off, the image keeps whatever color the killed tween had reached.
        img.DOKill();
        if (GetComponent<Toggle>().isOn)
        {
            img.color = new Color(1f, 1f, 1f, 1f);
            // Pulses from alpha 1 to 0.25 in 0.5 s and back, looping without end. SetUpdate(true)
            // keeps it running regardless of Time.timeScale.
            img.DOColor(new Color(1f, 1f, 1f, 0.25f), 0.5f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
        }
    }
    public void NewGameAbility()
    {
        NewGame.instance.SetAbilityIcon(int.Parse(name.Split(',')[1]));
    }
    //设定门派传功
    public void SetActorStudy()
    {
        // Study proceeds only when mianPartId and mianPlaceId equal the values from
        // GetGangDate(16, 3) and GetGangDate(16, 4). Otherwise a yes-or-no window with id -1 shows
        // the two '|' pieces of massageDate[7004][1].
        if (int.Parse(DateFile.instance.GetGangDate(16, 3)) != DateFile.instance.mianPartId || int.Parse(DateFile.instance.GetGangDate(16, 4)) != DateFile.instance.mianPlaceId)
        {
            YesOrNoWindow.instance.SetYesOrNoWindow(-1, DateFile.instance.massageDate[7004][1].Split('|')[0], DateFile.instance.massageDate[7004][1].Split('|')[1]);
        }
        else
        {
            // The first id comes from the grandparent object's name, and the second from this
            // object's name.
            HomeSystem.instance.SetStudy(int.Parse(transform.parent.parent.name.Split(',')[1]), int.Parse(name.Split(',')[1]));
        }
    }
    public void SetMianItemId()
    {
        MakeSystem.instance.SetMianItemId(int.Parse(name.Split(',')[1]));
    }
    public void SetSecondItemId()
    {
        MakeSystem.instance.SetSecondItemId(int.Parse(name.Split(',')[1]));
    }
    public void SetThirdItemId()
    {
        MakeSystem.instance.SetThirdItemId(int.Parse(name.Split(',')[1]));
    }
    public void GetHomeShopBooty()
    {
        // The id is read from the parent object's name, not from this object's name.
        HomeSystem.instance.GetShopBooty(int.Parse(transform.parent.name.Split(',')[1]));
    }
    public void SetQuquBodyActorId()
    {
        QuquBattleSystem.instance.SetActorId(int.Parse(name.Split(',')[1]));
    }
    public void SetMassageActorId()
    {
        MassageWindow.instance.ChooseActor(int.Parse(name.Split(',')[1]));
    }
}
