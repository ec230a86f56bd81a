/*
 * Groups the button and text fields for one unit kind in the purchase panel, and forwards upgrade
 * clicks for that kind to PurchaseUI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PurchaseButton : MonoBehaviour
{
    public Unit.Kind kind;
    public Button button;
    public TextMeshProUGUI costText;
    public TextMeshProUGUI numUnitsText;
    public TextMeshProUGUI upgradeCostText;
    public TextMeshProUGUI levelText;

    public void OnClickUpgrade()
    {
        PurchaseUI.ui.PurchaseUpgrade(kind);

    }
}
