/*
 * A world-space button bound to one defense. A click hands the button to InfoUI.Click, and
 * levelBox shows the defense's level.
 */
using UnityEngine;
using TMPro;

public class DefenseInfoButton : MonoBehaviour
{
    public Defense defense;
    [SerializeField] private CanvasGroup InfoPanel
    {
        get
        {
            return InfoUI.info.defensePopupCanvas;
        }
    }
    public TextMeshProUGUI levelBox;

    public void OnClick()
    {
        InfoUI.info.Click(this);
    }
}
