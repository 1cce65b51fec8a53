// Stand-in for the engine's UnityEngine.EventSystems: pointer handler interfaces and an event system whose raycasts find no UI.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public EventSystem eventSystem;
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    public struct RaycastResult { }

    // Needs no scene object: nothing is drawn, so no UI lies under any point.
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
    }
}
