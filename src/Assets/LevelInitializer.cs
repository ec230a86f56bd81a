/*
 * Switches between the menu and a running level. SelectLevel does nothing while a level is active.
 * Otherwise it instantiates the chosen level prefab and renames it "World" so path-based lookups
 * and GameStatus.Status resolve, then runs InitLevel. It then copies the camera poses from markers
 * inside the level, swaps the canvases and starts that level's music. KillLevel undoes this: it
 * restores the time scale, clears powerups and upgrades, destroys the level object and its defense
 * buttons, and returns to menu music.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelInitializer : MonoBehaviour
{
    public static bool inLevel = false;
    public static int currentLevel = -1;
    [SerializeField]
    private List<GameObject> levels;
    private MainMenu main;
    [SerializeField]
    private CanvasGroup inGameCanvas;
    public static LevelInitializer init;

    private void Start()
    {
        init = this;
        main = GetComponent<MainMenu>();
    }

    public void SelectLevel(int level)
    {
        if(inLevel)
        {
            return;
        }
        currentLevel = level;
        GameObject gs = Instantiate(levels[level], Vector3.zero, Quaternion.identity);
        // The rename must happen before InitLevel and the camera lookups, which find objects under
        // "World".
        gs.name = "World";
        gs.GetComponent<GameStatus>().InitLevel();
        PurchaseUI.ui.OnLevelStart();
        GameObject.Find("Cameras/Main Camera").GetComponent<Camera>().transform.position = GameObject.Find("World/Cameras/Main").transform.position;
        GameObject.Find("Cameras/Main Camera").GetComponent<Camera>().transform.rotation = GameObject.Find("World/Cameras/Main").transform.rotation;
        GameObject.Find("Cameras/Overhead Camera").GetComponent<Camera>().transform.position = GameObject.Find("World/Cameras/Overhead").transform.position;
        GameObject.Find("Cameras/Overhead Camera").GetComponent<Camera>().transform.rotation = GameObject.Find("World/Cameras/Overhead").transform.rotation;
        main.OpenLevelSelect(false);
        UIController.Toggle(GetComponent<CanvasGroup>(), false, false);
        UIController.Toggle(inGameCanvas, false, false);
        InfoUI.info.OnLevelStart();
        AudioController.audioController.SelectMusic(true, level);
        inLevel = true;
    }

    public void KillLevel()
    {
        // Restored because the time slider may have changed it or set it to 0.
        Time.timeScale = 1;
        UIController.Toggle(GetComponent<CanvasGroup>(), false, false);
        UIController.Toggle(inGameCanvas, false, false);
        PurchaseUI.ui.powerupHandler.OnLevelKill();
        PurchaseUI.ui.ResetUpgrades();
        // Destroying the level object also stops the spawn coroutines that GameStatus runs.
        Destroy(GameStatus.Status.gameObject);
        MainMenu.main.levelCompletedBox.SetActive(false);
        InfoUI.info.DestroyDefenseButtons();
        AudioController.audioController.SelectMusic(false, -1);
        currentLevel = -1;
        inLevel = false;
    }
}
