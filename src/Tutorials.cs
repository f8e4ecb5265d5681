/*
 * Shows at most one guide at a time as a child object of this component and keeps its name in a
 * static string. Any left press hides the guide. Passed flags live in PlayerPrefs under "Passed"
 * plus the guide name.
 */
using UnityEngine;

/// <summary>
/// Guides by name: one shows at a time (a child object of that name), a tap hides it unpassed,
/// Finish saves it as passed.
/// </summary>
public class Tutorials : MonoBehaviour
{
    public const string tutorial_LevelRwd_Btn = "tutorial_LevelRwd_Btn";
    public const string tutorial_LevelRwd_View = "tutorial_LevelRwd_View";
    public const string tutorial_firstgame = "tutorial_firstgame";
    public const string tutorial_merge = "tutorial_merge";
    public const string tutorial_power = "tutorial_power";
    public const string tutorial_speedup = "tutorial_speedup";
    public const string tutorial_startgame = "tutorial_startgame";
    public static Tutorials Instance;
    public static bool ShowingTutorial => tutorial != "";
    /// <summary>
    /// The field is static, so it outlives this component; Awake resets it, so a reloaded scene
    /// starts with no guide recorded.
    /// </summary>
    public static string tutorial { get; private set; } = "";

    private void Awake()
    {
        Instance = this;
        tutorial = "";
    }

    public static bool IsPassed(string tutorialName)
    {
        return PlayerPrefs.GetInt("Passed" + tutorialName, 0) == 1;
    }

    public void Show(string tutorialName)
    {
        // Hiding first keeps at most one guide active.
        Hide();
        var guide = transform.Find(tutorialName);
        if (guide == null)
        {
            // A name with no child gets a new empty RectTransform child, so Show always has an
            // object to show and Hide finds it later.
            guide = new GameObject(tutorialName, typeof(RectTransform)).transform;
            guide.SetParent(transform);
        }
        guide.gameObject.SetActive(true);
        tutorial = tutorialName;
    }

    public void Finish(string tutorialName)
    {
        PlayerPrefs.SetInt("Passed" + tutorialName, 1);
        // Finishing a guide other than the one showing only saves it as passed.
        if (tutorial == tutorialName)
        {
            Hide();
        }
    }

    public void OnCombineCheckTut()
    {
        Finish(tutorial_merge);
    }

    void Hide()
    {
        if (ShowingTutorial)
        {
            transform.Find(tutorial).gameObject.SetActive(false);
            tutorial = "";
        }
    }

    void Update()
    {
        // Any left press or tap hides the guide without saving it as passed, so Show must be
        // called again to bring it back.
        if (Input.GetMouseButtonDown(0))
        {
            Hide();
        }
    }
}
