/*
 * Draws the hangar. Each AirCraftSeatUI rebuilds its visual from a Grid, AirCraftUI shows and
 * fades a plane's icon, AirCraftFollowFinger keeps the held plane at the pointer, and
 * CombineEffect times a merge effect before running a one-shot callback and the unlock popup.
 * Recycle animates while AirPort.HandleAirCraftIndex is not -1, and StopFollow sets it back to -1.
 * PlayerAssetsUI rewrites the coin and gem texts every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MergeAirCraft
{
    /// <summary>
    /// One hangar seat: draws its grid's content (nothing while hidden) and its ring, effect and
    /// coin effect.
    /// </summary>
    public class AirCraftSeatUI : MonoBehaviour
    {
        [SerializeField] AirCraftUI craft;
        [SerializeField] GameObject[] boxes;
        [SerializeField] BoxAnima boxAnima;
        [SerializeField] GameObject ring;
        [SerializeField] GameObject effect;
        [SerializeField] ParticleSystem coinEffect;
        /// <summary>
        /// The one visual instantiated in this seat. SeatIn overwrites it without destroying it, so
        /// RemoveOld has to run first or the old visual stays in the seat.
        /// </summary>
        GameObject shown;

        public ContentType Type { get; set; }
        public bool IsEmpty { get; set; }
        public int IndexInList { get; private set; }
        public int Level { get; set; }

        public AirCraftUI GetCraftInSeat()
        {
            // Uses Unity's object check, so a destroyed visual counts as absent and gives null.
            return shown ? shown.GetComponent<AirCraftUI>() : null;
        }

        public void HideRing() => ring.SetActive(false);
        public void ShowRing() => ring.SetActive(true);
        public void ShowEffect(bool show) => effect.SetActive(show);
        public void PlayCoinEffect() => coinEffect.Play();

        public void RemoveOld()
        {
            if (shown)
            {
                // Deactivating first hides it this frame, since Destroy takes effect only at the
                // end of the frame.
                shown.SetActive(false);
                Destroy(shown);
                shown = null;
            }
        }

        public void SeatIn(Grid grid, int index)
        {
            IndexInList = index;
            Type = grid.M_ContentType;
            Level = grid.ContentLevel;
            IsEmpty = grid.IsEmpty;
            // Type, level and index are copied even for empty or hidden grids, so seat logic sees
            // the grid's data while nothing is drawn.
            if (grid.IsEmpty || grid.HideContent)
            {
                return;
            }
            if (grid.ShowOpenAnima)
            {
                // Cleared on use so the opening animation plays once per request; the clone
                // destroys itself after 2 seconds.
                grid.ShowOpenAnima = false;
                Destroy(Instantiate(boxAnima, transform).gameObject, 2f);
            }
            if (Type == ContentType.AirCraft)
            {
                var ui = Instantiate(craft, transform);
                ui.Show(Level);
                shown = ui.gameObject;
            }
            else
            {
                // Boxes are indexed from Package: Package uses 0, StorePackage 1 and
                // ClickedPackage 2.
                shown = Instantiate(boxes[(int)Type - (int)ContentType.Package], transform);
            }
        }
    }

    public class AirCraftUI : MonoBehaviour
    {
        [SerializeField] Image image;

        /// <summary>
        /// Icons are stored at level - 1, so level 1 uses data[0].
        /// </summary>
        public void Show(int level) => image.sprite = AirCraftSet.instance.data[level - 1].Icon;

        /// <summary>
        /// The visual goes at once; the next grid refresh draws the seat anew.
        /// </summary>
        public void Changed() => gameObject.SetActive(false);
        public void RecoverOpacity() => SetAlpha(1f);
        public void Transparentize() => SetAlpha(0.5f);

        void SetAlpha(float a)
        {
            var c = image.color;
            c.a = a;
            image.color = c;
        }
    }

    /// <summary>
    /// The plane held by the pointer during a drag.
    /// </summary>
    public class AirCraftFollowFinger : MonoBehaviour
    {
        public static AirCraftFollowFinger Instance;
        [SerializeField] Image held;

        private void Awake() { Instance = this; }

        void Update()
        {
            var p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // z is forced to 0 so the image sits on the scene's plane rather than at the camera's
            // depth.
            held.transform.position = new Vector3(p.x, p.y, 0);
        }

        public void StartFollow(AirCraftSeatUI seat)
        {
            held.sprite = AirCraftSet.instance.data[seat.Level - 1].Icon;
            held.gameObject.SetActive(true);
        }

        public void StopFollow()
        {
            held.gameObject.SetActive(false);
            // Clearing the held index stops Recycle from setting its animator speed to 1 on later
            // frames.
            AirPort.HandleAirCraftIndex = -1;
        }
    }

    /// <summary>
    /// Plays the merge at the target seat; at its end the merged plane is shown (CombineAnimaEnd,
    /// once) and the next unlock popup may open.
    /// </summary>
    public class CombineEffect : MonoBehaviour
    {
        public static CombineEffect Instance;
        public Action CombineAnimaEnd;
        [SerializeField] ParticleSystem merge;
        [SerializeField] float duration = 0.5f;
        float left;
        bool running;

        private void Awake() { Instance = this; }

        void Start() => GridManager.Instance.OnCombine += Play;

        /// <summary>
        /// Unsubscribes so the grid no longer calls Play on this destroyed object.
        /// </summary>
        void OnDestroy() => GridManager.Instance.OnCombine -= Play;

        void Play(int index, int level)
        {
            merge.transform.position = AirPort.Instance.Seats[index].transform.position;
            merge.Play();
            // A merge that arrives while one is running restarts the countdown, so both share a
            // single end.
            left = duration;
            running = true;
        }

        void Update()
        {
            // The countdown drops only while running; once it reaches zero or below, the merge
            // ends.
            if (running && (left -= Time.deltaTime) <= 0)
            {
                ReleaseLastestRefresh();
            }
        }

        /// <summary>
        /// Ends a running merge at once; nothing when none runs.
        /// </summary>
        public void ReleaseLastestRefresh()
        {
            if (!running)
            {
                return;
            }
            running = false;
            merge.Stop();
            // The callback is cleared before it runs, so it fires at most once per assignment, and
            // a handler set during it is kept for the next merge.
            var end = CombineAnimaEnd;
            CombineAnimaEnd = null;
            end();
            MainUI.Instance.PopOutUnlock();
        }
    }

    /// <summary>
    /// The bin plays while a plane is held.
    /// </summary>
    public class Recycle : MonoBehaviour
    {
        [SerializeField] Animator anima;

        void Update()
        {
            if (AirPort.HandleAirCraftIndex != -1)
            {
                // Only starts the animation; nothing here stops it, and StopAnima sets the speed
                // back to 0.
                anima.speed = 1;
            }
        }

        public void StopAnima() => anima.speed = 0;
    }

    public class PlayerAssetsUI : MonoBehaviour
    {
        public static PlayerAssetsUI Instance;
        [SerializeField] Text coins;
        [SerializeField] Text gems;

        private void Awake() { Instance = this; }

        void Update() => RefreshAsset();

        public void RefreshAsset()
        {
            // Coins go through GetNumForUI, so 1234 shows as 1.23K, while gems are shown in full.
            coins.text = Helper.GetNumForUI(SaveData.PlayerData.Coins);
            gems.text = SaveData.PlayerData.GEMS.ToString();
        }
    }
}
