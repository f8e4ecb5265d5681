using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MergeAirCraft
{
    public class FlyTextContainer : MonoBehaviour
    {
        public static FlyTextContainer Instance;
        [SerializeField] FlyText flyTextPrefab;
        private void Awake() { Instance = this; }
        public FlyText GenFlyTextObject() => Instantiate(flyTextPrefab, transform);
    }

    /// <summary>
    /// "+coins" over a seat: floats up one unit in a second and goes.
    /// </summary>
    public class FlyText : MonoBehaviour
    {
        [SerializeField] Text text;

        public void Init(string coinNum)
        {
            text.text = "+" + coinNum;
            transform.DOMoveY(transform.position.y + 1, 1f).OnComplete(() => Destroy(gameObject));
        }
    }
}
