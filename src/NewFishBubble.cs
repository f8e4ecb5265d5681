/*
 * FloatingTips bubble whose icon MainUI sets to a newly unlocked fish.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewFishBubble : FloatingTips
{
    [SerializeField] Image icon;

    public void SetIcon(Sprite sp)
    {
        icon.sprite = sp;
    }
}
