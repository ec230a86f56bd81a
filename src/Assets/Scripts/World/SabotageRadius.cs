/*
 * Keeps aryl's list of possible sabotage targets in step with this trigger volume, adding a
 * defense when its internal collider enters and removing it when it leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class SabotageRadius : MonoBehaviour // sits around aryl.  finds defenses to sabotage
{
    [SerializeField]
    private Aryl aryl;

    private void OnTriggerEnter(Collider other)
    {
        // Matching is by object name only, so any collider named this must carry a
        // DefenseInternalCollider.
        if (other.name == "InternalCollider")
        {
            Debug.Log(other.GetComponent<DefenseInternalCollider>().defense.name);
            aryl.possibleTargets.Add(other.GetComponent<DefenseInternalCollider>().defense);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        // A defense not currently in the list is left alone on exit.
        if (other.name == "InternalCollider" && aryl.possibleTargets.Contains(other.GetComponent<DefenseInternalCollider>().defense))
        {
            aryl.possibleTargets.Remove(other.GetComponent<DefenseInternalCollider>().defense);
        }
    }
}
