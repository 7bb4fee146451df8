/*
 * Wraps a scene object with its triangle count, summed over the shared meshes of the MeshFilters
 * under it, skipping inactive children as GetComponentsInChildren does by default.
 */
using UnityEngine;

/// <summary>
/// Classe contenant toutes les infos relatives à un élément du décor.
/// </summary>
public class CustomPrefab
{
    private GameObject _gameObject;

    public GameObject GameObject { get => _gameObject; set => _gameObject = value; }
    public int Triangles { get; set; }

    public CustomPrefab(GameObject gameObject)
    {
        GameObject = gameObject;
        Triangles = 0;
        foreach (MeshFilter meshFilter in gameObject.GetComponentsInChildren<MeshFilter>())
        {
            // Each triangle takes three indices in the mesh's triangles array.
            Triangles += meshFilter.sharedMesh.triangles.Length / 3;
        }
    }

    public override string ToString()
    {
        return "'" + GameObject.name + "': " + Triangles + " triangles";
    }
}
