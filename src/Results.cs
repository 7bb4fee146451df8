using UnityEngine;

/// <summary>
/// Singleton that gathers session results and raises UI and report flags only when the shown value
/// changes.
/// </summary>
public class Results : MonoBehaviour
{
    private static Results _instance;

    private float _sessionTime;
    private float _traveledDistance;
    private float _averageSpeed;
    private int _passedCheckpoints;
    private int _avoidedObstacles;
    private int _hitObstacles;
    private int _totalObstacles;


    public static Results Instance => _instance;

    public float SessionTime
    {
        get => _sessionTime;
        private set
        {
            // Only crossing a whole second refreshes the UI and triggers the parameter and result
            // sends, e.g. 4.98 to 5.01.
            if ((int)SessionTime != (int)value)
            {
                ProjectUIManager.Instance.SetToUpdate();
                GPV3Integration.Instance.SendParametersIfNeeded();
                GPV3Integration.Instance.SendResultsIfNeeded();
            }

            _sessionTime = value;
        }
    }

    public float TraveledDistance
    {
        get => _traveledDistance;
        private set
        {
            int previousValue = (int)TraveledDistance;

            _traveledDistance = value;

            // Communication after each one full point pass, for UI purposes only
            // Saving the results is fine to be done once every few seconds
            if ((int)TraveledDistance == previousValue) { return; }

            ProjectUIManager.Instance.SetToUpdate();
            GPV3Integration.Instance.HasUpdatedResults = true;
        }
    }

    public float AverageSpeed
    {
        get => _averageSpeed;
        private set
        {
            float previousValue = AverageSpeed;

            // Stored rounded, so 1.26 km/h is kept as 1.3.
            _averageSpeed = Mathf.Round(value * 10) / 10; // Round to 1 decimal place

            // Communication after each first decimal point pass, for UI purposes only
            // Saving the results is fine to be done once every few seconds
            if (Mathf.Round(previousValue * 10) / 10 == Mathf.Round(value * 10) / 10) { return; }

            ProjectUIManager.Instance.SetToUpdate();
            GPV3Integration.Instance.HasUpdatedResults = true;
        }
    }

    public int PassedCheckpoints
    {
        get => _passedCheckpoints;
        set
        {
            _passedCheckpoints = value;
            ProjectUIManager.Instance.SetToUpdate();
            GPV3Integration.Instance.HasUpdatedResults = true;
        }
    }

    public int AvoidedObstacles
    {
        get => _avoidedObstacles;
        set
        {
            int difference = value - AvoidedObstacles;

            // A change to avoided or hit obstacles moves TotalObstacles by the same amount,
            // keeping total equal to avoided plus hit.
            if (difference == 0) { return; }

            _avoidedObstacles += difference;
            TotalObstacles += difference;

            GPV3Integration.Instance.HasUpdatedResults = true;
        }
    }

    public int HitObstacles
    {
        get => _hitObstacles;
        set
        {
            int difference = value - HitObstacles;

            if (difference == 0) { return; }

            _hitObstacles += difference;
            TotalObstacles += difference;

            ProjectUIManager.Instance.SetToUpdate();
            GPV3Integration.Instance.HasUpdatedResults = true;
        }
    }

    public int TotalObstacles
    {
        get => _totalObstacles;
        set
        {
            _totalObstacles = value;
            ProjectUIManager.Instance.SetToUpdate();
            GPV3Integration.Instance.HasUpdatedResults = true;
        }
    }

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

    private void Update()
    {
        float deltaTime = Time.deltaTime;

        UpdateSessionTime(deltaTime);
        UpdateTraveledDistance(deltaTime);
        UpdateAverageSpeed(); // No need to compute it in each frame, since it depends on SessionTime and TraveledDistance, which are computed exactly once a frame
    }


    private void UpdateSessionTime(float elapsedTime)
    {
        // The session clock stops while paused, but distance below still accrues from RealSpeed.
        if (GameManager.Instance.Paused) { return; }

        // Updates UI every second
        SessionTime += elapsedTime;
    }

    private void UpdateTraveledDistance(float elapsedTime)
    {
        TraveledDistance += PlayerController.Instance.RealSpeed * elapsedTime;
    }

    private void UpdateAverageSpeed()
    {
        // Skipped before the first unpaused frame to avoid dividing by zero.
        if (SessionTime == 0.0) { return; }

        // E.g. 100 m in 60 s is 1.67 m/s, shown as 6.0 km/h.
        AverageSpeed = (TraveledDistance / SessionTime) * 3.6f; // 3.6f = m/s to km/h
    }
}
