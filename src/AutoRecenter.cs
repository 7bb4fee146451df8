using UnityEngine;
using System.Collections;
using Virtualis;
using Virtualis.Tools;

/// <summary>
/// Utilitaire pour exécuter des actions à l'initialisation de Virtualis (à la racine, toujours actif).
/// </summary>
public class AutoRecenter : MonoBehaviour
{
    IEnumerator Start()
    {
        // Realtime waits ignore Time.timeScale, so both recenters still run while the game is
        // paused.
        yield return new WaitForSecondsRealtime(0.1f);

        Singleton<SteamVR_Recenter>.Instance?.Recenter();
        yield return new WaitForSecondsRealtime(1);

        Singleton<SteamVR_Recenter>.Instance?.Recenter();
        Debug.Log("Second recenter called");
    }
}
