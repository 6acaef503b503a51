// Stand-in for Unity's UnityEngine.Resources (nothing to unload: the operation is finished at once).
namespace UnityEngine
{
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }
}
