// Stand-in for DOTween Pro's DOTweenAnimation: a component whose tween the scene would have set up. With no scene,
// it holds no tween, so the DO... calls on it (ShortcutExtensions) find nothing to play.
namespace DG.Tweening
{
    public class DOTweenAnimation : UnityEngine.MonoBehaviour { }
}
