// Stand-in for UnityEngine.EventSystems: the scripts only import the namespace (ClickUE).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
}
