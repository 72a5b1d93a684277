// Stand-in for the UnityEngine.EventSystems namespace, which the game only imports.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
