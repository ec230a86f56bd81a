/*
 * Keeps the purchase panel in step with game state. On level start it shows or hides unit and
 * powerup buttons by the enabled flags, re-enables them, clears powerup cooldowns and refreshes
 * cost, count and level text. Purchases arrive by unit name from buttons or keys and go to
 * GameStatus, and the button is disabled on success. Powerup clicks go to the PowerupHandler on
 * the same object, which calls back to schedule when each button is usable again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PurchaseUI : MonoBehaviour
{

    public List<PurchaseButton> purchaseButtons;
    public static PurchaseUI ui;

    [SerializeField]
    private List<Button> powerupButtons;
    [SerializeField]
    private List<TextMeshProUGUI> powerupPrices;

    public PowerupHandler powerupHandler;

    [SerializeField] private TextMeshProUGUI cupcakeNumber;

    // Start is called before the first frame update
    void Start()
    {
        ui = this;
        powerupHandler = GetComponent<PowerupHandler>();
        
    }

    public void OnLevelStart()
    {
        

        foreach (Unit.Kind kind in GameStatus.Status.unitsEnabled.Keys)
        {
            // The button list is indexed by Unit.Kind value, so its order must match the enum.
            purchaseButtons[(int)kind].gameObject.SetActive(GameStatus.Status.unitsEnabled[kind]);
            // An end time of 0 makes the coroutine re-enable the button on its first check.
            StartCoroutine(ScheduleButtonActive(kind, 0));
        }

        UpdatePurchaseText();


        powerupHandler.OnLevelStart();
        foreach (PowerupHandler.Powerup powerup in GameStatus.Status.powerupsEnabled.Keys)
        {
            powerupButtons[(int)powerup].gameObject.SetActive(GameStatus.Status.powerupsEnabled[powerup]);
            StartCoroutine(SchedulePowerupButtonActive(powerup, 0));
            powerupHandler.OverrideCooldown(powerup);
        }
        UpdatePowerupText();
    }




    public void UpdatePurchaseText()
    {
        // Works through five kinds, cast from 0 to 4.
        for (int i = 0; i < 5; i++)
        {
            purchaseButtons[i].costText.text = string.Format("{0} bits", GameStatus.Wave.GetCost((Unit.Kind)i));
            purchaseButtons[i].numUnitsText.text = string.Format("{0}", GameStatus.Wave.GetMultitude((Unit.Kind)i));
            UpdateLevelText((Unit.Kind)i);
        }
    }

    public void MakePurchase(string buttonName)
    {

        if (!LevelInitializer.inLevel) { return; }
        // Names not found in nameToKind return without buying.
        Unit.Kind purchase = Unit.Kind.numlet;
        if (Unit.nameToKind.ContainsKey(buttonName))
        {
            purchase = Unit.nameToKind[buttonName];
        }
        else { return; }

        if (GameStatus.Status.PurchaseWave(purchase))
        {
            // The button stays disabled until ScheduleButtonActive is started for this kind again.
            purchaseButtons[(int)purchase].button.interactable = false;
        }


    }



    public void PurchaseUpgrade(Unit.Kind kind)
    {
        GameStatus.Status.UpgradeUnit(kind);
    }



    public void ResetUpgrades()
    {
        for (int i = 0; i < 5; i++)
        {
            GameStatus.Status.ResetUnit((Unit.Kind)i);
        }
        UpdatePurchaseText();
    }

    public IEnumerator ScheduleButtonActive(Unit.Kind kind, float endTime)
    {
        yield return new WaitUntil(() => Time.time >= endTime);
        purchaseButtons[(int)kind].button.interactable = true;
    }





    public void UpdateLevelText(Unit.Kind kind)
    {
        purchaseButtons[(int)kind].levelText.text = string.Format("Level {0}", GameStatus.Wave.GetWaveLevel(kind));
        purchaseButtons[(int)kind].upgradeCostText.text = string.Format("+|{0} bits", GameStatus.Wave.GetUpgradeCost(kind));

        // At the maximum level, the cost text is replaced with "max".
        if (GameStatus.Wave.GetWaveLevel(kind) == GameStatus.Wave.maxLevel)
        {
            purchaseButtons[(int)kind].upgradeCostText.text = "max";
        }

    }

    public void OnPurchasePowerup(string powerupName)
    {
        // A name that is not in powerupDict throws KeyNotFoundException.
        powerupHandler.ActivatePowerup(PowerupHandler.powerupDict[powerupName]);

    }
    private void UpdatePowerupText()
    {
        // Labels are indexed by Powerup values from 0 to count−1. This relies on the enabled keys
        // being the first values of the enum.
        for (int i = 0; i < GameStatus.Status.powerupsEnabled.Keys.Count; i++)
        {
            powerupPrices[i].text = string.Format("{0} bits", PowerupHandler.prices[(PowerupHandler.Powerup)i]);
        }
    }

    public void HandlePowerupButton(PowerupHandler.Powerup powerup, float endTime)
    {
        powerupButtons[(int)powerup].interactable = false;
        // Once the cupcakes run out, the button stays disabled and no re-enable is scheduled.
        if (powerup == PowerupHandler.Powerup.Cupcake)
        {
            cupcakeNumber.text = string.Format("{0}", PowerupHandler.cupcakesLeft);
            if (PowerupHandler.cupcakesLeft <= 0) { return; }
        }
        StartCoroutine(SchedulePowerupButtonActive(powerup, endTime));
    }


    public IEnumerator SchedulePowerupButtonActive(PowerupHandler.Powerup powerup, float endTime)
    {

        // Uses strictly greater than, whereas ScheduleButtonActive uses greater than or equal.
        yield return new WaitUntil(() => Time.time > endTime);
        powerupButtons[(int)powerup].interactable = true;
    }
}
