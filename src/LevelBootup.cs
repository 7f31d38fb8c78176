/*
 * Only logs an error when the component wakes, and does nothing else.
 */
using UnityEngine;
using System.Xml.Schema;

public class LevelBootup : MonoBehaviour
{
    void Awake()
    {
        Debug.LogError("ALEX: deprecated");
    }
}
