// Stand-in for DOTween's inner namespaces, only named by usings in the game's files.
namespace DG.Tweening.Core { internal static class Named { } }
namespace DG.Tweening.Plugins { internal static class Named { } }
namespace DG.Tweening.Plugins.Core { internal static class Named { } }
namespace DG.Tweening.Plugins.Options { internal static class Named { } }
