/*
 * Handles obstacles the player approaches. A static list holds the obstacles ahead of the player.
 * UpdateObstacles scans it each call to count hits and avoidances and to show warning signs. A hit
 * plays a shrink animation and then returns the obstacle to WorldManager's obstacle pool. Each
 * obstacle's own Update only blinks its warning sign.
 */
using System.Collections.Generic;
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	// STATIC
	private static List<Obstacle> _frontObstacles = new List<Obstacle>();

	private const float _warningSignApparitionDistance = 5;
	private const float _triggerDuration = 0.5f;
	private const float _warningSignPadding = 0.1f;

	private bool _isBeingRemoved = false;
	private bool _isTriggered = false;
	private float _lastTriggerTime = 0f;

	private GameObject _warningSignInstance = null;
	private GameObjectAdditionalData _GOAD;

	private void Update()
	{
		AnimateWarningSignIfTriggered();
	}

	public static void UpdateObstacles()
	{
		// After clearing, the empty-list check below returns at once.
		if (!Variables.Instance.ObstaclesAreActivated)
		{
			ClearObstacles();
		}

		int i = 0;
		do
		{
			// This is checked on every pass because removals shrink the list during the scan.
			if (_frontObstacles.Count == 0)
			{
				return;
			}

			Obstacle obstacle = _frontObstacles[i];

			if (!obstacle.enabled)
			{
				i++;
				continue;
			}

			if (obstacle._isBeingRemoved)
			{
				i++;
				continue;
			}

			// The scan stops at the first enabled entry that is more than the warning distance
			// ahead, so entries after it are not checked this call.
			if (obstacle.IsTooFarFrontToTrigger())
			{
				break;
			}

			if (obstacle.DoPlayerCollidesWithObstacle())
			{
				// i is not advanced here. The animation sets _isBeingRemoved, so the next pass
				// skips this entry and moves on.
				obstacle.PlayCollisionAnimation();
				Results.Instance.HitObstacles++;
			}
			else if (obstacle.IsObstacleAvoided())
			{
				// i stays the same because RemoveAt shifts the next obstacle into this slot.
				_frontObstacles.RemoveAt(i);
				Results.Instance.AvoidedObstacles++;
			}
			else if (obstacle.WillCollideWithPlayerSoon())
			{
				// Triggering again on every scan refreshes the timer, so the sign keeps blinking
				// while the player's lateral span overlaps the obstacle.
				obstacle.TriggerObstacleWarningSign();
				i++;
			}
			else
			{
				i++;
			}
		} while (i < _frontObstacles.Count);
	}

	public static void ClearObstacles()
	{
		_frontObstacles.Clear();
	}

	public void Init()
	{
		// A random yaw varies how the obstacle looks. The warning sign is then placed above its
		// measured top and given a fixed world-forward rotation.
		transform.Rotate(0, Random.Range(0f, 360f), 0);
		_GOAD = GetComponent<GameObjectAdditionalData>().Initialize();

		_warningSignInstance = Instantiate(WorldManager.Instance.WarningSign, transform);
		_warningSignInstance.name = "Warning Sign";
		_warningSignInstance.transform.Translate(0, _GOAD.Size.y + _warningSignPadding, 0);
		_warningSignInstance.transform.rotation = Quaternion.LookRotation(Vector3.forward);
		_warningSignInstance.SetActive(false);
	}

	public void AddReference()
	{
		_frontObstacles.Add(this);
	}

	public void RemoveReference()
	{
		_frontObstacles.Remove(this);
	}

	private bool DoPlayerCollidesWithObstacle()
	{
		return ProjectUtils.DoCollideWithPlayerXZ(gameObject);
	}

	private void PlayCollisionAnimation()
	{
		// While this is set, UpdateObstacles skips the obstacle, so one collision is counted only
		// once.
		_isBeingRemoved = true;
		float animationDuration = 0.25f;
		Vector3 initScale = transform.localScale;
		CoroutineManager.Instance.ScaleDownObject(gameObject, animationDuration);
		// Waits for the shrink plus 0.1 s (0.35 s) before restoring the scale and returning the
		// obstacle to the pool.
		CoroutineManager.Instance.StartCoroutine(CoroutineManager.Instance.WaitFor(animationDuration + 0.1f, (() =>
		{
			// The callback restores everything the hit changed, so the pooled object can be reused
			// as new.
			transform.localScale = initScale;
			_isBeingRemoved = false;
			_isTriggered = false;
			_warningSignInstance.SetActive(false);
			_frontObstacles.Remove(this);
			WorldManager.Instance.ObstaclesPoolManager.PushBack(gameObject);
		})));
	}

	private bool IsObstacleAvoided()
	{
		// The obstacle is avoided once its back edge is behind the player's position on z.
		return transform.position.z + GetComponent<GameObjectAdditionalData>().HalfSize.z < PlayerController.Instance.PlayerPos.z;
	}

	private bool IsTooFarFrontToTrigger()
	{
		return (transform.position.z - _GOAD.HalfSize.z - PlayerController.Instance.PlayerFrontZ > _warningSignApparitionDistance);
	}

	/// <summary>
	/// Tests overlap along x only. For example, with an obstacle half width of 0.3 and a player
	/// half width of 0.25, the threshold is 0.55, so an x distance of 0.5 triggers.
	/// </summary>
	private bool WillCollideWithPlayerSoon()
	{
		float differenceX = Mathf.Abs(transform.position.x - PlayerController.Instance.PlayerPos.x);
		float separationX = Mathf.Abs(_GOAD.HalfSize.x + PlayerController.Instance.PlayerHalfWidth);
		return (differenceX <= separationX);
	}

	private void TriggerObstacleWarningSign()
	{
		_isTriggered = true;
		_warningSignInstance.SetActive(true);
		_lastTriggerTime = Time.time;
	}

	private void AnimateWarningSignIfTriggered()
	{
		if (!_isTriggered)
		{
			return;
		}

		if (Time.time - _lastTriggerTime <= _triggerDuration)
		{
			foreach (Renderer rend in _warningSignInstance.GetComponentsInChildren<Renderer>())
			{
				Color c = rend.material.color;
				// Alpha follows (cos(4t)+1)/2 and runs between 0 and 1, so the sign blinks until
				// 0.5 s have passed since the last trigger.
				rend.material.color = new Color(c.r, c.g, c.b, (Mathf.Cos(Time.time * 4) + 1) / 2f);
			}
		}
		else
		{
			_isTriggered = false;
			_warningSignInstance.SetActive(false);
		}
	}
}
