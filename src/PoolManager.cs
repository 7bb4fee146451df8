/*
 * Keeps a pool of prefab instances as inactive children of this object. Init measures each prefab
 * once and pre-fills the pool. PullRandom hands out a random pooled child under a new parent and
 * position, tops the pool back up to the minimum and activates the instance. PushBack returns an
 * instance. New instances get a GameObjectAdditionalData with the cached size, plus chunk or
 * obstacle setup depending on the instance type.
 */
using UnityEngine;

public class PoolManager : MonoBehaviour
{
	[SerializeField] private InstanceType _instanceType;
	[SerializeField] private int _minimumPoolSize = 1;
	[SerializeField] private int _initialPoolSize = 1;
	[SerializeField] private GameObject[] _choices;
	/// <summary>
	/// Parallel to _choices, so the same random index picks a prefab and its size.
	/// </summary>
	private Vector3[] _sizes;

	public void Init()
	{
		CalculateSizes();
		FillPoolIfNeeded(_initialPoolSize);
	}

	public GameObject PullRandom(Transform newParent, Vector3 instanceNewPosition)
	{
		GameObject selected = SelectRandomInstance();
		// Reparenting removes the instance from this pool's children, so the refill below sees the
		// reduced count.
		selected.transform.parent = newParent;
		selected.transform.position = instanceNewPosition;

		FillPoolIfNeeded(_minimumPoolSize);

		selected.SetActive(true);
		return selected;
	}

	public void PushBack(GameObject instance)
	{
		PlaceInPool(instance, true);
	}

	private void CalculateSizes()
	{
		_sizes = new Vector3[_choices.Length];
		int i = 0;
		foreach (GameObject instance in _choices)
		{
			Vector3 size = ProjectUtils.CalculateSizeOf(instance);
			if (_instanceType == InstanceType.Chunk) // Special case, because chunks length is not the same as their model length
			{
				// A chunk's depth is its ChunkLength, not its mesh bounds.
				size.z = instance.GetComponent<Chunk>().ChunkLength;
			}
			_sizes[i++] = size;
		}
	}

	/// <summary>
	/// The pool's contents are exactly this transform's children.
	/// </summary>
	private GameObject SelectRandomInstance() => transform.GetChild(Random.Range(0, transform.childCount)).gameObject;
	
	private void FillPoolIfNeeded(int poolSize)
	{
		while (transform.childCount < poolSize)
		{
			CreateNewInstance();
		}
	}

	private void CreateNewInstance()
	{
		int randomIndex = Random.Range(0, _choices.Length);
		GameObject prefab = _choices[randomIndex];
		Vector3 size = _sizes[randomIndex];

		GameObject instance = Instantiate(prefab, transform);
		// The cached size is passed in so instances are not measured again one by one.
		GameObjectAdditionalData goad = instance.AddComponent<GameObjectAdditionalData>().InitializeWith(size);

		switch (_instanceType)
		{
			case InstanceType.Chunk:
				instance.GetComponent<Chunk>().SetGoad(goad);
				break;
			case InstanceType.Obstacle:
				instance.AddComponent<Obstacle>().Init();
				break;
		}

		PlaceInPool(instance);
	}

	private void PlaceInPool(GameObject instance, bool reparent = false)
	{
		instance.SetActive(false);
		if (reparent)
		{
			instance.transform.parent = transform;
		}
		// Pooled instances are moved far away as well as deactivated.
		instance.transform.position = new Vector3(-1000, -1000, -1000);
	}
}
