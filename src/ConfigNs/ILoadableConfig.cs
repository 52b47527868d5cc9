/*
 * Config that runs its own setup after being loaded.
 */
namespace FrameworkNs.ConfigNs
{
    public interface ILoadableConfig
    {
        void OnLoad();
    }
}
