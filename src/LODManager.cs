/*
 * Picks a detail level for a chunk from the player's distance along z and forwards level changes
 * to every LODComponent under it. Thresholds are tested in ascending order, and Update only
 * forwards a change when the level differs from the stored one.
 */
using System.Collections.Generic;
using UnityEngine;

public class LODManager : MonoBehaviour
{
	[SerializeField] private int _lod0;
	[SerializeField] private int _lod1;
	[SerializeField] private int _lod2;

	private LOD _currentLod;
	private Chunk _chunk;
	private List<LODComponent> _lodComponents = new List<LODComponent>();

	private void Start()
	{
		_chunk = GetComponent<Chunk>();
		// The starting level is computed before the components are initialised so that they show
		// the right renderer from the first frame.
		_currentLod = CalculateTargetLod(CalculateDistanceToChunk());

		foreach(LODComponent lodComponent in GetComponentsInChildren<LODComponent>())
		{
			_lodComponents.Add(lodComponent.Init(_currentLod));
		}
	}

	private void Update()
	{
		LOD targetLod = CalculateTargetLod(CalculateDistanceToChunk());
		if (targetLod == _currentLod)
		{
			return;
		}
		foreach (LODComponent lodComponent in _lodComponents)
		{
			// The old level is passed along so each component can disable the renderer that is
			// currently shown.
			lodComponent.SwitchLod(_currentLod, targetLod);
		}
		_currentLod = targetLod;
	}

	private float CalculateDistanceToChunk()
	{
		// Only z is measured, and half the chunk depth is subtracted, giving the distance to the
		// chunk's nearest edge. The result is negative when the player is inside the chunk.
		return Mathf.Abs(_chunk.transform.position.z - PlayerController.Instance.PlayerPos.z) - _chunk.Goad.HalfSize.z;
	}

	/// <summary>
	/// For example, with thresholds 20, 50 and 100, a distance of 30 gives Lod1 and a distance of
	/// 120 gives Culled.
	/// </summary>
	private LOD CalculateTargetLod(float distanceToChunk)
	{
		if (distanceToChunk < _lod0)
		{
			return LOD.Lod0;
		}
		if (distanceToChunk < _lod1)
		{
			return LOD.Lod1;
		}
		if (distanceToChunk < _lod2)
		{
			return LOD.Lod2;
		}
		return LOD.Culled;
	}
}
