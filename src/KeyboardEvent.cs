/*
 * Serializable record pairing a name and activation keys with a UnityEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public struct KeyboardEvent
{
    public string Name;
    public List<KeyCode> ActivationKeys;

    public UnityEvent MethodsToExecute;
}
