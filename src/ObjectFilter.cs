using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Objet permettant de cacher les éléments du scène jusqu'à atteindre un budget de triangles donné.
/// </summary>
public class ObjectFilter : MonoBehaviour
{
    /// <summary>
    /// This is a per-object cap: each object's own count is compared with it, and the counts are
    /// never summed.
    /// </summary>
    [Min(0)]
    [SerializeField] private int _maxTriangles = 100_000;
    [SerializeField] private List<GameObject> _parentsToScan = new List<GameObject>();

    private List<CustomPrefab> _sceneGameObjects = new List<CustomPrefab>();

    private int _lastMaxTriangles;
    private int _currentActivatedListIndex;

    void Start()
    {
        // Everything starts shown, as if under no cap, so the first update hides what is above it.
        _lastMaxTriangles = int.MaxValue;

        // Ajout des éléments des parents listés.
        foreach (GameObject parent in _parentsToScan)
        {
            foreach (Transform child in parent.transform)
            {
                _sceneGameObjects.Add(new CustomPrefab(child.gameObject));
            }
        }

        // Classement des éléments du moins complexe au plus complexe.
        _sceneGameObjects.Sort((x, y) => x.Triangles.CompareTo(y.Triangles));

        // All objects are assumed active at start; entries 0 to this index are the shown ones.
        _currentActivatedListIndex = _sceneGameObjects.Count - 1;

        UpdateActivatedGameObjects();
        Debug.Log(
            "Active objects: " + (_currentActivatedListIndex + 1) + "/" + _sceneGameObjects.Count
        );
    }

    /// <summary>
    /// Runs in the editor when an inspector value changes; before Start the list is empty and
    /// nothing happens.
    /// </summary>
    void OnValidate()
    {

        UpdateActivatedGameObjects();
    }

    private void UpdateActivatedGameObjects()
    {

        if (_sceneGameObjects == null || _sceneGameObjects.Count == 0)
        {
            return;
        }

        int lastListIndex = _currentActivatedListIndex;

        // Hides from the most complex end down while objects exceed the cap; an object with
        // exactly the cap stays shown.
        if (_lastMaxTriangles > _maxTriangles)  // Désactivations
        {

            while (_currentActivatedListIndex != -1)
            {
                CustomPrefab customPrefab = _sceneGameObjects[_currentActivatedListIndex];
                if (customPrefab.Triangles <= _maxTriangles)
                {
                    break;
                }
                customPrefab.GameObject.SetActive(false);
                _currentActivatedListIndex--;
            }

            _lastMaxTriangles = _maxTriangles;
        }
        else if (_lastMaxTriangles < _maxTriangles)  // Réactivations
        {

            // Shows the next object up while it is within the cap, so one with exactly the cap is
            // shown, as when lowering.
            while (_currentActivatedListIndex != _sceneGameObjects.Count - 1)
            {
                CustomPrefab customPrefab = _sceneGameObjects[_currentActivatedListIndex + 1];
                if (customPrefab.Triangles > _maxTriangles)
                {
                    break;
                }
                customPrefab.GameObject.SetActive(true);
                _currentActivatedListIndex++;
            }

            _lastMaxTriangles = _maxTriangles;
        }

        if (lastListIndex != _currentActivatedListIndex)
        {
            Debug.Log(
                "Active objects: " + (_currentActivatedListIndex + 1) + "/" + _sceneGameObjects.Count
            );
        }

    }
}
