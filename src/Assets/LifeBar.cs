/*
 * Keeps a life bar on its unit every frame and destroys the bar once the unit is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeBar : MonoBehaviour
{
    public Image overheadLife;
    public Image otherLife;
    public Unit unit;

    private void Update()
    {
        if(unit == null)
        {
            Destroy(gameObject);
            return;
        }
        transform.position = unit.transform.position;
    }
}
