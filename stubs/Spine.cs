// Stand-in for the Spine animation runtime: only the namespace the game imports.
namespace Spine.Unity
{
    public class SkeletonGraphic
    {
    }
}
