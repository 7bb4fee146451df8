/*
 * Static helpers shared across the scene. They measure the combined world-space bounds of a
 * hierarchy's renderers and shuffle a list in place. They also test whether an object overlaps the
 * player on the ground plane, round a number to the nearest multiple, and play sounds.
 * PlayRandomSound uses ShuffleList to rotate clips so that the clip just played goes to the back
 * of the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class ProjectUtils
{
    /// <summary>
    /// Calculates the bounding box size of multiple meshes attached to a GameObject and its children GameObjects.
    /// </summary>
    /// <param name="gameObject">Base GameObject</param>
    /// <returns>The bounding box size of the rendered objects</returns>
    public static Vector3 CalculateSizeOf(GameObject gameObject)
    {
        // With no renderers these sentinels stay unchanged, and max minus min overflows to
        // negative infinity on each axis.
        Vector3 minPoint = new(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 maxPoint = new(float.MinValue, float.MinValue, float.MinValue);

        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in renderers)
        {
            // Calculate the minimum point of the bounding box
            if (renderer.bounds.min.x < minPoint.x) { minPoint.x = renderer.bounds.min.x; }
            if (renderer.bounds.min.y < minPoint.y) { minPoint.y = renderer.bounds.min.y; }
            if (renderer.bounds.min.z < minPoint.z) { minPoint.z = renderer.bounds.min.z; }

            // Calculate the maximum point of the bounding box
            if (renderer.bounds.max.x > maxPoint.x) { maxPoint.x = renderer.bounds.max.x; }
            if (renderer.bounds.max.y > maxPoint.y) { maxPoint.y = renderer.bounds.max.y; }
            if (renderer.bounds.max.z > maxPoint.z) { maxPoint.z = renderer.bounds.max.z; }
        }

        return new Vector3(maxPoint.x - minPoint.x, maxPoint.y - minPoint.y, maxPoint.z - minPoint.z);
    }

    /// <summary>
    /// In-place Fisher–Yates shuffle that walks from the last index down to 1.
    /// </summary>
    public static void ShuffleList<T>(List<T> list)
    {
        System.Random random = new();

        int count = list.Count;

        while (count > 1)
        {
            count--;
            // Next(count + 1) returns 0 to count inclusive, so an element may swap with itself,
            // which keeps every permutation equally likely.
            int randomIndex = random.Next(count + 1);
            (list[randomIndex], list[count]) = (list[count], list[randomIndex]);
        }
    }

    /// <summary>
    /// Axis-separation test on X and Z only, with height ignored. The object spans its position
    /// plus or minus HalfSize, and the player spans PlayerPos.z to PlayerFrontZ along Z and
    /// PlayerPos.x plus or minus PlayerHalfWidth along X. Edges that only touch count as a
    /// collision, because each check uses a strict comparison.
    /// </summary>
    public static bool DoCollideWithPlayerXZ(GameObject gameObject)
    {
        GameObjectAdditionalData gameObjectAdditionalData = gameObject.GetComponent<GameObjectAdditionalData>();

        if (gameObjectAdditionalData == null)
        {
            Debug.LogWarning($"[{typeof(ProjectUtils)}] The GameObject doesn't have any GameObjectAdditionalData Component attached to it.");
            return false;
        }

        Vector3 playerPos = PlayerController.Instance.PlayerPos;

        float xMin, xMax, zMin, zMax, playerXMin, playerXMax, playerZ;

        // Front-Back
        zMin = gameObject.transform.position.z - gameObjectAdditionalData.HalfSize.z;
        playerZ = PlayerController.Instance.PlayerFrontZ;
        if (zMin > playerZ) { return false; }

        zMax = gameObject.transform.position.z + gameObjectAdditionalData.HalfSize.z;
        playerZ = playerPos.z;
        if (zMax < playerZ) { return false; }

        // Left-Right
        xMin = gameObject.transform.position.x - gameObjectAdditionalData.HalfSize.x;
        playerXMax = playerPos.x + PlayerController.Instance.PlayerHalfWidth;
        if (xMin > playerXMax) { return false; }

        xMax = gameObject.transform.position.x + gameObjectAdditionalData.HalfSize.x;
        playerXMin = playerPos.x - PlayerController.Instance.PlayerHalfWidth;
        if (xMax < playerXMin) { return false; }

        return true;
    }

    public static int RoundOff(float number, int interval)
    {
        int integer = Mathf.RoundToInt(number);
        int remainder = integer % interval;

        // For example, with interval 5: 17.4 becomes 17, remainder 2 is below 2.5, so the result
        // is 15, while 18 has remainder 3 and goes up to 20. An exact midpoint rounds up, so 6
        // with interval 4 gives 8. For negative input % yields a negative remainder, so -7 gives
        // -5. An interval of 0 throws.
        return integer + (remainder < interval / 2f ? -remainder : interval - remainder);
    }

    public static void PlaySound(AudioClip audioClip, Vector3 position, float volume)
    {
        AudioSource.PlayClipAtPoint(audioClip, position, volume);
    }

    /// <summary>
    /// Mutates the caller's list, and an empty list throws at index 0. With two or more clips, the
    /// clip just played is appended last and is never first on the next call, so it cannot play
    /// twice in a row.
    /// </summary>
    public static void PlayRandomSound(List<AudioClip> audioClips, Vector3 position, float volume)
    {
        AudioClip audioClip = audioClips[0];

        audioClips.RemoveAt(0);
        PlaySound(audioClip, position, volume);

        ShuffleList(audioClips);
        audioClips.Add(audioClip);
    }
}
