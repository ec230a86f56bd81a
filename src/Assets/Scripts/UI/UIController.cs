/*
 * Handles input during a level and shared UI effects. It polls digit keys 1–5 to buy unit waves
 * and S to sabotage. It also provides a static fade toggle for canvas groups, a switch between two
 * cameras and a way to show or hide world-space indicators. Start stores the instance in the
 * static ui field, which Toggle needs in order to start its coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;


public class UIController : MonoBehaviour // This should reference MainMenu in the main menu only. UI Controller in the levels (on the UIController object which should not be disabled)
{


    public bool overheadMode;
    [SerializeField]
    private Canvas worldCanvas;

    public static UIController ui;
    private List<Key> usedKeys = new List<Key>
    {
        Key.Digit1,
        Key.Digit2,
        Key.Digit3,
        Key.Digit4,
        Key.Digit5,
        Key.S
    };
    public MainMenu main;
    private Camera[] cameras;




    // Start is called before the first frame update
    void Start()
    {
        ui = this;
        // CameraSwitch reads the first two entries, so at least two cameras must exist when Start
        // runs.
        cameras = Camera.allCameras;
    }

    // Update is called once per frame
    void Update()
    {
        if (LevelInitializer.inLevel)
        {
            foreach(Key key in usedKeys)
            {
                if(Keyboard.current[key].wasPressedThisFrame)
                {
                    // Key names such as Digit1 are matched as strings in KeyPress.
                    KeyPress(key.ToString());
                }
            }
        }
    }

    private void KeyPress(string key)
    {

        switch (key)
        {
            case "Digit1":
                PurchaseUI.ui.MakePurchase("numlet");
                break;

            case "Digit2":
                PurchaseUI.ui.MakePurchase("Numget");
                break;
            case "Digit3":
                PurchaseUI.ui.MakePurchase("Aryl");
                break;
            case "Digit4":
                PurchaseUI.ui.MakePurchase("Lyra");
                break;
            case "Digit5":
                PurchaseUI.ui.MakePurchase("Horde");
                break;
            case "S":
                GameStatus.Status.Sabotage();
                break;
            default://ignore key

                break;
        }
    }

    /// <summary>
    /// Keeps the latest intended state for each group. A toggle made during a fade flips from that
    /// intent, not from the group's current interactable flag.
    /// </summary>
    private static Dictionary<CanvasGroup, bool> toggleGoals = new Dictionary<CanvasGroup, bool>(); // Needed for quick switching between previous state.

    public static void Toggle(CanvasGroup grp, bool force = false, bool on = false)
    {

        if (toggleGoals.ContainsKey(grp))
        {
            if (force) { toggleGoals[grp] = on; }
            else { toggleGoals[grp] = !toggleGoals[grp]; }
        }
        else
        {
            if (force) { toggleGoals.Add(grp, on); }
            else { toggleGoals.Add(grp, !grp.interactable); }

        }
        // Each call starts a new fade, and earlier fades for the same group keep running alongside
        // it.
        ui.StartCoroutine(Toggler(grp, force, on));
    }
    private static IEnumerator Toggler(CanvasGroup grp, bool force = false, bool on = false)
    {

        // The target is read once here, so later changes to the dictionary don't affect a fade
        // that is already running.
        bool targetOutcome = toggleGoals[grp];
        float start = grp.alpha;
        float alphaTarget;

        if (targetOutcome) { alphaTarget = 1; }
        else { alphaTarget = 0; }

        // Fades over about half a second. t rises by twice the frame time, blending alpha from its
        // start value toward 0 or 1. The final value and the interactable and raycast flags are
        // set only after the loop ends.
        for (float t = 0; t <= 1; t += 2 * Time.deltaTime)
        {
            grp.alpha = t * alphaTarget + (1 - t) * start;
            yield return new WaitForEndOfFrame();
        }
        if (targetOutcome) { grp.alpha = 1; }
        else { grp.alpha = 0; }
        grp.interactable = targetOutcome;
        grp.blocksRaycasts = targetOutcome;


    }
    public void CameraSwitch()
    {
        // Swaps the depths of the first two cameras so the other one renders on top, and points
        // the world canvas at it.
        if (cameras[0].depth > cameras[1].depth)
        {
            cameras[0].depth = 0;
            cameras[1].depth = 1;
            worldCanvas.worldCamera = cameras[1];
        }
        else
        {
            cameras[0].depth = 1;
            cameras[1].depth = 0;
            worldCanvas.worldCamera = cameras[0];
        }

        // overheadMode depends on the active camera's object name.
        overheadMode = worldCanvas.worldCamera.name == "Overhead Camera";
    }

    public void ScryToggle(bool scry)
    {
        // turn off and on the world UI elements.

        foreach (Defense defense in DefenseCommander.commander.defenses)
        {
            // Shows or hides each defense's indicator mesh together with the world canvas.
            defense.indicator.GetComponent<MeshRenderer>().enabled = scry;
        }
        worldCanvas.gameObject.SetActive(scry);

    }
}
