/*
 * Refreshes, once per frame in LateUpdate, the windows touched by the last drop recorded in
 * updateId, then resets it to -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// DropObject 放下物品后记下放下的类型, 下一帧刷新受影响的窗口
public class DropUpdate : MonoBehaviour
{
    public static DropUpdate instance;

    /// <summary>
    /// -1 means nothing is pending. Only one id is held, so a second drop in the same frame
    /// replaces the first.
    /// </summary>
    public int updateId = -1;

    private void Awake()
    {
        instance = this;
    }

    private void LateUpdate()
    {
        if (updateId == -1)
        {
            return;
        }
        int typ = updateId;
        // The id is cleared before refreshing, so an id set during the refresh runs next frame.
        // For example, 3 refreshes the actor's items and equipment, and 203 refreshes nothing.
        updateId = -1;
        if (typ >= 0 && typ <= 11)
        {
            if (typ == 5 || typ == 6)
            {
                ActorMenu.instance.SortActorList();
                ActorMenu.instance.SetActorTeam();
            }
            else
            {
                ActorMenu.instance.UpdateItems(ActorMenu.instance.acotrId, ActorMenu.instance.itemTyp);
                ActorMenu.instance.UpdateEquips(ActorMenu.instance.acotrId, ActorMenu.instance.equipTyp);
            }
        }
        else if (typ >= 101 && typ <= 106)
        {
            MakeSystem.instance.UpdateMakeWindow();
        }
        else if (typ == 201 || typ == 202)
        {
            Warehouse.instance.UpdateActorItems(true, Warehouse.instance.actorItemTyp);
            Warehouse.instance.UpdateActorItems(false, Warehouse.instance.warehouseItemTyp);
        }
    }
}
