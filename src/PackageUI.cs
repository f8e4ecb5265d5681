/*
 * Drops this package image from 50 units above an airport seat onto the seat using a DOTween
 * sequence, shakes its scale, then runs the caller's callback and destroys itself. Init starts the
 * whole animation.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PackageUI : MonoBehaviour
{
    [SerializeField] Vector3 end;
    [SerializeField] float speed = 1f;
    [SerializeField] const float duration = 1.2f;
    [SerializeField] Sprite[] packageSkin;
    [SerializeField] Image _image;

    void Start()
    {

    }

    void Update()
    {

    }

    public void Init(int index, Action p, int spId)
    {
        SetSkin(spId);
        // index must be a valid position in AirPort.Instance.Seats.
        Vector3 target = AirPort.Instance.Seats[index].transform.position;
        Vector3 originPos = target + 50 * Vector3.up;
        end = target;
        this.transform.position = originPos;
        Sequence se = DOTween.Sequence();
        se.Append(this.transform.DOMoveY(end.y, duration).SetEase(Ease.InQuad));
        se.Append(this.transform.DOShakeScale(0.2f, 1, 10, 90, true));
        // Runs only after the fall and the shake have both finished, so p is invoked before this
        // object is destroyed.
        se.AppendCallback(() =>
        {
            p();
            Destroy(this.gameObject);
        });
    }

    public void SetSkin(int index)
    {
        // index must lie within packageSkin's bounds.
        _image.sprite = packageSkin[index];
    }
}
