using UnityEngine;

/// <summary>
/// Gives this sign a material chosen by WorldManager and renames the object after it, then removes
/// itself since it only acts once.
/// </summary>
public class RandomSignInitializer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Material randomMaterial = WorldManager.Instance.RandomSignMaterial;

        transform.name = randomMaterial.name;
        transform.GetComponent<MeshRenderer>().material = randomMaterial;

        Destroy(this);
    }
}
