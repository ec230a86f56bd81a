/*
 * Drives the main menu and level select. Panels fade through UIController.Toggle. Level buttons
 * are enabled from an unlocked list that starts with level 0 only, and completing a level unlocks
 * the next index. A chosen unlocked level is passed to the LevelInitializer on the same object.
 * Start publishes the instance in the static main field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMenu : MonoBehaviour
{
    public static MainMenu main;
    public CanvasGroup mainMenu;
    public CanvasGroup levelSelect;

    [SerializeField]
    private List<Button> levelButtons;

    private int numLevels { get { return levelButtons.Count; } }
    private List<int> completedLevels = new List<int>();

    [SerializeField]
    private List<int> unlockedLevels = new List<int> { 0 };
    private LevelInitializer init;

    public GameObject levelCompletedBox;
    [SerializeField] private CanvasGroup mare;

    private void Start()
    {
        init = GetComponent<LevelInitializer>();
        main = this;
        AudioController.audioController.SelectMusic(false);
    }
    public void OpenLevelSelect(bool fromMain)
    {
        // When fromMain is true, this forces the main menu off and level select on. When it is
        // false, the reverse happens.
        UIController.Toggle(mainMenu, true, !fromMain);
        UIController.Toggle(levelSelect, true, fromMain);


        UpdateLevelButtons();

    }
    public void UpdateLevelButtons()
    {
        for (int i = 0; i < numLevels; i++)
        {
            // Button i stands for level i, and a button is enabled only if its index is in the
            // unlocked list.
            levelButtons[i].interactable = unlockedLevels.Contains(i);
        }
    }
    public void Quit()
    {
        Application.Quit();
    }
    public void CompleteLevel(int level)
    {
        completedLevels.Add(level);
        // Repeated completions add repeated entries to completedLevels. The Contains check keeps
        // unlockedLevels free of duplicates.
        if (level < numLevels)
            if (!unlockedLevels.Contains(level + 1)) { unlockedLevels.Add(level + 1); } // unlock next level
        levelCompletedBox.SetActive(true);

    }
    public void UnlockAll()
    {
        unlockedLevels = new List<int> { 0, 1, 2, 3, 4 };
        UpdateLevelButtons();
    }
    public void SelectLevel(int level)
    {
        // Requests for locked levels are ignored without any message.
        if (unlockedLevels.Contains(level))
        {
            init.SelectLevel(level);
        }
    }
    public void Mare(bool fromMain)
    {
        UIController.Toggle(mare, true, fromMain);
        UIController.Toggle(mainMenu, true, !fromMain);

    }
}
