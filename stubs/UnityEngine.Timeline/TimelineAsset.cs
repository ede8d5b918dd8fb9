// Stand-in for UnityEngine.Timeline: only named by a using; nothing of it is called.
namespace UnityEngine.Timeline
{
    public class TimelineAsset : Object { }
}
