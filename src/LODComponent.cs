/*
 * Switches an object between detail levels by enabling one child MeshRenderer at a time. Init
 * collects the renderers and shows the one for the starting level. After that, LODManager calls
 * SwitchLod with the previous and new levels, so this component never stores the current level
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class LODComponent : MonoBehaviour
{
	[SerializeField] private bool _cullable = true;

	private List<MeshRenderer> _lods = new List<MeshRenderer>();

	/// <summary>
	/// Every child renderer is disabled and stored in the order GetComponentsInChildren returns
	/// them, and that order is the LOD index.
	/// </summary>
	public LODComponent Init(LOD currentLodLevel)
	{
		foreach (MeshRenderer lodRenderer in GetComponentsInChildren<MeshRenderer>())
		{
			lodRenderer.enabled = false;
			_lods.Add(lodRenderer);
		}

		// A non-cullable object is always shown: a Culled level is capped to the last renderer.
		if ((!_cullable) || (currentLodLevel != LOD.Culled))
		{
			currentLodLevel = CapLod(currentLodLevel);
			SetLodActivationState(currentLodLevel, true);
		}

		return this; // To chain method calls;
	}

	/// <summary>
	/// With a cullable object, entering Culled only hides the old renderer and leaving Culled only
	/// shows the new one. Otherwise levels that cap to the same renderer need no change.
	/// </summary>
	public void SwitchLod(LOD from, LOD to) // Most optimized version
	{
		LOD fromCapped = CapLod(from);
		LOD toCapped = CapLod(to);

		if (_cullable)
		{
			if (to == LOD.Culled)
			{
				SetLodActivationState(fromCapped, false);
				return;
			}
			else if (from == LOD.Culled)
			{
				SetLodActivationState(toCapped, true); // to being the new _currentLod
				return;
			}

			// Else nothing to do here
		}

		if (fromCapped == toCapped)
		{
			return;
		}

		SetLodActivationState(fromCapped, false);
		SetLodActivationState(toCapped, true); // to being the new _currentLod
	}

	/// <summary>
	/// Levels at or beyond the renderer count map to the last renderer. For example, with two
	/// renderers any level valued 2 or more uses index 1.
	/// </summary>
	private LOD CapLod(LOD lod) => ((int)lod < _lods.Count) ? lod : (LOD)(_lods.Count - 1);

	private void SetLodActivationState(LOD targetLod, bool active) => _lods[(int)targetLod].enabled = active;
}
