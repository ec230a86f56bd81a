/*
 * Drives the in-game interface: the bits and oats labels, the side menus and quit confirmation,
 * the unit and defense info popups, the world-space defense level buttons and the unit life bars.
 * Start publishes the static instance. OnLevelStart has to run before any CreateLifeBars call
 * because it loads the life bar prefab. Defense buttons are kept in a dictionary keyed by Defense
 * so a defense's level label can be refreshed later.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class InfoUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI bits;
    [SerializeField]
    private TextMeshProUGUI oats;
    [SerializeField]
    private CanvasGroup purchaseMenu;
    public static InfoUI info;
    [SerializeField]
    private CanvasGroup confirmationWindow;
    [SerializeField]
    private CanvasGroup popupCanvas;
    [SerializeField]
    private List<CanvasGroup> unitPopups;
    [SerializeField]
    private Canvas worldCanvas; //for defense buttons
    public CanvasGroup defensePopupCanvas;
    public List<CanvasGroup> defensePopups;
    private GameObject defenseButtonPrefab;
    private Dictionary<Defense, DefenseInfoButton> defenseButtons = new Dictionary<Defense, DefenseInfoButton>();
    [SerializeField]
    private GameObject lifeBarCanvas;
    private GameObject lifeBarPrefab;

    private void Start()
    {
        info = this;
    }

    public void OnLevelStart()
    {
        SetUIValue("bits", GameStatus.Status.Bits);
        SetUIValue("oats", 0);
        lifeBarPrefab = Resources.Load<GameObject>("Misc/LifeBar");
    }

    /// <summary>
    /// Unknown element names are ignored. The oats text reads its goal from GameStatus.Status.
    /// </summary>
    public void SetUIValue(string element, int value)
    {
        switch(element)
        {
            case "bits":
                bits.text = string.Format("{0}", value);
                break;
            case "oats":
                oats.text = string.Format("Oats collected: \n{0}/{1}", value, GameStatus.Status.oatsGoal); 
                break;
            default:
                break;
        }
    }

    public void ToggleLeftMenu()
    {
        UIController.Toggle(GetComponent<CanvasGroup>(), false, false);
        UIController.Toggle(purchaseMenu, false, false);
    }

    public void Return()
    {
        UIController.Toggle(confirmationWindow, true, true);
    }

    /// <summary>
    /// On confirmation, the level is torn down before the window is closed.
    /// </summary>
    public void Return(bool yes)
    {
        if(!yes)
        {
            UIController.Toggle(confirmationWindow, true, false);
        }
        else
        {
            LevelInitializer.init.KillLevel();
            UIController.Toggle(confirmationWindow, true, false);
        }
    }

    /// <summary>
    /// Closes everything first so only one popup shows. The name is mapped to a Unit.Kind and then
    /// to an index, so unitPopups must follow the enum order, and an unknown name throws.
    /// </summary>
    public void OpenInfoPopup(string buttonName)
    {
        ExitInfoPopup();
        UIController.Toggle(popupCanvas, true, true);
        Unit.Kind kind = Unit.nameToKind[buttonName];
        UIController.Toggle(unitPopups[(int)kind], true, true);
    }

    public void ExitInfoPopup()
    {
        UIController.Toggle(popupCanvas, true, false);
        foreach (CanvasGroup canvas in unitPopups)
        {
            UIController.Toggle(canvas, true, false);
        }
    }

    /// <summary>
    /// Replaces the dictionary without destroying buttons already in it, so DestroyDefenseButtons
    /// should run first. A defense listed twice makes Add throw. Each button is placed at its
    /// defense, and in levels 2 and 4 it is turned 90 degrees about the y axis.
    /// </summary>
    public void CreateDefenseButtons()
    {
        defenseButtons = new Dictionary<Defense, DefenseInfoButton>();
        defenseButtonPrefab = Resources.Load<GameObject>("Misc/DefenseButton");
        foreach(Defense d in DefenseCommander.commander.defenses)
        {
            GameObject db = Instantiate(defenseButtonPrefab, worldCanvas.transform);
            db.transform.position = d.transform.position;
            db.GetComponent<DefenseInfoButton>().defense = d;
            defenseButtons.Add(d, db.GetComponent<DefenseInfoButton>());
            if(LevelInitializer.currentLevel == 2 || LevelInitializer.currentLevel == 4)
            {
                db.transform.rotation = Quaternion.Euler(0f, 90f, 0f) * db.transform.rotation;
            }
            UpdateDefenseButton(d);
        }
    }

    public void DestroyDefenseButtons()
    {
        foreach(DefenseInfoButton dib in defenseButtons.Values)
        {
            Destroy(dib.gameObject);
        }
        defenseButtons = new Dictionary<Defense, DefenseInfoButton>();
    }

    public void UpdateDefenseButton(Defense defense)
    {
        if(defenseButtons.ContainsKey(defense))
        {
            defenseButtons[defense].levelBox.text = string.Format("{0}", defense.level);
        }
    }

    public void ExitDefensePopup()
    {
        UIController.Toggle(defensePopupCanvas, true, false);
        foreach (CanvasGroup canvas in defensePopups)
        {
            UIController.Toggle(canvas, true, false);
        }
    }

    /// <summary>
    /// Closes all defense popups, then opens the canvas and this kind's popup only if that popup is
    /// not interactable. The popup is picked by casting Defense.Kind to an index.
    /// </summary>
    public void Click(DefenseInfoButton button)
    {
        ExitDefensePopup();
        if (!defensePopups[(int)button.defense.kind].interactable)
        {

            UIController.Toggle(defensePopupCanvas, true, true);
            UIController.Toggle(defensePopups[(int)button.defense.kind], false, false);
        }
    }

    /// <summary>
    /// The bar starts at the unit's position and links both ways, so LifeBar can follow the unit
    /// and the unit can reach its bar.
    /// </summary>
    public void CreateLifeBars(Unit unit)
    {
        GameObject lb = Instantiate(lifeBarPrefab, lifeBarCanvas.transform);
        lb.transform.position = unit.transform.position;
        unit.lifebar = lb.GetComponent<LifeBar>();
        lb.GetComponent<LifeBar>().unit = unit;
        UpdateLifeBar(unit);
    }

    public void UpdateLifeBar(Unit unit)
    {
        // Both images show the fraction Life / maxLife, so 30 of 60 life fills half.
        unit.lifebar.overheadLife.fillAmount = unit.Life / unit.maxLife;
        unit.lifebar.otherLife.fillAmount = unit.Life / unit.maxLife;
    }
}
