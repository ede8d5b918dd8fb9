// Stand-in for UnityEngine.U2D: only named by a using; nothing of it is called.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }
}
