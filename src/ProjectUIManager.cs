/*
 * Singleton that owns the settings sliders and toggles, the start and pause buttons, and the
 * result text fields, and keeps them in step with the shared Variables and Results instances.
 * Other code raises dirty flags through SetToValidate and SetToUpdate, and LateUpdate acts on them
 * at most once per frame in a fixed order: validate, refresh the result texts, then apply delayed
 * parameters. Validating updates the cart state and schedules the obstacle spacing to be copied
 * from its slider half a second later. Until then, DelayedObstacleSpacing keeps returning the old
 * value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.Parameters;

internal class ProjectUIManager : MonoBehaviour
{
    private static ProjectUIManager _instance;

    [Header("Buttons")]
    [SerializeField] private GameObject _startButton;
    [SerializeField] private GameObject _pauseButton;

    [Header("Settings")]
    public SliderBlockV2 SpeedSlider;
    public Toggle ShowCartToggle;
    public SliderBlockV2 CartHeightSlider;

    [Header("Obstacles")]
    public Toggle ActivateObstaclesToggle;
    public SliderBlockV2 ObstacleSpacingSlider;

    [Header("Environment")]
    public SliderBlockV2 ShelfFillingSlider;
    public SliderBlockV2 TilesScaleSlider;
    public Toggle SimplifiedEnvironmentToggle;

    [Header("Results")]
    [SerializeField] private GameObject _sessionTimeGameObject;
    [SerializeField] private GameObject _traveledDistanceGameObject;
    [SerializeField] private GameObject _averageSpeedGameObject;
    [SerializeField] private GameObject _passedCheckpointsGameObject;
    [SerializeField] private GameObject _avoidedObstaclesGameObject;

    [Header("Labels")]
    [SerializeField] private GameObject _sessionTimeLabel;
    [SerializeField] private GameObject _remainingTimeLabel;

    /// <summary>
    /// Seconds between the last validation and the copy of the spacing slider. Each validation
    /// resets the deadline, so while changes keep arriving the copy keeps getting postponed.
    /// </summary>
    private const float _delay = .5f;

    /// <summary>
    /// Starts true so the first LateUpdate validates once, setting the cart state and scheduling
    /// the first delayed copy.
    /// </summary>
    private bool _toValidate = true;
    private bool _toUpdateUI = true;
    private bool _toUpdateDelayed = false;
    private float _delayedVariablesUpdateTime;
    /// <summary>
    /// The spacing value that is exposed to the rest of the program. It changes only in Awake and
    /// in UpdateDelayedParametersIfNeeded, never directly as the slider moves.
    /// </summary>
    private float _obstacleSpacing;

    private Text _sessionTimeText;
    private Text _traveledDistanceText;
    private Text _averageSpeedText;
    private Text _passedCheckpointsText;
    private Text _avoidedObstaclesText;


    public static ProjectUIManager Instance => _instance;
    public float DelayedObstacleSpacing => _obstacleSpacing;


    private void Awake()
    {
        // A second instance removes only this component, not its GameObject.
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(this);
        }

        // Seeds the exposed spacing at once, so readers have a value before the first delayed
        // copy.
        _obstacleSpacing = ObstacleSpacingSlider.Value;
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Start runs before the first LateUpdate, so these Text references exist before
        // UpdateUIIfNeeded reads them.
        _sessionTimeText = _sessionTimeGameObject.GetComponent<Text>();
        _traveledDistanceText = _traveledDistanceGameObject.GetComponent<Text>();
        _averageSpeedText = _averageSpeedGameObject.GetComponent<Text>();
        _passedCheckpointsText = _passedCheckpointsGameObject.GetComponent<Text>();
        _avoidedObstaclesText = _avoidedObstaclesGameObject.GetComponent<Text>();
    }

    private void LateUpdate()
    {
        ValidateChangesIfNeeded();
        UpdateUIIfNeeded();
        UpdateDelayedParametersIfNeeded();

        // Runs every frame regardless of flags, so these sliders are shown only while their
        // matching toggle is on.
        CartHeightSlider.gameObject.SetActive(Variables.Instance.ShowCart);
        ObstacleSpacingSlider.gameObject.SetActive(Variables.Instance.ObstaclesAreActivated);
    }


    public void SetToValidate()
    {
        _toValidate = true;

        // Marks the parameters for sending without waiting for the next validation pass.
        GPV3Integration.Instance.HasUpdatedParameters = true;
    }

    public void SetToUpdate()
    {
        _toUpdateUI = true;
    }

    public void Pause()
    {
        _startButton.SetActive(true);
        _pauseButton.SetActive(false);
    }
    
    public void Resume()
    {
        _startButton.SetActive(false);
        _pauseButton.SetActive(true);
    }

    public void UpdateSessionTimeLabel()
    {
        if (Variables.Instance.HasSessionDuration)
        {
            _sessionTimeLabel.SetActive(false);
            _remainingTimeLabel.SetActive(true);
        }
        else
        {
            _sessionTimeLabel.SetActive(true);
            _remainingTimeLabel.SetActive(false);
        }
    }


    private void ValidateChangesIfNeeded()
    {
        if (!_toValidate) { return; }

        // Called once per batch of changes; any number of SetToValidate calls in one frame
        // collapse into this single call.
        GameManager.Instance.UpdatePlayerCartActiveState();

        _toValidate = false;
        _toUpdateDelayed = true;
        _delayedVariablesUpdateTime = Time.time + _delay;
    }

    private void UpdateUIIfNeeded()
    {
        if (!_toUpdateUI) { return; }

        float sessionTime = Results.Instance.SessionTime;

        if (Variables.Instance.HasSessionDuration)
        {
            // Switches to a countdown. For example, a duration of 300 and an elapsed time of 12.3
            // gives Ceil(287.7) = 288, shown as 04:48.
            sessionTime = Mathf.Ceil(Variables.Instance.SessionDuration - sessionTime);
        }

        // The mm\:ss format shows only the minutes and seconds components of the TimeSpan, so
        // whole hours are not displayed.
        _sessionTimeText.text = TimeSpan.FromSeconds(sessionTime).ToString(@"mm\:ss");
        _traveledDistanceText.text = ((int) Results.Instance.TraveledDistance).ToString(); // (int) forces number to be rounded towards 0
        // N1 always prints exactly one decimal and uses the current culture's separators.
        _averageSpeedText.text = Math.Round(Results.Instance.AverageSpeed, 1).ToString("N1");
        _passedCheckpointsText.text = $"{Results.Instance.PassedCheckpoints}";
        _avoidedObstaclesText.text = $"{Results.Instance.AvoidedObstacles}/{Results.Instance.TotalObstacles}";

        _toUpdateUI = false;
    }

    private void UpdateDelayedParametersIfNeeded()
    {
        if (!_toUpdateDelayed) { return; }

        // Waits until the deadline set in ValidateChangesIfNeeded has passed. The flag stays set,
        // so this check repeats each frame until then.
        if (_delayedVariablesUpdateTime > Time.time) { return; }

        _obstacleSpacing = ObstacleSpacingSlider.Value;

        _toUpdateDelayed = false;
    }
}
