/*
 * Owns the list of cells that make up the merge board, persists it as JSON in PlayerPrefs, and
 * applies player moves. Input code hands in requests by assigning the checkCombineOrSwap,
 * deleteGrid or openPackage delegates. Update_Grid runs each pending request once, clears it, and
 * raises OnGridChange, which after LoadData also saves the board. A move resolves into a merge, a
 * swap or nothing. A merge that sets a new highest level updates player progress, UI and store,
 * and adds a cell until the board holds 12. LoadData must run before any member that reads the
 * grids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MergeAirCraft
{
    public class GridManager : MonoBehaviour
    {
        public static GridManager Instance;

        /// <summary>
        /// LoadGrids uses this when nothing is saved under GridsData; it describes a board of two
        /// cells.
        /// </summary>
        private const string DefaultGridContent = "{\"dataList\":[{\"content\":{\"level\":1,\"type\":1}},{\"content\":{\"level\":1,\"type\":1}}]}";
        public Check checkCombineOrSwap;
        public Func<int> deleteGrid;
        public Func<int> openPackage;
        /// <summary>
        /// Upper limit on board size; Combine adds cells only while Grids.Count is below it.
        /// </summary>
        private const int gridAmount = 12;
        private readonly bool lastTimeExitMainMenu;

        private List<Grid> grids;

        /// <summary>
        /// Raised after every merge with the target index and the level before merging.
        /// </summary>
        public Action<int, int> OnCombine;
        public event Action OnGridChange;
        public event Action OnGetHigherLevelRefershUI;
        public event Action OnGetHigherLevelUpdateData;

        internal void RemoveAllListener()
        {
        }

        public List<Grid> Grids
        {
            get => grids;
            set => grids = value;
        }

        private void Awake() => Instance = this;

        /// <summary>
        /// Subscribing SaveGrids here means every OnGridChange raised from now on writes the board
        /// to PlayerPrefs.
        /// </summary>
        public void LoadData()
        {
            Grids = LoadGrids();
            OnGridChange += SaveGrids;
        }

        /// <summary>
        /// Each request delegate is invoked once and then nulled, so a request is handled on the
        /// next Update_Grid and never repeated. Afterwards every cell advances its AutoOpen timer
        /// by _t.
        /// </summary>
        public void Update_Grid(float _t)
        {
            if (checkCombineOrSwap != null)
            {
                var res = checkCombineOrSwap();
                // The delegate returns the dragged cell index first and the drop target second;
                // Check treats a negative index as no move.
                int handledIndex = res[0];
                int insertIndex = res[1];
                checkCombineOrSwap = null;
                Check(handledIndex, insertIndex);
                OnGridChange?.Invoke();
            }

            if (deleteGrid != null)
            {
                int index = deleteGrid();
                deleteGrid = null;
                Delete(index);
                OnGridChange?.Invoke();
            }

            if (openPackage != null)
            {
                int selectedIndex = openPackage();
                openPackage = null;
                DailyDrop.Instance.ManullyOpenPackage(selectedIndex);
                OnGridChange?.Invoke();
            }

            foreach (Grid grid in Grids) grid.AutoOpen(_t);
        }

        public void CallGridChange() => OnGridChange?.Invoke();

        /// <summary>
        /// Fills the first empty cell in list order and saves at once. Returns that index, or -1
        /// with no change when every cell is occupied.
        /// </summary>
        public int Place(Content _content)
        {
            int index = -1;
            if (Grids.Exists(x => x.IsEmpty))
            {
                Grid grid = Grids.Find(x => x.IsEmpty);
                grid.SetContent(_content);
                index = Grids.IndexOf(grid);
                Grids[index].ShowOpenAnima = true;
                OnGridChange?.Invoke();
            }

            return index;
        }

        /// <summary>
        /// Works like Place, except the content stays hidden until AirPort's drop animation at
        /// spawn point spId calls back. OnGridChange, and with it the save, fires only at that
        /// point. The cell is already occupied in the meantime, so later searches skip it.
        /// </summary>
        public int DropBox(Content _content, int spId, bool manullyOpen = false)
        {
            int index = -1;
            if (Grids.Exists(x => x.IsEmpty))
            {
                var empty = Grids.Find(x => x.IsEmpty);
                index = Grids.IndexOf(empty);
                empty.SetContent(_content);
                empty.HideContent = true;
                Singleton<AirPort>.Instance.DropPackage(index, () =>
                {
                    empty.HideContent = false;
                    OnGridChange?.Invoke();
                }, spId);
            }

            return index;
        }

        /// <summary>
        /// Tests M_ContentType rather than IsEmpty and reads the grids field directly, so LoadData
        /// must have run.
        /// </summary>
        public bool HasEmptySeat()
        {
            bool hasEmpty = false;
            foreach (var grid in grids)
            {
                if (grid.M_ContentType == ContentType.Empty)
                {
                    hasEmpty = true;
                    break;
                }
            }
            return hasEmpty;
        }


        /// <summary>
        /// Merging is allowed only when both cells are below level 50; two level-50 aircraft are
        /// swapped instead.
        /// </summary>
        private bool BothLess50Lv(int selectGridIndex, int handleGridIndex)
        {
            return Grids[selectGridIndex].ContentLevel < 50 && Grids[handleGridIndex].ContentLevel < 50;
        }

        /// <summary>
        /// Resolves a drag from handledIndex onto selectGridIndex. If both are occupied and the
        /// target is an aircraft, equal levels under 50 merge, so 7 onto 7 gives an 8, while 7 onto
        /// 8 swaps. An occupied target that is not an aircraft leaves both cells alone. An empty
        /// target receives the dragged cell by swap, and dragging an empty cell does nothing.
        /// </summary>
        private void Check(int handledIndex, int selectGridIndex)
        {
            if (handledIndex < 0 || selectGridIndex < 0)
            {
                return;
            }
            if (!Grids[handledIndex].IsEmpty && !Grids[selectGridIndex].IsEmpty)
            {
                if (Grids[selectGridIndex].M_ContentType == ContentType.AirCraft)
                {
                    if (Grids[handledIndex].ContentLevel == Grids[selectGridIndex].ContentLevel && BothLess50Lv(selectGridIndex, handledIndex))
                    {
                        CombineEffect.Instance.ReleaseLastestRefresh();
                        Combine(handledIndex, selectGridIndex);
                        return;
                    }
                    else
                    {
                        Swap(handledIndex, selectGridIndex);
                        return;
                    }
                }
            }
            else if (!Grids[handledIndex].IsEmpty && Grids[selectGridIndex].IsEmpty)
            {
                Swap(handledIndex, selectGridIndex);
            }
        }

        /// <summary>
        /// Only tells the drag code whether the drop would be refused: false just when both cells
        /// are occupied and the target is not an aircraft. Levels are not compared and indices are
        /// not range-checked.
        /// </summary>
        public void Check(int handledIndex, int selectGridIndex, out bool changeSuccess)  //  专场拖动时确认是否是无效拖动
        {
            if (!Grids[handledIndex].IsEmpty && !Grids[selectGridIndex].IsEmpty)
            {
                if (Grids[selectGridIndex].M_ContentType == ContentType.AirCraft)
                {
                    changeSuccess = true;  //  交换
                    return;
                }
                else
                {
                    changeSuccess = false;  //  无效拖动
                    return;
                }
            }
            changeSuccess = true;
        }

        /// <summary>
        /// The dragged cell is emptied and the target becomes an aircraft one level up, hidden
        /// until CombineEffect signals the end of its animation. The callback is assigned, not
        /// added, so it replaces any earlier pending one.
        /// </summary>
        private void Combine(int handledIndex, int selectedIndex)
        {
            int level = Grids[handledIndex].ContentLevel;
            Grids[handledIndex].SetContent(new Content { level = 0, type = ContentType.Empty });
            var select = Grids[selectedIndex];
            select.SetContent(new Content { level = level + 1, type = ContentType.AirCraft });
            select.HideContent = true;
            CombineEffect.Instance.CombineAnimaEnd = () =>
            {
                select.HideContent = false;
                OnGridChange?.Invoke();
            };


            // A new highest level sets the in-use aircraft index, which is zero-based and hence
            // one less. It also unlocks the craft, refreshes data and then UI, and blocks UI
            // clicks.
            SaveData.CombinedCraftLevel = level + 1;
            if (SaveData.CombinedCraftLevel > SaveData.PlayerData.CurPlayerMaxLevel)
            {
                SaveData.PlayerData.CurPlayerMaxLevel = SaveData.CombinedCraftLevel;
                if (SaveData.PlayerData.CurPlayerMaxLevel == 5){
                    PlatformFunction.RequestReview();
                }
                SaveData.PlayerData.CurUsingAirCraftIndex = SaveData.PlayerData.CurPlayerMaxLevel - 1;
                SaveData.UnlockNewAirCraft(SaveData.CombinedCraftLevel.ToString());
                EventPush.PushEventWithLabel("PlayerLv", SaveData.CombinedCraftLevel.ToString());

                AirCraftSet.instance.AssignAllInfo(SaveData.PlayerData.CurPlayerMaxLevel);
                OnGetHigherLevelUpdateData?.Invoke();
                OnGetHigherLevelRefershUI?.Invoke();
                MainUI.Instance.BlockUIClick(true);

                // From the showUnlockNewCar level onward the unlock popup is queued; below it only
                // the in-use craft display changes.
                if(SaveData.PlayerData.CurPlayerMaxLevel >= FormulaVariable.instance.showUnlockNewCar) {
                    Context.showGetNewCraftState = true;
                    MainUI.Instance.EnquePopUnlock(SaveData.PlayerData.CurPlayerMaxLevel - 1);
                }
                else {
                    MainUI.Instance.SetCurUsingCraftUI(SaveData.PlayerData.CurPlayerMaxLevel - 1);
                }
                Store.Instance.Refresh();

                // One cell is added per new highest level, so the board grows from its saved size
                // to at most 12.
                if (Grids.Count < gridAmount)
                    AddNewGrid();
                else
                    Debug.Log("车位已到达上限");
            }
            // Runs for every merge, whether or not it set a new record.
            OnCombine?.Invoke(selectedIndex, level);
            Tutorials.Instance.OnCombineCheckTut();
        }

        /// <summary>
        /// Swaps the Grid objects themselves, so each cell's whole state moves to the other index,
        /// not just its content.
        /// </summary>
        private void Swap(int indexA, int indexB)
        {
            var temp = Grids[indexA];
            Grids[indexA] = Grids[indexB];
            Grids[indexB] = temp;
        }

        private void Delete(int index)
        {
            Grids[index].SetContent(new Content { level = 0, type = ContentType.Empty });
        }

        private void AddNewGrid()
        {
            Grids.Add(new Grid(new Content(0, ContentType.Empty)));
        }


        /// <summary>
        /// Returns early when the list has not been loaded yet.
        /// </summary>
        public void SaveGrids()
        {
            if (grids == null)
                return;
            var data = JsonTool<Grid>.SerializeToJson(Grids);
            PlayerPrefs.SetString("GridsData", data);
        }

        private List<Grid> LoadGrids()
        {

            // A previously saved board takes precedence over the default; its entries are copied
            // into a new list.
            var data = JsonTool<Grid>.DeserializeFromJson(PlayerPrefs.GetString("GridsData", DefaultGridContent));
            List<Grid> list = new List<Grid>();
            for (int i = 0; i < data.dataList.Count; i++)
            {
                list.Add(data.dataList[i]);
            }
            return list;
        }

        /// <summary>
        /// Returns, in ascending index order, every aircraft cell at the given level; packages at
        /// that level are excluded.
        /// </summary>
        public int[] GetSameLevelsIndex(int handleLv)
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < Grids.Count; i++)
            {
                if (Grids[i].ContentLevel == handleLv && Grids[i].M_ContentType == ContentType.AirCraft)
                {
                    indices.Add(i);
                }
            }
            return indices.ToArray();
        }
    }
}
