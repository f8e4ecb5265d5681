/*
 * Defines the saved board model. Each Grid holds a Content with a level and a type, times the
 * auto-opening of packages and computes a plane's boosted earnings. JsonTool wraps a list so
 * JsonUtility can serialize it, Singleton looks up its instance in the scene on first use, and
 * Context holds static flags shared across scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MergeAirCraft
{
    /// <summary>
    /// Empty is 0, the default of a fresh Content, so a new Grid starts empty.
    /// </summary>
    public enum ContentType
    {
        Empty = 0,
        AirCraft = 1,
        Package,
        StorePackage,
        ClickedPackage
    }

    public delegate int[] Check();

    public static class Context
    {
        public static bool RecentlyLoseGame;
        public static bool RecentlyUsePartner;
        public static bool showGetNewCraftState;
        public static int curPlayingChallengeLevel;
    }

    [Serializable]
    public class Content
    {
        public int level;
        public ContentType type;

        public Content()
        {
        }

        public Content(int level, ContentType type)
        {
            this.level = level;
            this.type = type;
        }
    }

    /// <summary>
    /// One board slot. Only content is saved; HideContent and ShowOpenAnima are per session.
    /// </summary>
    [Serializable]
    public class Grid
    {
        public Content content = new Content();
        /// <summary>
        /// Private without SerializeField, so JsonUtility does not save it and the package timer
        /// starts from zero after loading.
        /// </summary>
        float openTime;

        public Grid()
        {
        }

        public Grid(Content content)
        {
            this.content = content;
        }

        public ContentType M_ContentType => content.type;
        public int ContentLevel => content.level;
        public bool IsEmpty => content.type == ContentType.Empty;
        public bool HideContent { get; set; }
        public bool ShowOpenAnima { get; set; }

        public void SetContent(Content content)
        {
            this.content = content;
            // Resetting here gives newly placed content a full auto-open wait.
            openTime = 0;
        }

        /// <summary>
        /// A shown Package or StorePackage opens by itself after the auto-open time.
        /// </summary>
        public void AutoOpen(float deltaTime)
        {
            // Hidden grids, planes and clicked packages never count toward auto-open.
            if (HideContent || (M_ContentType != ContentType.Package && M_ContentType != ContentType.StorePackage))
            {
                return;
            }
            openTime += deltaTime;
            // openTime is not cleared here, so until the content changes this check passes again
            // on every later frame.
            if (openTime > FormulaVariable.instance.PackageAutoOpenTime)
            {
                ShowOpenAnima = true;
                DailyDrop.Instance.ManullyOpenPackage(GridManager.Instance.Grids.IndexOf(this));
                GridManager.Instance.CallGridChange();
            }
        }

        /// <summary>
        /// The level's earning with the Persistent and DoubleTimes buffers: Earn x (1 + both values).
        /// </summary>
        public double PerCraftActualEarnUI()
        {
            var manager = BufferManager.Instance;
            float bonus = manager.GetBuffer(BufferType.Persistent).value + manager.GetBuffer(BufferType.DoubleTimes).value;
            // data is indexed by level - 1: a level 3 plane with buffer values 1 and 0.5 earns
            // data[2].Earn x 2.5.
            return AirCraftSet.instance.data[ContentLevel - 1].Earn * (1 + bonus);
        }
    }

    [Serializable]
    public class Serialization<T>
    {
        public List<T> dataList;
    }

    public static class JsonTool<T>
    {
        public static string SerializeToJson(List<T> list)
        {
            return JsonUtility.ToJson(new Serialization<T> { dataList = list });
        }

        public static Serialization<T> DeserializeFromJson(string json)
        {
            return JsonUtility.FromJson<Serialization<T>>(json);
        }
    }

    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    // While no instance exists, every read searches the scene again, and the
                    // result stays null if the scene holds no T.
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }
    }
}
