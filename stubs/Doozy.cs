// Stand-in for the Doozy UI asset: views, popups (shown at once or one queued at a time) and a node graph.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Doozy.Engine.UI
{
    public class UIView : MonoBehaviour
    {
    }

    public class UIPopupContentReferences
    {
        public List<string> Labels = new List<string>();
        public List<UnityAction> Buttons = new List<UnityAction>();

        public void SetLabelsTexts(params string[] labels) => Labels = new List<string>(labels);

        public void SetButtonsCallbacks(params UnityAction[] callbacks) => Buttons = new List<UnityAction>(callbacks);
    }

    public class UIPopup : MonoBehaviour
    {
        public static List<UIPopup> VisiblePopups = new List<UIPopup>();
        static readonly Queue<UIPopup> Queue = new Queue<UIPopup>();
        static UIPopup _queued;

        public UIPopupContentReferences Data = new UIPopupContentReferences();
        public string PopupName;

        static UIPopup()
        {
            EngineLoop.OnReset += () =>
            {
                VisiblePopups.Clear();
                Queue.Clear();
                _queued = null;
            };
        }

        public static UIPopup GetPopup(string popupName)
        {
            var prefab = Resources.Load<GameObject>(popupName);
            // A name with no prefab in Resources gives a bare popup object in this stub, where
            // Doozy looks the name up in its popup database.
            var go = prefab != null ? Instantiate(prefab) : new GameObject(popupName);
            var popup = go.GetComponent<UIPopup>();
            if (popup == null)
            {
                popup = go.AddComponent<UIPopup>();
            }
            popup.Data = new UIPopupContentReferences();
            popup.PopupName = popupName;
            return popup;
        }

        public void Show(bool instantAction = false)
        {
            if (!VisiblePopups.Contains(this))
            {
                VisiblePopups.Add(this);
            }
        }

        public void Hide(bool instantAction = false)
        {
            // The popup is destroyed at once with no hide animation, unlike Doozy, which animates
            // it out first.
            Destroy(gameObject);
            OnDestroy();
        }

        void OnDestroy()
        {
            VisiblePopups.Remove(this);
            if (ReferenceEquals(_queued, this))
            {
                _queued = null;
                ShowNext();
            }
        }

        internal static void Enqueue(UIPopup popup)
        {
            Queue.Enqueue(popup);
            if (_queued == null)
            {
                ShowNext();
            }
        }

        static void ShowNext()
        {
            while (Queue.Count > 0 && _queued == null)
            {
                _queued = Queue.Dequeue();
            }
            if (_queued != null)
            {
                _queued.Show();
            }
        }
    }

    public static class UIPopupManager
    {
        public static void ShowPopup(UIPopup popup, bool addToPopupQueue, bool instantAction)
        {
            if (addToPopupQueue)
            {
                UIPopup.Enqueue(popup);
            }
            else
            {
                popup.Show(instantAction);
            }
        }
    }
}

namespace Doozy.Engine.Nody
{
    public class GraphController : MonoBehaviour
    {
        public bool Initialized { get; private set; }
        public string ActiveNodeName { get; private set; }

        void Start() => Initialized = true;

        public void GoToNodeByName(string nodeName) => ActiveNodeName = nodeName;
    }
}
