// Stand-in for UnityEngine.SceneManagement.LoadSceneMode: replace the open scene, or add to it.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }
}
