/*
 * Creates YouTube manager instances, which are disposable.
 */
namespace Elnenor.MAM.YouTube
{
    public interface IYouTubeManagerFactory
    {
        IYouTubeManager Create();
    }
}
