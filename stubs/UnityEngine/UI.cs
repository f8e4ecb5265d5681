// Stand-in for Unity's engine UI and event namespaces (UnityEngine.UI, .EventSystems, .Events): plain C#, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class GraphicRaycaster : Behaviour
    {
        public void Raycast(EventSystems.PointerEventData eventData, List<EventSystems.RaycastResult> resultAppendList) { }
    }

    // Places the active children of its transform in rows of constraintCount, left to right and top to
    // bottom: the first row at y = 0, the columns centred on x = 0.
    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public int constraintCount = 2;

        internal void Layout()
        {
            if (!enabled)
            {
                return;
            }
            int n = Math.Max(1, constraintCount), i = 0;
            foreach (var k in transform.kids.Where(k => k.gameObject.activeSelf))
            {
                k.localPosition = new Vector3((i % n - (n - 1) / 2f) * (cellSize.x + spacing.x), -(i / n) * (cellSize.y + spacing.y), k.localPosition.z);
                i++;
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        static EventSystem current_;

        public static EventSystem current
        {
            get => current_ ??= new EventSystem();
            set => current_ = value;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
