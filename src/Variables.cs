using UnityEngine;

/// <summary>
/// Singleton that exposes the session parameters, backed by the panel controls so the UI and remote
/// values stay the same.
/// </summary>
public class Variables : MonoBehaviour
{
    private static Variables _instance;

    private bool _hasSessionDuration;
    private int _sessionDuration;

    private bool _isScreenMode;


    public static Variables Instance => _instance;

    public bool HasSessionDuration { get { return _hasSessionDuration; } set { _hasSessionDuration = value; } }

    /// <summary>
    /// Duration of the session in seconds
    /// </summary>
    public int SessionDuration { get { return _sessionDuration; } set { _sessionDuration = value; ProjectUIManager.Instance.SetToUpdate(); } }

    /// <summary>
    /// Target speed in m/s
    /// </summary>
    public float TargetSpeedMps
    {
        // The slider holds km/h; e.g. 3.6 on the slider gives 1 m/s.
        get => ProjectUIManager.Instance.SpeedSlider.Value / 3.6f;
        set
        {
            ProjectUIManager.Instance.SpeedSlider.RawValue = value * 3.6f;
            GPV3Integration.Instance.HasUpdatedParameters = true; // doesn't need to be sent immediately as soon as it updates
        }
    }

    /// <summary>
    /// Target speed in km/h
    /// </summary>
    public float TargetSpeedKmph
    {
        get => ProjectUIManager.Instance.SpeedSlider.Value;
        set
        {
            ProjectUIManager.Instance.SpeedSlider.RawValue = value;
            GPV3Integration.Instance.HasUpdatedParameters = true; // doesn't need to be sent immediately as soon as it updates
        }
    }

    public bool ShowCart
    {
        get => ProjectUIManager.Instance.ShowCartToggle.isOn;
        set
        {
            ProjectUIManager.Instance.ShowCartToggle.isOn = value;
            GPV3Integration.Instance.HasUpdatedParameters = true; // doesn't need to be sent immediately as soon as it updates
        }
    }

    public float CartHeight
    {
        get => ProjectUIManager.Instance.CartHeightSlider.Value;
        set
        {
            ProjectUIManager.Instance.CartHeightSlider.RawValue = value;
            GPV3Integration.Instance.HasUpdatedParameters = true; // doesn't need to be sent immediately as soon as it updates
        }
    }


    public bool ObstaclesAreActivated
    {
        get => ProjectUIManager.Instance.ActivateObstaclesToggle.isOn;
        set
        {
            ProjectUIManager.Instance.ActivateObstaclesToggle.isOn = value;
            GPV3Integration.Instance.HasUpdatedParameters = true; // doesn't need to be sent immediately as soon as it updates
        }
    }

    /// <summary>
    /// Distance between obstacles in meters
    /// </summary>
    public float ObstacleSpacing
    {
        // Player and environment obstacles need the information about the spacing imediately
        get => ProjectUIManager.Instance.DelayedObstacleSpacing;
        set
        {
            ProjectUIManager.Instance.ObstacleSpacingSlider.RawValue = value;
            GPV3Integration.Instance.HasUpdatedParameters = true; // doesn't need to be sent immediately as soon as it updates
        }
    }


    public float ShelfFillingCoef
    {
        // The slider is in percent, so 50 gives 0.5.
        get => ProjectUIManager.Instance.ShelfFillingSlider.Value / 100;
        set
        {
            ProjectUIManager.Instance.ShelfFillingSlider.RawValue = value * 100;
            GPV3Integration.Instance.HasUpdatedParameters = true; // doesn't need to be sent immediately as soon as it updates
        }
    }

    public float TilesScaleCoef
    {
        get => ProjectUIManager.Instance.TilesScaleSlider.Value;
        set
        {
            ProjectUIManager.Instance.TilesScaleSlider.RawValue = value;
            GPV3Integration.Instance.HasUpdatedParameters = true; // doesn't need to be sent immediately as soon as it updates
        }
    }

    public bool SimplifiedEnvironmentIsActivated
    {
        get => ProjectUIManager.Instance.SimplifiedEnvironmentToggle.isOn;
        set
        {
            ProjectUIManager.Instance.SimplifiedEnvironmentToggle.isOn = value;
            GPV3Integration.Instance.HasUpdatedParameters = true; // doesn't need to be sent immediately as soon as it updates
        }
    }


    public bool ScreenMode { get { return _isScreenMode; } set { _isScreenMode = value; } }


    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            return;
        }
        else
        {
            Destroy(this);
        }
    }
}
