/*
 * Drop item that waits 0.1 s, then swings back and forth along local X without end, mirroring its
 * graphic at each turn, and destroys itself after 15 seconds. GiveReward picks one of two
 * drop-package popups with equal odds and destroys the item at once. However it is destroyed,
 * OnDestroy saves a timestamp 60 seconds after the real time.
 */
using DG.Tweening;
using I2.Loc;
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OnlineDropUIPrefab : MonoBehaviour
{
    /// <summary>
    /// Lifetime in seconds, counted from when Start reaches DestorySelf.
    /// </summary>
    public const int exsitTime = 15;
    [SerializeField] float endValue;
    [SerializeField] float duration;
    
    RectTransform skeletonGraphic;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);

        if (skeletonGraphic == null)
        {
            skeletonGraphic = GetComponentInChildren<RectTransform>();
        }
        move();
        DestorySelf();
    }
    

    void move()
    {
        // With -1 loops and Yoyo the tween runs until destruction; each step end flips the X scale
        // so the graphic faces the way it now moves.
        transform.DOLocalMoveX(endValue, duration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear)
        .onStepComplete = () =>
        {
            skeletonGraphic.localScale = new Vector3(-skeletonGraphic.localScale.x, skeletonGraphic.localScale.y, skeletonGraphic.localScale.z);
        };
    }

    void DestorySelf()
    {
        if (gameObject != null)
        {
            Destroy(gameObject, exsitTime);
        }
    }

    public void GiveReward()
    {
        // Range with int arguments excludes the upper bound, so this is 0 or 1, each with half the
        // odds.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            PopUp.PopUpDropPackage(LocalizationManager.GetTermTranslation("info_kuailai5beishouyi"), LocalizationManager.GetTermTranslation("info_5beishouyi"), PackageType.IncreaseEarn);
        }
        else
        {
            string tips = string.Format(LocalizationManager.GetTermTranslation("info_kongtouqianting"), FormulaVariable.instance.OnlineDropRwdCraftAmount);
            PopUp.PopUpDropPackage(LocalizationManager.GetTermTranslation("info_kuailaikongtouqianting"), tips, PackageType.Crafts);
        }
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        // Runs after both the timed and the reward destruction, storing now + 60 s as a string in
        // the save.
        System.DateTime now = TimeValidator.Instance.GetRealTime();
        now = now.AddSeconds(60);
        SaveData.GetOnlineDropTimeStamp = now.ToString();
    }
}
