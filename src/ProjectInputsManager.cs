/*
 * Runs UnityEvents bound to key combinations with key repeat. A new key press fires matching
 * events at once. If keys are held, they fire again after _firstDelay and then every
 * _repetitionDelay. An event fires only when all of its activation keys are held at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectInputsManager : MonoBehaviour
{
    private static ProjectInputsManager _instance;
    public static ProjectInputsManager Instance => _instance;

	[SerializeField] private float _firstDelay = 0.5f;
	[SerializeField] private float _repetitionDelay = 0.05f;
    [SerializeField] private List<KeyboardEvent> _keyboardEvents = new List<KeyboardEvent>();

	private float _lastPressedTime;
	private float _delay;

	void Awake()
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

    void Update()
    {
        HandleKeyboardInputs();
    }

	private void HandleKeyboardInputs()
	{
		if (Input.anyKeyDown)
		{
			_delay = _firstDelay;
			// For example, pressing at t=0 fires at once, then again at 0.5, 0.55, 0.6 and so on
			// while a key is held. Any new key press restarts this cycle.
			_lastPressedTime = Time.time;
			ExecuteMethodsWhenActivationKeysArePressed();
		}
		else if (Input.anyKey
			&& (Time.time - _lastPressedTime >= _delay))
		{
			// Advancing by the delay just waited rather than resetting to now keeps repeats from
			// drifting.
			_lastPressedTime += _delay;
			_delay = _repetitionDelay;
			ExecuteMethodsWhenActivationKeysArePressed();
		}
	}

	private void ExecuteMethodsWhenActivationKeysArePressed()
	{
		foreach(KeyboardEvent keyboardEvent in _keyboardEvents)
		{
			// An event with no activation keys stays true and fires on every press and every
			// repeat.
			bool shouldExecute = true;
			foreach(KeyCode key in keyboardEvent.ActivationKeys)
			{
				if (!Input.GetKey(key))
				{
					shouldExecute = false;
					break;
				}
			}
			if (shouldExecute)
			{
				keyboardEvent.MethodsToExecute.Invoke();
			}
		}
	}
}
