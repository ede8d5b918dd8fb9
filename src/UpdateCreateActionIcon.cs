using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// a team action icon that flies from its place to the battler it helps, shows its power there and fades
public class UpdateCreateActionIcon : MonoBehaviour
{
    public Transform target;
    public Image icon;
    public Text power;

    public void Go()
    {
        power.gameObject.SetActive(power.text != "");
        transform.SetParent(target, true);
        transform.DOLocalMove(new Vector3(Random.Range(-50f, 50f), target.GetComponent<RectTransform>().sizeDelta.y / 2f + Random.Range(-50f, 50f), 0f), 0.5f).SetEase(Ease.InBack).OnComplete(delegate
        {
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                graphic.CrossFadeAlpha(0f, 1f, false);
            }
            Destroy(gameObject, 1f);
        });
    }
}
