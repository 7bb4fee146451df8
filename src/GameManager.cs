/*
 * Drives the per-frame loop for the player and the generated world, and holds the inspector-tuned
 * gameplay, visual and generation settings. Start initialises the player, applies fog, starts the
 * world and pauses. Each Update then moves the player and updates the world, in that order.
 * LateUpdate recentres the world, unloads unused assets once, enforces the session time limit and
 * flushes pending GPv3 parameters and results. Pause, UrgencyStop and Resume set the shared Paused
 * flag and forward to the player controller and UI.
 */
using UnityEngine;
using Virtualis.Device.Platform;

public class GameManager : MonoBehaviour
{
	private static GameManager _instance = null;
	public static GameManager Instance => _instance;


	[Header("Gameplay")]
	[Range(5, 120)] [SerializeField] private int _targetRegionTravelTime = 45;
	[Range(3, 20)] [SerializeField] private int _obstacleNeutralDistanceAroundCheckpoints = 5;
	[Range(3, 20)] [SerializeField] private int _obstacleNeutralDistanceAroundPlayer = 15;

	[Header("Visuals")]
	[SerializeField] private bool _activateFarPlanes = true;

	[Header("World generation")]
	[Range(20, 200)] [SerializeField] private int _renderDistance = 100;
	[Range(0, 1000)] [SerializeField] private int _articlesToUpdatePerFrame = 100;
	[Min(0)] [SerializeField] private float _lateralRange = 1.15f;

	private bool _toValidate = true;
	private bool _unusedResourcesUnloaded = false;
	private bool _paused = false;

	public int TargetRegionTravelTime => _targetRegionTravelTime;
	public int ObstacleNeutralDistanceAroundCheckpoints => _obstacleNeutralDistanceAroundCheckpoints;
	public int ObstacleNeutralDistanceAroundPlayer => _obstacleNeutralDistanceAroundPlayer;
	public bool FarPlanesAreActivated => _activateFarPlanes;
	public float RenderDistance => _renderDistance;
	public int ArticlesToUpdatePerFrame => _articlesToUpdatePerFrame;
	public float LateralRange => _lateralRange;

	public bool Paused
	{
		get { return _paused; }
		set { _paused = value; }
	}


	private void Awake()
	{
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
		PlayerController.Instance.Init();
		TryValidate();
		UpdateFog();
		WorldManager.Instance.StartWorld();
		Pause(); // So that the world can initialize itself and be ready as soon as the patient is given back control
	}

	private void Update()
	{
		// OnValidate only sets a flag, so inspector edits take effect here on the next frame and
		// not inside the editor callback.
		TryValidate();
		PlayerController.Instance.UpdatePlayer();
		WorldManager.Instance.UpdateWorld();
	}

	private void LateUpdate()
	{
		// This runs after every Update has moved the player and world this frame. The unused-asset
		// unload happens only on the first LateUpdate.
		WorldManager.Instance.RecenterWorldIfNeeded();
		if (!_unusedResourcesUnloaded)
		{
			Resources.UnloadUnusedAssets();
			_unusedResourcesUnloaded = true;
		}
		QuitIfTimeIsUp();

		// The Send methods clear their own flags, so a change is pushed once and not every frame.
		if (GPV3Integration.Instance.HasUpdatedParameters)
		{
			GPV3Integration.Instance.SendParametersIfNeeded();
		}

		if(GPV3Integration.Instance.HasUpdatedResults)
		{
			GPV3Integration.Instance.SendResultsIfNeeded();
		}
	}

	private void OnValidate()
	{
		_toValidate = true;
	}

	public void Pause()
	{
		_paused = true;
		PlayerController.Instance.Pause();
		ProjectUIManager.Instance.Pause();
	}

	/// <summary>
	/// Same as Pause, except the player controller brakes with the 0.5 multiplier instead of 0.2,
	/// so speed drops faster.
	/// </summary>
	public void UrgencyStop()
	{
		_paused = true;
		PlayerController.Instance.UrgencyStop();
		ProjectUIManager.Instance.Pause();
	}

	public void Resume()
	{
		_paused = false;
		PlayerController.Instance.Resume();
		ProjectUIManager.Instance.Resume();
	}

	public void SwitchPauseState()
	{
		if (_paused)
		{
			Resume();
		}
		else
		{
			Pause();
		}
	}

	/// <summary>
	/// Pushes parameters and results regardless of the flags, so the final values reach the
	/// platform before the application exits.
	/// </summary>
	public void Quit()
	{
		Debug.Log("Application quit");
		GPV3Integration.Instance.SendParametersIfNeeded();
		GPV3Integration.Instance.SendResultsIfNeeded();
		Application.Quit();
	}

	public void UpdatePlayerCartActiveState()
	{
		GameObject playerCart = PlayerController.Instance.PlayerCart;

		// SetActive is only called when the cart's own active state differs from the setting.
		if (Variables.Instance.ShowCart != playerCart.activeSelf)
		{
			playerCart.SetActive(Variables.Instance.ShowCart);
		}
	}

	public void SetupCameraFromScreenMode()
	{
		Debug.Log("Setting up screen");
		Camera.main.transform.rotation = PlayerController.Instance.PlayerCart.transform.rotation;
		// This is a local position, so the camera sits 1.25 units above its parent's origin.
		Camera.main.transform.localPosition = new Vector3(0f, 1.25f, 0f);
	}

	private void QuitIfTimeIsUp()
	{
		if (!Variables.Instance.HasSessionDuration)
		{
			return;
		}

		// Runs every LateUpdate and compares accumulated session time with the platform-supplied
		// duration.
		if (Results.Instance.SessionTime >= Variables.Instance.SessionDuration)
		{
			Quit();
		}
	}

	private void TryValidate()
	{
		if (!_toValidate) {
			return;
		}
		UpdateFog();
		// Fog is applied in any case. The far-plane update is limited to play mode.
		if (Application.isPlaying) {
			WorldManager.Instance.SetFarPlanesActivationState(_activateFarPlanes);
		}
		_toValidate = false;
	}

	private void UpdateFog()
	{
		// Fog starts at 80% of the render distance, e.g. 100 gives a fog band from 80 to 100.
		RenderSettings.fogStartDistance = 0.8f * _renderDistance;
		RenderSettings.fogEndDistance = _renderDistance;
	}
}
