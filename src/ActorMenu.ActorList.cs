/*
 * Builds the menu's actor list and fills the detail panels for one chosen actor. SetActorList
 * clones one row per id in showActors, names it "Actor,<id>" and binds that id to it.
 * SortActorList then reorders the rows and sets their icons. Later refreshes (Find, favor and face
 * updates) get each row's id back by splitting that name, so the name format ties these methods
 * together. UpdateBaseAttr is the per-actor entry point: it sets the action buttons and defence
 * texts, then calls the other updates, including UpdateOtherAttText, which builds the
 * special-attribute block. isEnemy switches between player and enemy rules throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class ActorMenu : MonoBehaviour {
  /// <summary>
  /// Rebuilds every row from showActors; showActors must be set before this is called.
  /// </summary>
  public void SetActorList () {
    // Old rows are cleared first, so each id in showActors ends up with exactly one row.
    RemoveActorList ();
    for (int i=0;i<showActors.Count;i++) {
      // The local variable hides the prefab field of the same name, so "this.listActor" is needed
      // to reach the prefab.
      GameObject listActor = GameObject.Instantiate (this.listActor,Vector3.zero,Quaternion.identity);
      // Find in SortActorList and the later refresh methods depend on this exact "Actor,<id>"
      // format.
      listActor.name = "Actor,"+showActors[i];
      // Passing false keeps the prefab's local layout values instead of keeping its world position
      // under the new parent.
      listActor.transform.SetParent (listActorsHolder,false);
      // Putting every row in the holder's ToggleGroup lets only one row be selected at a time.
      listActor.GetComponent<Toggle> ().group =listActorsHolder.GetComponent<ToggleGroup> ();
      listActor.GetComponent<SetListActor> ().SetActor (showActors[i]);
    }
    // New rows are added in showActors order; sorting right after puts them in display order.
    SortActorList ();
  }
  // 菜单打开时 (ActorMenuOpend)：同道、人物名单，重新选中第 chooseIndex 人，菜单可再次打开
  public void SetActorList (List<int> actors, int chooseIndex) {
    // Resets menu state before the rebuild; SetActorTeam runs before SetActorList.
    isShowActorMenu = false;
    acotrId = 0;
    showActors = actors;
    SetActorTeam ();
    SetActorList ();
    // chooseIndex is a position after SortActorList has run, not an index into the actors
    // argument. For example, 0 always selects the first row, which is the main actor when he is in
    // the list and isEnemy is false. Turning the toggle on lets the ToggleGroup turn off the
    // others.
    listActorsHolder.GetChild (chooseIndex).GetComponent<Toggle> ().isOn = true;
  }
  /// <summary>
  /// Sets each row's place with SetSiblingIndex from a running counter, and sets its team, building
  /// and mood icons. It then writes the family-size label.
  /// </summary>
  public void SortActorList () {
    int childIndex =0;
    // Works on a copy of showActors, so showActors itself is not changed.
    List<int> actors = new List<int>();
    for (int i=0;i<showActors.Count;i++) {
      actors.Add(showActors[i]);
    }
    // Player rows are grouped in this order: main actor, team members, unclassed actors, actors
    // with a non-zero column 27, then working actors. Within each group the original order is
    // kept.
    if (isEnemy==false) {
      List<int> teamActors = new List<int>();
      List<int> workActors = new List<int>();
      List<int> outActors = new List<int>();
      List<int> outherActors = new List<int>();
      // Each actor goes into the first group it matches. A team member who is also working
      // therefore goes into the team group and gets the team icon, not the building icon.
      for (int i = 0; i < actors.Count; i++) {
        int key = actors[i];
        // The main actor is placed at once, so he takes index 0 whenever he is in the list.
        if(key == DateFile.instance.MianActorID())
        {
          Transform child = listActorsHolder.Find("Actor,"+key);
          SetListActor set = child.GetComponent<SetListActor>();
          set.SetInTeamIcon(true);
          set.SetInBuildingIcon(false);
          set.RestMoodFace();
          child.SetSiblingIndex(childIndex);
          childIndex++;
        }
        else if(DateFile.instance.acotrTeamDate.Contains(key))
        {
          teamActors.Add(key);
        }
        else if(int.Parse(DateFile.instance.GetActorDate(key, 27, false)) != 0)
        {
          outActors.Add(key);
        }
        else if(DateFile.instance.ActorIsWorking(key) != null)
        {
          workActors.Add(key);
        }
        else
        {
          outherActors.Add(key);
        }
      }
      // The next loops go through the groups in a fixed order: team, others, column-27, working.
      // Reordering these loops changes the on-screen order.
      for (int i = 0; i<teamActors.Count; i++) {
        int key = teamActors[i];
        Transform child = listActorsHolder.Find("Actor,"+key);
        SetListActor set = child.GetComponent<SetListActor>();
        set.SetInTeamIcon(true);
        set.SetInBuildingIcon(false);
        set.RestMoodFace();
        child.SetSiblingIndex(childIndex);
        childIndex++;
      }
      for (int i = 0; i<outherActors.Count; i++) {
        int key = outherActors[i];
        Transform child = listActorsHolder.Find("Actor,"+key);
        SetListActor set = child.GetComponent<SetListActor>();
        set.SetInTeamIcon(false);
        set.SetInBuildingIcon(false);
        set.RestMoodFace();
        child.SetSiblingIndex(childIndex);
        childIndex++;
      }
      for (int i = 0; i<outActors.Count; i++) {
        int key = outActors[i];
        Transform child = listActorsHolder.Find("Actor,"+key);
        SetListActor set = child.GetComponent<SetListActor>();
        set.SetInTeamIcon(false);
        set.SetInBuildingIcon(false);
        set.RestMoodFace();
        child.SetSiblingIndex(childIndex);
        childIndex++;
      }
      // Only working actors get the building icon.
      for (int i = 0; i<workActors.Count; i++) {
        int key = workActors[i];
        Transform child = listActorsHolder.Find("Actor,"+key);
        SetListActor set = child.GetComponent<SetListActor>();
        set.SetInTeamIcon(false);
        set.SetInBuildingIcon(true);
        set.RestMoodFace();
        child.SetSiblingIndex(childIndex);
        childIndex++;
      }
    }
    else {
      // Enemy rows keep showActors order, and none of them gets the team or building icon.
      for (int i = 0; i<actors.Count; i++) {
        int key = actors[i];
        Transform child = listActorsHolder.Find("Actor,"+key);
        SetListActor set = child.GetComponent<SetListActor>();
        set.SetInTeamIcon(false);
        set.SetInBuildingIcon(false);
        set.RestMoodFace();
        child.SetSiblingIndex(childIndex);
        childIndex++;
      }
    }
    // For enemies the count is the rows shown; for the player it is the result of GetFamily(true,
    // true).
    int count = isEnemy ? showActors.Count : DateFile.instance.GetFamily (true, true).Count;
    // One colour id is chosen when the count exceeds GetMaxFamilySize and another otherwise. For
    // example, a count of 12 with a maximum of 10 shows "12 / 10" in colour 20010.
    familySizeText.text = DateFile.instance.SetColoer ((count > DateFile.instance.GetMaxFamilySize ()) ? 20010 : 20003, count + " / " + DateFile.instance.GetMaxFamilySize ());
  }
  /// <summary>
  /// Refreshes each row's favor text toward the main actor. It reads the ids from row names, so it
  /// follows the current sorted order.
  /// </summary>
  public void UpdateActorListFavor () {
    for (int i=0;i<listActorsHolder.childCount;i++) {
      // The main actor's row is skipped, so his favor text is left as it was.
      if (int.Parse (listActorsHolder.GetChild (i).gameObject.name.Split (',') [1]) != DateFile.instance.MianActorID ()) {
        int favor = DateFile.instance.GetActorFavor (false, DateFile.instance.MianActorID (), int.Parse (listActorsHolder.GetChild (i).gameObject.name.Split (',') [1]), false, false);
        // A favor of -1 shows entry 303 of massageDate in colour 20002 instead of a number.
        listActorsHolder.GetChild (i).GetComponent<SetListActor> ().listActorFavorText.text = (favor != -1) ? (Color5 (favor, true, -1)) : DateFile.instance.SetColoer (20002, DateFile.instance.massageDate [303] [2]);
      }
    }
  }
  /// <summary>
  /// Rebinds each existing row to its own id, taken from its name, without creating or reordering
  /// rows.
  /// </summary>
  public void UpdateActorListFace () {
    for (int i=0;i<listActorsHolder.childCount;i++) {
      listActorsHolder.GetChild (i).GetComponent<SetListActor> ().SetActor (int.Parse (listActorsHolder.GetChild (i).gameObject.name.Split (',') [1]));
    }
  }
  /// <summary>
  /// Destroy is deferred until the end of the frame, so the old rows would still count as children
  /// while new ones are added.
  /// </summary>
  void RemoveActorList () {
    for (int i=0;i<listActorsHolder.childCount;i++) {
      Destroy (listActorsHolder.GetChild (i).gameObject);
    }
    // Detaching at once empties childCount, so the new rows start at index 0 and Find cannot
    // return an old row with the same name.
    listActorsHolder.DetachChildren ();
  }
  /// <summary>
  /// Builds the special-attribute text for actor key. Every line is first built in coloured form. A
  /// value at its neutral level is then replaced by a plain line in colour 10000. Any id in firstId
  /// has its value appended to its coloured line.
  /// </summary>
  void UpdateOtherAttText (int key, Dictionary<int, string> firstId = null) {
    // Field 99 of the enemyBorn game-level entry holds two '|'-separated values. For enemies only,
    // a value of 2 shows the matching up icon and 1 the down icon. Any other value shows neither.
    string[] bigLevel = DateFile.instance.gameLevelDate [DateFile.instance.enemyBorn] [99].Split ('|');
    gameLevelUpIcon [0].SetActive(isEnemy&&int.Parse(bigLevel[0])==2);
    gameLevelUpIcon [1].SetActive (isEnemy && int.Parse (bigLevel [1]) == 2);
    gameLevelDownIcon [0].SetActive (isEnemy && int.Parse (bigLevel [0]) == 1);
    gameLevelDownIcon [1].SetActive (isEnemy && int.Parse (bigLevel [1]) == 1);
    string dit = WindowManage.instance.Dit ();
    // ActorIsInBattle is treated as a flag: zero means not in battle and any other value means in
    // battle.
    bool actorInBattle = DateFile.instance.ActorIsInBattle (key) == 0 ? false:true;
    // haveMoveCost is worked out once here and passed to both move-speed and move-range below.
    bool haveMoveCost = BattleVaule.instance.HaveMoveCost (!isEnemy, actorInBattle, false, false);
    // Negative keys are section headings from SetMassageTitle. Keys -3, -5 and -6 start with a
    // blank line to separate sections. The keys are unique, and the text is built in the order the
    // keys are enumerated.
    Dictionary<int, string> otherString = new Dictionary<int, string> () {
      { -2, WindowManage.instance.SetMassageTitle (8006, 0, 0, 10002)},
      { 1101, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (0, true), DateFile.instance.SetColoer (20005, (((float)BattleVaule.instance.GetMagicSpeed (!isEnemy, key, actorInBattle, 0)) / 100f).ToString ("f2")))},
      { 1102, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (1, true), DateFile.instance.SetColoer (20005, (((float)BattleVaule.instance.GetMagicSpeed (!isEnemy, key, actorInBattle, 1)) / 100f).ToString ("f2")))},
      { 1103, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (2, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 1103, true)) >= 100) ? ((int.Parse (DateFile.instance.GetActorDate (key, 1103, true)) == 100) ? 20003 : 20010) : 20004), int.Parse (DateFile.instance.GetActorDate (key, 1103, true)) + "%"))},
      { 1104, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (3, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 1104, true)) >= 100) ? ((int.Parse (DateFile.instance.GetActorDate (key, 1104, true)) == 100) ? 20003 : 20010) : 20004), int.Parse (DateFile.instance.GetActorDate (key, 1104, true)) + "%"))},
      { 1105, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (4, true), DateFile.instance.SetColoer (20008, (100+int.Parse (DateFile.instance.GetActorDate (key, 1105, true)))+"%"))},
      { -3, "\n" + WindowManage.instance.SetMassageTitle (8006, 0, 1, 10002)},
      { 71, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (20, true), DateFile.instance.SetColoer ((DateFile.instance.AttAttr (key, 0, 0) >0)?20005:20002, "+"+DateFile.instance.AttAttr (key, 0, 0)))},
      { 72, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (21, true), DateFile.instance.SetColoer ((DateFile.instance.AttAttr (key, 1, 0) >0)?20005:20002, "+"+DateFile.instance.AttAttr (key, 1, 0)))},
      { 73, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (22, true), DateFile.instance.SetColoer ((DateFile.instance.AttAttr (key, 2, 0) >0)?20005:20002, "+"+DateFile.instance.AttAttr (key, 2, 0)))},
      { 92, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (5, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 92, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0)) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 92, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0)) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 92, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0))+"%"))},
      { 93, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (6, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 93, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0)) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 93, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0)) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 93, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0))+"%"))},
      { 94, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (7, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 94, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0)) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 94, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0)) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 94, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0))+"%"))},
      { 95, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (8, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 95, true))) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 95, true))) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 95, true)))+"%"))},
      { 96, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (9, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 96, true))) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 96, true))) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 96, true)))+"%"))},
      { 97, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (18, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 97, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (5, 100)-100:0)) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 97, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (5, 100)-100:0)) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 97, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (5, 100)-100:0))+"%"))},
      { 98, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (19, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 98, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (5, 100)-100:0)) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 98, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (5, 100)-100:0)) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 98, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (5, 100)-100:0))+"%"))},
      { -5, "\n" + WindowManage.instance.SetMassageTitle (8006, 0, 3, 10002)},
      { 22, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (15, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 22, true))) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 22, true))) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 22, true)))+"%"))},
      { 23, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (13, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 23, true))) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 23, true))) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 23, true)))+"%"))},
      { 1110, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (14, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 1110, true))) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 1110, true))) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 1110, true)))+"%"))},
      { -6, "\n" + WindowManage.instance.SetMassageTitle (8006, 0, 2, 10002)},
      { 1109, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (16, true), DateFile.instance.SetColoer ((BattleVaule.instance.GetMoveSpeed (!isEnemy, key, actorInBattle, haveMoveCost, 0) >= 100) ? ((BattleVaule.instance.GetMoveSpeed (!isEnemy, key, actorInBattle, haveMoveCost, 0) == 100) ? 20003 : 20004) : 20010, (((float)BattleVaule.instance.GetMoveSpeed (!isEnemy, key, actorInBattle, haveMoveCost, 0)) / 100f).ToString ("f2")))},
      { 1111, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (17, true), DateFile.instance.SetColoer ((BattleVaule.instance.GetMoveRange (!isEnemy, key, actorInBattle, haveMoveCost, 0) >= 10) ? ((BattleVaule.instance.GetMoveRange (!isEnemy, key, actorInBattle, haveMoveCost, 0) == 10) ? 20003 : 20004) : 20010, (((float)BattleVaule.instance.GetMoveRange (!isEnemy, key, actorInBattle, haveMoveCost, 0)) / 10f).ToString ("f2")))},
      { 1107, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (10, true), DateFile.instance.SetColoer (((BattleVaule.instance.GetAttackSpeedPower (!isEnemy, key, actorInBattle)) >= 100) ? ((BattleVaule.instance.GetAttackSpeedPower (!isEnemy, key, actorInBattle) == 100) ? 20003 : 20004) : 20010, (BattleVaule.instance.GetAttackSpeedPower (!isEnemy, key, actorInBattle))+"%"))},
      { 1108, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (11, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 1108, true))) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 1108, true))) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 1108, true)))+"%"))},
      { 1106, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (12, true), DateFile.instance.SetColoer (((int.Parse (DateFile.instance.GetActorDate (key, 1106, true))) >= 100) ? (((int.Parse (DateFile.instance.GetActorDate (key, 1106, true))) == 100) ? 20003 : 20004) : 20010, (int.Parse (DateFile.instance.GetActorDate (key, 1106, true)))+"%"))}
      };
    // Holds the final line for each id; it is filled in the same order as idList.
    Dictionary<int, string> missOtherString = new Dictionary<int, string> ();
    List<int> idList = new List<int> (otherString.Keys);
    // A null firstId gives an empty list, so no id gets the appended form.
    List<int> firstIdList = firstId != null ? new List<int> (firstId.Keys) : new List<int>();
    for (int i = 0; i < idList.Count; i++) {
      int id = idList [i];
      string str = otherString [idList [i]];
      if (!missOtherString.ContainsKey (id)) {
        // Heading ids and ids without a case here keep the coloured line unchanged.
        switch (id){
          case 22:
            if(int.Parse (DateFile.instance.GetActorDate (key, 22, true)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (15, false),"100%"), false);
            }
            break;
          case 23:
            if(int.Parse (DateFile.instance.GetActorDate (key, 23, true)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (13, false),"100%"), false);
            }
            break;
          case 1110:
            if(int.Parse (DateFile.instance.GetActorDate (key, 1110, true)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (14, false),"100%"), false);
            }
            break;
          // For enemies, 92 to 94 add SetGameLevelValue(3, 100) - 100 to the stored value before
          // the check; 97 and 98 use level slot 5. For example, a stored 90 with a return of 110
          // gives 100, which shows the plain "100%" line.
          case 92:
            if((int.Parse (DateFile.instance.GetActorDate (key, 92, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (5, false),"100%"), false);
            }
            break;
          case 93:
          if((int.Parse (DateFile.instance.GetActorDate (key, 93, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (6, false),"100%"), false);
            }
            break;
          case 94:
          if((int.Parse (DateFile.instance.GetActorDate (key, 94, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (3, 100)-100:0)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (7, false),"100%"), false);
            }
            break;
          case 95:
          if(int.Parse (DateFile.instance.GetActorDate (key, 95, true)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (8, false),"100%"), false);
            }
            break;
          case 96:
          if(int.Parse (DateFile.instance.GetActorDate (key, 96, true)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (9, false),"100%"), false);
            }
            break;
          case 97:
          if((int.Parse (DateFile.instance.GetActorDate (key, 97, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (5, 100)-100:0)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (18, false),"100%"), false);
            }
            break;
          case 98:
          if((int.Parse (DateFile.instance.GetActorDate (key, 98, true))+(isEnemy?BattleVaule.instance.SetGameLevelValue (5, 100)-100:0)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (19, false),"100%"), false);
            }
            break;
          case 1103:
            if(int.Parse (DateFile.instance.GetActorDate (key, 1103, true)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (2, false),"100%"), false);
            }
            break;
          case 1104:
            if(int.Parse (DateFile.instance.GetActorDate (key, 1104, true)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (3, false),"100%"), false);
            }
            break;
          // Column 1105 is shown as 100 plus the stored value, so a stored 0 is the neutral 100%.
          // For example, a stored 15 shows "115%".
          case 1105:
            if(int.Parse (DateFile.instance.GetActorDate (key, 1105, true)) == 0){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (4, false),"100%"), false);
            }
            break;
          // Attack speed comes from BattleVaule rather than from a stored column, so it is
          // computed again here with the same arguments as in the dictionary.
          case 1107:
            if((BattleVaule.instance.GetAttackSpeedPower (!isEnemy, key, actorInBattle)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (10, false),"100%"), false);
            }
            break;
          case 1108:
            if(int.Parse (DateFile.instance.GetActorDate (key, 1108, true)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (11, false),"100%"), false);
            }
            break;
          case 1106:
            if(int.Parse (DateFile.instance.GetActorDate (key, 1106, true)) == 100){
              str = DateFile.instance.SetColoer (10000, string.Format ("{0}{1}{2}\n", dit, OtherAttrName (12, false),"100%"), false);
            }
            break;
        }
        // A firstId line starts from the coloured otherString entry, not from str. So the plain
        // neutral form above is not used for these ids.
        if (firstIdList.Contains (id)) {
          // The line break is removed from the coloured line, firstId's text is added on the same
          // line, and a new line break is put at the end.
          missOtherString.Add (id, string.Format ("{0}{1}\n", otherString [id].Replace ("\n",""),firstId[id]));
          continue;
        }
        missOtherString.Add (id, str);
      }
    }
    // Clears the text, then adds the lines in the order of missOtherString's keys.
    otherAttText.text = "";
    List<int> idList2 = new List<int> (missOtherString.Keys);
    for (int i = 0; i < idList2.Count; i++) {
      otherAttText.text += missOtherString [idList2 [i]];
    }
  }
  /// <summary>
  /// Gets the index-th '|'-separated name from massageDate[8006][1]. The index must be within that
  /// list. haveColor wraps the name in colour 10003.
  /// </summary>
  string OtherAttrName (int index, bool haveColor = true) {
    string str;
    if (haveColor) {
      str = DateFile.instance.SetColoer (10003, DateFile.instance.massageDate [8006] [1].Split ('|') [index]);
    } else {
      str = DateFile.instance.massageDate [8006] [1].Split ('|') [index];
    }
    return str;
  }
  /// <summary>
  /// Copies GetActorResources into the text slots one by one. The array must have at least
  /// actorValueText.Length entries.
  /// </summary>
  void UpdateSocialText (int key) {
    int[] actorResources = GetActorResources (key);
    for (int i=0;i<actorValueText.Length;i++) {
      actorValueText [i].text = actorResources [i].ToString ();
    }
  }
  /// <summary>
  /// Refreshes the whole base-attribute panel for key: action buttons, six defence values, then the
  /// other sub-panels. It ends by fixing which injury and samsara toggles can be used.
  /// </summary>
  void UpdateBaseAttr (int key) {
    int inMainGroupType = int.Parse (DateFile.instance.GetActorDate (key, 27, false));
    int actorLevel = int.Parse (DateFile.instance.GetActorDate (key, 11, false));
    if (key != DateFile.instance.MianActorID ()) {
      // Each of the four buttons needs the battle not to have started. Back, set-new-main and talk
      // also need column 27 to be 0, while release needs it to be non-zero. Back and set-new-main
      // both need column 11 above 3.
      actorBackButton.SetActive (isEnemy == false && DateFile.instance.battleStart == false && actorLevel > 3 && DateFile.instance.gameLine >= 10 && DateFile.instance.setNewMianActor == false && inMainGroupType == 0 && DateFile.instance.ActorIsWorking(key) == null);
      setNewMianActorButton.SetActive (DateFile.instance.setNewMianActor && DateFile.instance.battleStart == false && inMainGroupType == 0 && actorLevel > 3);
      releaseActorButton.SetActive (isEnemy == false && DateFile.instance.battleStart == false && inMainGroupType != 0 && DateFile.instance.setNewMianActor==false);
      actorTalkButton.SetActive (isEnemy == false&&int.Parse(DateFile.instance.GetActorDate(key, 8, false))==1 && DateFile.instance.battleStart == false && (cantChanageTeam == false||DateFile.instance.acotrTeamDate.Contains(key)) && (inMainGroupType == 0 && DateFile.instance.setNewMianActor == false)&&DateFile.instance.ActorIsWorking(key) == null);
    } else {
      actorBackButton.SetActive (false);
      setNewMianActorButton.SetActive (false);
      releaseActorButton.SetActive (false);
      actorTalkButton.SetActive (false);
    }

    bool actorInBattle = DateFile.instance.ActorIsInBattle (key) == 0 ? false:true;
    // Index i of this array is passed to GetDeferDefuse, so the order of the fields matters.
    Text[]defers = {defText, mefText, dirText, bloText, relText,eveText};
    for(int i=0;i<defers.Length;i++){
      defers[i].text = BattleVaule.instance.GetDeferDefuse(!isEnemy, key, actorInBattle, i, 0).ToString();
    }
    // The other sub-panels are refreshed in this order after the defence values.
    UpdateMianQi (key, 2);
    UpdateOtherAttText (key);//特殊属性
    UpdateSamsaraActor (key);
    UpdateSocialText (key);
    ChangeHealth (key, 0);
    for(int i=0; i<6; i++) {
      UpdatePoison (key, i);
    }
    // Toggles 3 to 6 follow columns 34 to 37; for example, i = 2 ties toggle 5 to column 36. A
    // toggle can be used only when its column equals 1.
    for (int i=0;i<4;i++) {
      // The condition both sets interactable and tests it. A toggle that has just been disabled
      // while it was on is turned off, and toggle 7 is turned on so some injury view stays
      // selected.
      if (!(actorInjuryToggles [i + 3].interactable = (int.Parse (DateFile.instance.GetActorDate (key, 34 + i, false)) == 1)) && actorInjuryToggles [i + 3].isOn) {
        if (actorInjuryToggles [i + 3].isOn)
            actorInjuryToggles [i + 3].isOn = false;
        actorInjuryToggles [7].isOn = true;
      }
    }
    // The samsara tab can be used only when life-date list 801 has at least one entry.
    if (DateFile.instance.GetLifeDateList (key, 801, false).Count > 0) {
      samsaraToggle.interactable = true;
    } else {
      // If the samsara tab was open, it is switched off and the base-attribute tab is turned on
      // before samsara is disabled.
      if (samsaraToggle.isOn) {
        samsaraToggle.isOn = false;
        actorBaseAttrToggle.isOn = true;
      }
      samsaraToggle.interactable = false;
    }
    // The injury view is refreshed last, after the toggle changes above.
    GetActorInjury (key, injuryTyp);
  }

}
