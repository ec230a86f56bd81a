/*
 * Turns trigger contacts on a unit's body into game reactions: defense radius entry and exit, ant
 * damage, oat pickup, shield coverage and puddle effects. Entry checks run in order and each match
 * returns, so one collider gets at most one reaction.
 */
using UnityEngine;

public class UnitBodyCollider : MonoBehaviour
{
    public Unit unit;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Defense") && other.name == "Radius")
        {
            other.GetComponent<DefenseRadius>().defense.OnUnitEnterRadius(unit, false);
            return;
        }
        
        if (other.CompareTag("Ant"))
        {
            unit.TakeDamage(other.GetComponent<Ant>().damage);
            // Removing the ant after its damage lands means it hits only once.
            Destroy(other.gameObject);
            return;
        }

        if (other.CompareTag("Oats"))
        {
            // Aryl units still die on oats but add nothing to the oat count.
            if (unit.kind != Unit.Kind.Aryl) GameStatus.Status.CollectOat();
            unit.Die();
            return;
        }

        if (other.name == "ShieldRadius")
        {
            unit.AddProtector(other.GetComponent<HordeRadius>().horde);
            return;
        }

        if (other.name == "Puddle")
        {
            other.GetComponent<BucketFlow>().Affect(unit, true);
            return;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Exit is reported only when the defense lists this unit as a valid target; with no return
        // here, the shield and puddle checks still run.
        if (other.CompareTag("Defense") && other.GetComponent<DefenseRadius>().defense.validTargets.Contains(unit))
            other.GetComponent<DefenseRadius>().defense.OnUnitEnterRadius(unit, true);
        
        if (other.name == "ShieldRadius")
        {
            unit.AddProtector(other.GetComponent<HordeRadius>().horde, true);
            return;
        }

        if (other.name == "Puddle")
        {
            other.GetComponent<BucketFlow>().Affect(unit, false);
        }
    }
}
