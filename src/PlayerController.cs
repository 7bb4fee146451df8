/*
 * Moves the player forward at a speed that ramps toward the target speed in Variables. It also
 * steers sideways from shift-key input or, failing that, the StaticVR centre of pressure.
 * GameManager calls Init once and then UpdatePlayer each frame. UpdatePlayer adjusts speed,
 * applies lateral input and advances z in that order, and recomputes the player's front edge for
 * the obstacle checks. Pause, UrgencyStop and Resume only change how fast speed ramps.
 * GameManager's Paused flag sets the target to zero and blocks lateral moves.
 */
using UnityEngine;
using Virtualis.Device.Platform;

public class PlayerController : MonoBehaviour
{
	private static PlayerController _instance;
	public static PlayerController Instance => _instance;

	[SerializeField] private GameObject _playerCart;
	public GameObject PlayerCart => _playerCart;

	[SerializeField] private Camera _mainCamera;
	public Camera MainCamera => _mainCamera;
	private const float _normalSpeedUpdateMultiplier = 0.05f;
	private const float _pauseSpeedUpdateMultiplier = 0.2f;
	private const float _urgencySpeedUpdateMultiplier = 0.5f;
	private float _realSpeed = 0;
	public float RealSpeed => _realSpeed;
	private float _lateralSpeed = 0;
	private float _lastSpeedUpdate = 0;
	private float _playerFrontZ = 0;
	public float PlayerFrontZ => _playerFrontZ;
	private float _playerHalfWidth = 0;
	public float PlayerHalfWidth => _playerHalfWidth;
	/// <summary>
	/// Starts at zero until Pause, Resume or UrgencyStop sets it, so the first steps use the 0.05
	/// minimum rate.
	/// </summary>
	private float _speedUpdateMultiplier = 0;

	private GameObject _player = null;

	public Vector3 PlayerPos => _player.transform.position;

	private GameObjectAdditionalData _playerCartGOAD;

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

	public void Init()
	{
		_player = gameObject;
		if (_playerCart == null)
		{
			// Without a cart, fixed values stand in: a half width of 0.25 here and a front offset
			// of 0.2 in UpdatePlayerPos.
			_playerHalfWidth = 0.25f;
		}
		else
		{
			_playerCartGOAD = _playerCart.AddComponent<GameObjectAdditionalData>().Initialize();
			_playerHalfWidth = _playerCartGOAD.HalfSize.x;
		}
	}

	public void UpdatePlayer()
	{
		UpdatePlayerSpeed();

		// Keyboard steering takes priority, and StaticVR input is read only when no shift-key move
		// happened this frame.
		if (!ProcessKeyboardInputs())
		{
			ProcessStaticVRInputs();
		}
		UpdatePlayerPos();
	}

	public void Recenter(float offset)
	{
		// Shifts only z by the offset, for use when the world is recentred.
		_player.transform.position = new Vector3(PlayerPos.x, PlayerPos.y, PlayerPos.z + offset);
	}

	public void Pause()
	{
		_speedUpdateMultiplier = _pauseSpeedUpdateMultiplier;
	}

	public void UrgencyStop()
	{
		_speedUpdateMultiplier = _urgencySpeedUpdateMultiplier;
	}

	public void Resume()
	{
		_speedUpdateMultiplier = _normalSpeedUpdateMultiplier;
	}

	public void IncreasePlayerSpeed()
	{
		Variables.Instance.TargetSpeedKmph++;
	}

	public void DecreasePlayerSpeed()
	{
		Variables.Instance.TargetSpeedKmph--;
	}

	private bool ProcessKeyboardInputs() // To return false if a regular VRPN controller input needs to override this
	{
		bool hasTriggeredMovement = false;

		if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.Q))
		{
			hasTriggeredMovement = true;
			MoveX(-1 * Time.deltaTime);
		}
		else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.D))
		{
			hasTriggeredMovement = true;
			MoveX(1 * Time.deltaTime);
		}

		return hasTriggeredMovement;
	}

	private void ProcessStaticVRInputs()
	{
		// The centre of pressure x is clamped to [-1, 1] before scaling by frame time, so the
		// lateral speed sets the top speed.
		float deltaX = Mathf.Clamp(StaticVR.GetCoP().x, -1f, 1f) * Time.deltaTime;
		MoveX(deltaX);
	}

	private void MoveX(float deltaX)
	{
		if (GameManager.Instance.Paused)
		{
			return;
		}

		Vector3 deltaVector = new Vector3(deltaX, 0, 0);

		// The step is scaled by the speed-dependent lateral speed, then x is clamped to
		// ±LateralRange from GameManager.
		transform.Translate(deltaVector * _lateralSpeed);
		float lateralRange = GameManager.Instance.LateralRange;
		if (transform.position.x > lateralRange)
		{
			transform.position = new Vector3(lateralRange, transform.position.y, transform.position.z);
		}

		if (transform.position.x < -lateralRange)
		{
			transform.position = new Vector3(-lateralRange, transform.position.y, transform.position.z);
		}
	}

	private void UpdatePlayerPos()
	{
		float deltaZ = _realSpeed * Time.deltaTime;

		_player.transform.position = new Vector3(PlayerPos.x, PlayerPos.y, PlayerPos.z + deltaZ);

		if (_playerCart == null)
		{
			// Obstacle triggering compares against this front edge and not the player's centre.
			_playerFrontZ = PlayerPos.z + 0.2f;
		}
		else
		{
			_playerFrontZ = _playerCart.transform.position.z + _playerCartGOAD.HalfSize.z;
		}
	}

	private void UpdatePlayerSpeed()
	{
		float targetSpeed = GameManager.Instance.Paused ? 0f : Variables.Instance.TargetSpeedMps;

		if (_realSpeed == targetSpeed)
		{
			return;
		}

		// Speed changes at most once every 0.1 s, whatever the frame rate.
		if ((Time.time - _lastSpeedUpdate) < 0.1f)
		{
			return;
		}

		float modifier = _realSpeed * _speedUpdateMultiplier;
		// The step is proportional to speed with a minimum of 0.05. For example, at 2 m/s, paused
		// (0.2) gives a step of 0.4 and normal (0.05) gives 0.1. Increases are capped at the
		// target, and decreases are capped at zero.
		float rate = Mathf.Max(0.05f, modifier);
		if (_realSpeed > targetSpeed)
		{
			_realSpeed -= rate;
			if (_realSpeed < 0)
			{
				_realSpeed = 0;
			}
		}
		else
		{
			_realSpeed += rate;
			if (_realSpeed > targetSpeed)
			{
				_realSpeed = targetSpeed;
			}
		}

		CheckpointsManager.Instance.UpdateCheckpointsActivationDistances();
		// Sideways speed grows with forward speed: 0.94 at rest and about 2.02 at 5.
		_lateralSpeed = 0.216f * _realSpeed + 0.94f;
		_lastSpeedUpdate = Time.time;
	}
}
