using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace MergeAirCraft
{
    public class Store : MonoBehaviour
    {
        public static Store Instance;
        public readonly List<AirCraftInfo> Goods = new List<AirCraftInfo>();

        private void Awake()
        {
            Instance = this;
            Refresh();
        }

        /// <summary>
        /// The aircraft on sale: every level the player has unlocked.
        /// </summary>
        public void Refresh()
        {
            Goods.Clear();
            Goods.AddRange(AirCraftSet.instance.data.FindAll(x => x.Unlocked));
        }

        /// <summary>
        /// Pays the level's price and places the aircraft, or tips when coins or a seat are lacking.
        /// </summary>
        public void Buy(int level)
        {
            var price = AirCraftSet.instance.GetInfo(level).Price;
            if (SaveData.PlayerData.Coins < price)
            {
                PopUp.PopUpTips(LocalizationManager.GetTermTranslation("tips_notEnoughCoins"));
            }
            else if (!GridManager.Instance.HasEmptySeat())
            {
                PopUp.PopUpTips(LocalizationManager.GetTermTranslation("tips_noEmptySeat"));
            }
            else
            {
                SaveData.PlayerData.Coins -= price;
                GridManager.Instance.Place(new Content(level, ContentType.AirCraft));
                PlayerAssetsUI.Instance.RefreshAsset();
            }
        }
    }
}
