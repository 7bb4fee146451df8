/*
 * Singleton that runs timed coroutines: ScaleObjectTo animates an object's local scale from its
 * current value to a target through an optional curve, driven by Animation, which reports
 * normalized progress each step, and WaitFor delays a callback in real time.
 */
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Méthode globales pour scaler des objets smoothement.
/// </summary>
public class CoroutineManager : MonoBehaviour
{
    private static CoroutineManager _instance;

    public static CoroutineManager Instance => _instance;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            return;
        }

        // A second instance removes only this component, leaving its GameObject in place.
        Destroy(this);
    }

    public void ScaleObjectTo(GameObject gameObject, Vector3 endScale, float duration, AnimationCurve curve = null)
    {
        if (curve == null)
        {
            curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        }
        Vector3 startScale = gameObject.transform.localScale;

        StartCoroutine(Animation(
            duration,
            delta =>
            {
                // Unity's null check stops the updates once the object is destroyed mid-animation.
                if (gameObject != null)
                {
                    gameObject.transform.localScale = Vector3.Lerp(startScale, endScale, curve.Evaluate(delta));
                }
            }));
    }

    public void ScaleDownObject(GameObject gameObject, float duration, AnimationCurve curve = null)
    {
        ScaleObjectTo(gameObject, Vector3.zero, duration, curve);
    }


    /// <summary>
    /// Anime de manière fluide une valeur au courrs du temps.
    /// </summary>
    public IEnumerator Animation(float duration, Action<float> callback)
    {

        float time = 0;
        callback.Invoke(0);

        // Example: duration 0.5 with 0.2 s frames reports 0, 0.4, 0.8, 1.2 and then 1; a duration
        // of 0 reports 0 then 1 at once.
        while (time < duration)
        {
            time += Time.deltaTime;
            callback.Invoke(time / duration);
            yield return new WaitForEndOfFrame();
        }

        callback.Invoke(1);
    }

    /// <summary>
    /// Attend avant d'exécuter le callback passé en argument.
    /// </summary>
    public IEnumerator WaitFor(float duration, Action callback)
    {

        // Uses real time, so Time.timeScale has no effect; the caller must start it with
        // StartCoroutine.
        yield return new WaitForSecondsRealtime(duration);
        callback.Invoke();
    }
}
