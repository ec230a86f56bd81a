/*
 * Attached component whose Start and Update hooks contain no code.
 */
using TMPro;
using UnityEngine;

public class DefenseInfoButtonEditor : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
