// Stand-ins for the devices and services around the game, written from the scripts' calls:
// the balance board (StaticVR), the patient-manager link (Communication, GPv3), Virtualis'
// Singleton lookup, the headset's recentring (SteamVR_Recenter) and the localisation add-on's
// current language (I2.Loc.LocalizationManager). The host (example/) feeds them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Virtualis.Device.Platform
{
    public static class StaticVR
    {
        private static Vector2 _coP;

        /// <summary>
        /// The centre of pressure that the host last fed in, x and y from -1 to 1.
        /// </summary>
        public static Vector2 GetCoP() => _coP;

        public static void SetCoP(Vector2 coP) => _coP = coP;
    }
}

namespace Virtualis.PatientManager
{
    /// <summary>
    /// The link's events, raised by the host, and the sends of the game's values.
    /// </summary>
    public static class Communication
    {
        public static readonly UnityEvent OnInitialization = new UnityEvent();
        public static readonly UnityEvent OnParametersUpdate = new UnityEvent();
        public static readonly UnityEvent OnPlay = new UnityEvent();
        public static readonly UnityEvent OnPause = new UnityEvent();
        public static readonly UnityEvent OnStop = new UnityEvent();
        public static readonly UnityEvent OnQuit = new UnityEvent();

        public static void UpdateAllParameters() => Console.WriteLine("parameters: " + Format(GPv3.Parameters));

        public static void UpdateAllResults() => Console.WriteLine("results: " + Format(GPv3.Results));

        private static string Format(Dictionary<string, object> values) => string.Join(" ", values.Select(pair => pair.Key + "=" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
    }

    public static class GPv3
    {
        /// <summary>
        /// The values the patient manager holds for the game, by name, as the host set them.
        /// </summary>
        public static readonly Dictionary<string, string> ManagerValues = new Dictionary<string, string>();

        /// <summary>
        /// The game's parameters and results, as it last set them.
        /// </summary>
        public static readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public static readonly Dictionary<string, object> Results = new Dictionary<string, object>();

        /// <summary>
        /// Throws UnityException for an unknown name or a value that does not convert to T.
        /// </summary>
        public static T GetParameter<T>(string name)
        {
            if (!ManagerValues.TryGetValue(name, out string value))
            {
                throw new UnityException($"Parameter '{name}' is not set");
            }
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException)
            {
                throw new UnityException($"Parameter '{name}' = '{value}' is not a {typeof(T).Name}");
            }
        }

        public static void SetParameter(string name, object value) => Parameters[name] = value;

        public static void SetResult(string name, object value) => Results[name] = value;
    }
}

namespace Virtualis.Tools
{
    public static class Singleton<T> where T : UnityEngine.Object
    {
        /// <summary>
        /// The live instance of T in the scene, or null.
        /// </summary>
        public static T Instance => UnityEngine.Object.FindObjectOfType<T>();
    }
}

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; } = "English";
        public static string CurrentLanguageCode { get; set; } = "en";
    }
}

/// <summary>
/// The headset's view recentring.
/// </summary>
public class SteamVR_Recenter : MonoBehaviour
{
    public void Recenter() => Debug.Log("View recentred");
}
