/*
 * Connects the game to the GPv3 patient-platform API. At startup it subscribes to the platform's
 * events: initialisation and parameter updates copy platform values into Variables, and play,
 * pause, stop and quit commands go straight to GameManager. In the other direction,
 * GameManager.LateUpdate checks the two HasUpdated flags and calls the Send methods. Those methods
 * write the current Variables and Results values to GPv3, push them, and clear the flag. Parameter
 * names and scalings are shared by the read and write paths, so both must change together.
 */
using UnityEngine;
using Virtualis.PatientManager;

public class GPV3Integration : MonoBehaviour
{
	private static GPV3Integration _instance;
	public static GPV3Integration Instance => _instance;
	private bool _hasUpdatedParameters = false;
	public bool HasUpdatedParameters { get => _hasUpdatedParameters; set => _hasUpdatedParameters = value; }
	private bool _hasUpdatedResults = false;
	public bool HasUpdatedResults { get => _hasUpdatedResults; set => _hasUpdatedResults = value; }

	private void Awake()
	{
		// The first instance becomes the singleton. A later one destroys only its own component
		// and leaves its GameObject in place.
		if (_instance == null)
		{
			_instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	private void Start()
	{
		Debug.Log("Hello there");
		// UnityEvent listeners run in the order they were added, so on initialisation the session
		// settings are read before the gameplay parameters.
		Communication.OnInitialization.AddListener(GetInitialParameters);
		Communication.OnInitialization.AddListener(GetParameters);
		Communication.OnParametersUpdate.AddListener(GetParameters);

		// These subscriptions read GameManager.Instance here, so GameManager's Awake must already
		// have run.
		Communication.OnPlay.AddListener(GameManager.Instance.Resume);
		Communication.OnPause.AddListener(GameManager.Instance.Pause);
		Communication.OnStop.AddListener(GameManager.Instance.Quit);
		Communication.OnQuit.AddListener(GameManager.Instance.Quit);
	}

	/// <summary>
	/// Always writes all eight values and pushes them, whatever the flag says. Callers such as
	/// GameManager.LateUpdate check HasUpdatedParameters first. Clearing the flag afterwards means
	/// each change is sent once.
	/// </summary>
	public void SendParametersIfNeeded()
	{
		GPv3.SetParameter("speed", (int)Variables.Instance.TargetSpeedKmph);
		GPv3.SetParameter("cart", Variables.Instance.ShowCart);
		GPv3.SetParameter("cart_height", (int)Variables.Instance.CartHeight);
		GPv3.SetParameter("obstacles", Variables.Instance.ObstaclesAreActivated);
		GPv3.SetParameter("obstacle_spacing", (int)Variables.Instance.ObstacleSpacing);
		// The coefficient is sent as a whole percentage and truncated, e.g. 0.756 becomes 75.
		// GetParameters divides by 100 to read it back as 0.75.
		GPv3.SetParameter("shelf_filling", (int)(Variables.Instance.ShelfFillingCoef * 100f));
		GPv3.SetParameter("tiles_scale", Variables.Instance.TilesScaleCoef);
		GPv3.SetParameter("simplified_environment", Variables.Instance.SimplifiedEnvironmentIsActivated);

		Communication.UpdateAllParameters();
		HasUpdatedParameters = false;
	}

	/// <summary>
	/// Same pattern as SendParametersIfNeeded: always sends, then clears HasUpdatedResults.
	/// Traveled distance is truncated to an int.
	/// </summary>
	public void SendResultsIfNeeded()
	{
		GPv3.SetResult("traveled_distance", (int)Results.Instance.TraveledDistance);
		GPv3.SetResult("average_speed", Results.Instance.AverageSpeed);
		GPv3.SetResult("avoided_obstacles", Results.Instance.AvoidedObstacles);
		GPv3.SetResult("total_obstacles", Results.Instance.TotalObstacles);
		GPv3.SetResult("checkpoints", Results.Instance.PassedCheckpoints);
		Communication.UpdateAllResults();
		HasUpdatedResults = false;
	}

	private void GetInitialParameters()
	{
		// A UnityException from any read is logged and ends the block, so later assignments in it
		// are skipped.
		try
		{
			int sessionDuration = GPv3.GetParameter<int>("SESSION_DURATION");
			bool screenMode = GPv3.GetParameter<bool>("SCREEN_MODE");
			Debug.Log("Screen mode = " + screenMode.ToString());
			
			// A duration of 0 means the session has no time limit, and GameManager.QuitIfTimeIsUp
			// then returns early.
			if (sessionDuration == 0)
			{
				Variables.Instance.HasSessionDuration = false;
			}
			else
			{
				Variables.Instance.HasSessionDuration = true;
				Variables.Instance.SessionDuration = sessionDuration;
			}
			Variables.Instance.ScreenMode = screenMode;
			// The camera is only repositioned when screen mode is on. Turning it off later does
			// not undo the change.
			if (screenMode)
			{
				GameManager.Instance.SetupCameraFromScreenMode();
			}
			ProjectUIManager.Instance.UpdateSessionTimeLabel();
		}
		catch (UnityException exception)
		{
			Debug.LogException(exception);
		}
	}

	private void GetParameters()
	{
		try
		{
			Variables.Instance.TargetSpeedKmph = GPv3.GetParameter<int>("speed");
			Variables.Instance.ShowCart = GPv3.GetParameter<bool>("cart");
			Variables.Instance.CartHeight = GPv3.GetParameter<int>("cart_height");
			Variables.Instance.ObstaclesAreActivated = GPv3.GetParameter<bool>("obstacles");
			Variables.Instance.ObstacleSpacing = GPv3.GetParameter<int>("obstacle_spacing");
			// This reverses the ×100 scaling used when sending, e.g. 75 becomes 0.75.
			Variables.Instance.ShelfFillingCoef = GPv3.GetParameter<int>("shelf_filling") / 100f;
			Variables.Instance.TilesScaleCoef = GPv3.GetParameter<float>("tiles_scale");
			Variables.Instance.SimplifiedEnvironmentIsActivated = GPv3.GetParameter<bool>("simplified_environment");
		}
		catch (UnityException exception)
		{
			Debug.LogException(exception);
		}
	}
}
