/*
 * Caches a GameObject's bounding size and half size for the placement, collision and LOD checks in
 * other classes. The size is measured with ProjectUtils.CalculateSizeOf or supplied directly. If
 * nobody initialises the component, its first Update warns and measures it.
 */
using UnityEngine;

public class GameObjectAdditionalData : MonoBehaviour
{
	private Vector3 _size;
	public Vector3 Size => _size;

	private Vector3 _halfSize;
	public Vector3 HalfSize => _halfSize;

	private bool _isInitialized = false;

	private void Update()
	{
		if (!_isInitialized)
		{
			Debug.LogWarning($"[{GetType().Name}] Component was not initialized and might have created errors.");
			Initialize();
		}
	}

	public GameObjectAdditionalData Initialize()
	{
		RecalculateSize();
		_isInitialized = true;
		return this;
	}

	public GameObjectAdditionalData InitializeWith(Vector3 size)
	{
		_size = size;
		_halfSize = _size / 2f;
		_isInitialized = true;
		return this;
	}

	/// <summary>
	/// Replaces only the depth and keeps the current x and y. Before any other initialisation those
	/// are zero.
	/// </summary>
	public GameObjectAdditionalData InitializeWith(float z)
	{
		return InitializeWith(new Vector3(_size.x, _size.y, z));
	}
	
	private void RecalculateSize()
	{
		_size = ProjectUtils.CalculateSizeOf(gameObject);
		_halfSize = _size/ 2f;
	}
}
