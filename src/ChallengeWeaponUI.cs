/*
 * Shows the challenge lobby. Start subscribes to the ChallengeWeapon slot events, paints both
 * slots, records the level being played in Context and fills the level name and localized tips.
 * Each slot's reroll button plays a reward video and asks ChallengeWeapon for a new weapon only
 * when the video reports it finished, which then repaints the slot through the subscribed refresh.
 * Locked slots show a mask and hide their ad button, and OnDestroy removes the subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeWeaponUI : MonoBehaviour
{
    [SerializeField] Image leftSlotContent;
    [SerializeField] Image rightSlotContent;

    [SerializeField] Text curPlayingLevelInfo;
    [SerializeField] Text unlockText1;
    [SerializeField] Text unlockText2;
    [SerializeField] Text passLevelTips;

    [SerializeField] Text weapon1name;

    [SerializeField] Text weapon2name;

    [SerializeField] GameObject mask1;
    [SerializeField] GameObject mask2;
    
    [SerializeField] GameObject adButton1;
    [SerializeField] GameObject adButton2;

    void Awake()
    {
       
    }

    void Start()
    {
        GameLoops.Instance.challengeWeapon.LeftSlotUIRefesh += RefreshLeftSlot;
        GameLoops.Instance.challengeWeapon.rightSlotUIRefesh += RefreshRightSlot;
        RefreshLeftSlot(GameLoops.Instance.challengeWeapon.LeftSlot.GetWeapon());
        RefreshRightSlot(GameLoops.Instance.challengeWeapon.RightSlot.GetWeapon());
        // The resolved level index is used both for the shared context and to look up the level
        // name and recommended weapon.
        int curLevel = DailyChallenge.PlayingSpecialLevelIndex();
        MergeAirCraft.Context.curPlayingChallengeLevel = curLevel;
        curPlayingLevelInfo.text = KitController.Instance.specialLevels[curLevel].levelName;
        unlockText1.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("tips_unlockSlot"),
            FormulaVariable.instance.LeftWeaponSlotUnlockLv);
        unlockText2.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("tips_unlockSlot"),
            FormulaVariable.instance.RightWeaponSlotUnlockLv);
        string recWp = KitController.Instance.specialLevels[curLevel].RecommendWeapon;
        passLevelTips.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("label_passChallengeTips"),
            recWp);
        // Mask and ad button are opposites per slot: an UnlockedSlots value of 1 shows the button,
        // any other value shows the mask.
        mask2.SetActive(SaveData.PlayerData.UnlockedSlots2 != 1);
        adButton2.SetActive(SaveData.PlayerData.UnlockedSlots2 == 1);
        mask1.SetActive(SaveData.PlayerData.UnlockedSlots1 != 1);
        adButton1.SetActive(SaveData.PlayerData.UnlockedSlots1 == 1);
        
    }

    public void OnClickStart()
    {
        SaveData.EnteredButton(SaveData.ChallengeButton);
        SceneTransition.Instance.TransformTo("GameScene");
    }

    public void OnClickLeft()
    {
        // When no reward video is available, a localized tip is shown and the weapon stays.
        if (Mediation.IsRewardVideoVisible())
        {
            Mediation.ShowRewardVideo(changeLeft, null);
        }
        else
        {
            PopUp.PopUpTips(I2.Loc.LocalizationManager.GetTermTranslation("tips_AdNotPrepared"));
        }
    }

    public void OnClickRight()
    {
        if (Mediation.IsRewardVideoVisible())
        {
            Mediation.ShowRewardVideo(changeRight, null);
        }
        else
        {
            PopUp.PopUpTips(I2.Loc.LocalizationManager.GetTermTranslation("tips_AdNotPrepared"));
        }
    }
    
    void changeLeft(bool finish)
    {
        // finish false means the video was not completed, so no reroll is granted.
        if(!finish) return;
        GameLoops.Instance.challengeWeapon.ChangeLeftWeapon();
    }

    void changeRight(bool finish)
    {
        if(!finish) return;
        GameLoops.Instance.challengeWeapon.ChangeRightWeapon();
    }

    void RefreshLeftSlot(WeaponInfo weapon)
    {
        // A null weapon makes the icon transparent and blanks the name rather than disabling the
        // Image.
        if (weapon == null)
        {
            leftSlotContent.color = Color.clear;
            weapon1name.text = "";
        }
        else
        {
            leftSlotContent.color = Color.white;
            leftSlotContent.sprite = weapon.Icon;
            weapon1name.text = weapon.ShowName();
        }
    }

    void RefreshRightSlot(WeaponInfo weapon)
    {
        if (weapon == null)
        {
            rightSlotContent.color = Color.clear;
            weapon2name.text = "";
        }
        else
        {
            rightSlotContent.color = Color.white;
            rightSlotContent.sprite = weapon.Icon;
            weapon2name.text = weapon.ShowName();
        }
    }

    private void OnDestroy()
    {
        GameLoops.Instance.challengeWeapon.LeftSlotUIRefesh -= RefreshLeftSlot;
        GameLoops.Instance.challengeWeapon.rightSlotUIRefesh -= RefreshRightSlot;
    }
}
