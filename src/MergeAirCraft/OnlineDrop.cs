/*
 * Runs a wall-clock timer for an online reward package. When the validated current time passes the
 * stored due time and the player's highest level meets a threshold, it schedules the next due
 * time, shows the package prefab and saves the new time. DropPackage grants the reward: either a
 * 60-second double buffer or several boxes. Boxes that find no free cell are counted in
 * DropCompensateTimes for DailyDrop to drain later. LoadDrop must run before UpdateDrop.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MergeAirCraft
{
    public class OnlineDrop : MonoBehaviour
    {
        public static OnlineDrop Instance;
        /// <summary>
        /// Stored as DateTime.ToString text and parsed back with Convert.ToDateTime, both using the
        /// current culture.
        /// </summary>
        private string dueTime;
        int onlineDropInterval;
        [SerializeField] private GameObject OnlineDropRwd_prefab;
        [SerializeField] private Transform parent;
        public GameObject OnlinePackageInScene;


        private void Awake()
        {
            Instance = this;

        }

        public void LoadDrop()
        {
            dueTime = SaveData.GetOnlineDropTimeStamp;
            onlineDropInterval = RemoteSettingHandler.GetRemoteSettingINT(RemoteSettingHandler.DailyDropInterval, FormulaVariable.instance.DailyDropInterval_remoteSetting);

        }
        public void DropPackage(PackageType _type)
        {
            // The earnings package grants a 60-second DoubleTimes buffer instead of boxes.
            if (_type == PackageType.IncreaseEarn)
            {
                BufferManager.Instance.AddBuffer(BufferType.DoubleTimes, 0, new TimeSpan(0, 0, 60).TotalSeconds);
            }
            else
            {
                int aircraftLv = AirCraftSet.instance.GetInfo(SaveData.PlayerData.CurPlayerMaxLevel).RewardCraftLevel;
                for (int i = 0; i < FormulaVariable.instance.OnlineDropRwdCraftAmount; i++)
                {
                    if (!GridManager.Instance.HasEmptySeat())
                    {
                        SaveData.DropCompensateTimes++;
                    }
                    else
                    {
                        GridManager.Instance.DropBox(
                            new Content
                            {
                                level = aircraftLv,
                                type = ContentType.Package
                            }, 0);
                    }

                }
            }
        }
        public void UpdateDrop(float _deltaTime)
        {
            checkOnlineDrop();
        }
        void checkOnlineDrop()
        {
            // A positive tick difference means the current time is strictly past the due time. The
            // next due time counts from now, so a long absence yields one package, not one per
            // missed interval.
            if (TimeValidator.Instance.GetRealTime().Ticks - Convert.ToDateTime(dueTime).Ticks > 0 && SaveData.PlayerData.CurPlayerMaxLevel >= FormulaVariable.instance.OnlineDropThreshold)
            {
                dueTime = TimeValidator.Instance.GetRealTime().AddSeconds(onlineDropInterval).ToString();
                GenPackage();
                SaveData.GetOnlineDropTimeStamp = dueTime;
            }
        }

        /// <summary>
        /// Destroys any package still shown before creating the new one, so OnlinePackageInScene
        /// tracks at most one instance.
        /// </summary>
        public void GenPackage()
        {
            if(OnlinePackageInScene != null){
                DestroyImmediate(OnlinePackageInScene);
            }
            var go = Instantiate(OnlineDropRwd_prefab, parent);
            OnlinePackageInScene = go;
        }

    }
}
