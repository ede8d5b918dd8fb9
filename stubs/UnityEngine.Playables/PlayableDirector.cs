// Stand-in for UnityEngine.Playables: only named by a using; nothing of it is called.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour { }
}
