using System.Collections;
using UnityEngine;

public partial class ActorMenu : MonoBehaviour
{
    // after a battle changed an actor's items (worn, broken, used): the menu, if it shows that actor, shows them again
    public void InitItemDynamicData(int key, bool isEnemy, float waitTime)
    {
        IEnumerator UpdateAfter()
        {
            yield return new WaitForSeconds(waitTime);
            if (this.actorMenu.activeSelf && this.acotrId == key && this.isEnemy == isEnemy)
            {
                this.UpdateItems(key, this.itemTyp);
                this.UpdateEquips(key, this.equipTyp);
            }
        }
        base.StartCoroutine(UpdateAfter());
    }
}
