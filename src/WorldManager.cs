/*
 * Singleton that maintains an endless world along the z axis around the player. StartWorld runs
 * once to compute the view bounds, place the far planes, set up the pools and create the first
 * regions. UpdateWorld runs every frame after that: it refreshes the front and rear z bounds from
 * the player's position, updates each region, removes the oldest region once it is emptied, and
 * appends regions while the newest one reports its creation as complete. RecenterWorldIfNeeded
 * shifts the regions and the player back by a fixed amount once the player passes a z threshold.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldManager : MonoBehaviour
{
    private static WorldManager _instance;
    public static WorldManager Instance => _instance;

    [SerializeField] private PoolManager _chunksPoolManager;
    public PoolManager ChunksPoolManager => _chunksPoolManager;

    [SerializeField] private PoolManager _obstaclesPoolManager;
    public PoolManager ObstaclesPoolManager => _obstaclesPoolManager;

    [SerializeField] private GameObject _supermarketEntry;

    [SerializeField] private GameObject _regionPrefab;
    private int _regionsCount = 0;

    [SerializeField] private GameObject _checkpointPrefab;
    public GameObject CheckpointPrefab => _checkpointPrefab;

    [SerializeField] private GameObject _warningSignPrefab;
    [SerializeField] private Material[] _signMaterials;
    /// <summary>
    /// Random.Range's int overload excludes its upper bound, so any assigned material can be
    /// picked. Returns null when none are set.
    /// </summary>
    public Material RandomSignMaterial => _signMaterials.Length > 0 ? _signMaterials[Random.Range(0, _signMaterials.Length)] : null;
    public GameObject WarningSign => _warningSignPrefab;

    [SerializeField] private GameObject _farPlanePrefab;
    /// <summary>
    /// Once the player's z reaches this value, RecenterWorldIfNeeded shifts the regions and the
    /// player by -1000.
    /// </summary>
    private const float _recenteringDistance = 500f;
    private float _zFarFront;
    public float ZFarFront => _zFarFront;
    private float _zFarBack;
    public float ZFarBack => _zFarBack;
    private GameObject _frontPlane;
    private GameObject _backPlane;

    private List<Region> _regions = new List<Region>();

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            return;
        }

        // A second WorldManager removes only this component, not its GameObject.
        Destroy(this);
    }

    /// <summary>
    /// Called at the beginning of the App's Level Scene, to init WorldManager
    /// </summary>
    public void StartWorld()
    {
        // UpdateZFar must come first, because CreateFarPlanes positions the planes from the z
        // bounds it computes.
        UpdateZFar();
        CreateFarPlanes();
        InitPoolManagers();
        CreateNewRegionIfNeeded();
    }

    /// <summary>
    /// Called at RunningState.Update(), before Player.Update(), to update the world based on player's position
    /// </summary>
    public void UpdateWorld()
    {
        // The bounds are refreshed first, so the supermarket check and the region steps after it
        // all run against this frame's player position.
        UpdateZFar();
        DeleteSupermarketEntryIfNeeded();
        foreach (Region r in _regions)
        {
            r.UpdateRegion();
        }
        DeleteOldestRegionIfNeeded();
        CreateNewRegionIfNeeded();

        // Update pooled objects
        Chunk.UpdateChunks();
        Obstacle.UpdateObstacles();
    }

    /// <summary>
    /// Recenter the game when the player is too far 
    /// </summary>
    public void RecenterWorldIfNeeded()
    {
        Vector3 playerPos = PlayerController.Instance.PlayerPos;
        if (playerPos.z >= _recenteringDistance)
        {
            float recenteringAmount = -1000;
            foreach (Region r in _regions)
            {
                r.Recenter(recenteringAmount);
            }
            PlayerController.Instance.Recenter(recenteringAmount);
        }
    }

    public void SetFarPlanesActivationState(bool value)
    {
        if (_frontPlane != null)
            _frontPlane.SetActive(value);

        if (_backPlane != null)
            _backPlane.SetActive(value);
    }

    /// <summary>
    /// Update _zFarFront and _zFarBack. This is where the player needs to arrive to trigger new chunk wave.
    /// </summary>
    private void UpdateZFar()
    {
        Vector3 playerPos = PlayerController.Instance.PlayerPos;
        // For example, a player at z 20 with RenderDistance 50 gives a front bound of 71 and a
        // rear bound of -31.
        _zFarFront = playerPos.z + GameManager.Instance.RenderDistance + 1;
        _zFarBack = playerPos.z - (GameManager.Instance.RenderDistance + 1);

        UpdateFarPlanes();
    }

    private void UpdateFarPlanes()
    {
        // While far planes are turned off, the planes stay where they were last placed.
        if (!GameManager.Instance.FarPlanesAreActivated)
            return;

        if (_frontPlane != null)
            _frontPlane.transform.position = new Vector3(0, 0, _zFarFront);

        if (_backPlane != null)
            _backPlane.transform.position = new Vector3(0, 0, _zFarBack);
    }

    private void CreateFarPlanes()
    {
        _frontPlane = Instantiate(_farPlanePrefab, transform);
        // Translate offsets the new plane from its spawn position by the current front bound.
        _frontPlane.transform.Translate(new Vector3(0, 0, _zFarFront));
        _frontPlane.GetComponent<MeshRenderer>().material.color = RenderSettings.fogColor;
        _frontPlane.name = "Front Plane";

        _backPlane = Instantiate(_farPlanePrefab, transform);
        _backPlane.transform.Translate(new Vector3(0, 0, _zFarBack));
        // Flipped 180 degrees around x so it faces the opposite way from the front plane.
        _backPlane.transform.Rotate(new Vector3(180, 0, 0));
        _backPlane.GetComponent<MeshRenderer>().material.color = RenderSettings.fogColor;
        _backPlane.name = "Back Plane";
    }

    private void InitPoolManagers()
    {
        _chunksPoolManager.GetComponent<PoolManager>().Init();
        _obstaclesPoolManager.GetComponent<PoolManager>().Init();
    }

    /// <summary>
    /// Create new regions until the last region is still being created
    /// </summary>
    private void CreateNewRegionIfNeeded()
    {
        while (true)
        {
            // Check if a new region is needed
            Region lastRegion = _regions.Count > 0 ? _regions[_regions.Count - 1] : null;
            // Stops as soon as the newest region is still being created, so at most one unfinished
            // region exists at the end of the loop.
            if (lastRegion != null && !lastRegion.IsRegionCreationCompleted)
            {
                break;
            }

            // Create new Region and add it to the list
            Region newRegion = Instantiate(_regionPrefab, transform).GetComponent<Region>();
            newRegion.gameObject.name = string.Format("Region {0}", ++_regionsCount);
            // Each region starts where the previous one ends. A last region at z 0 with length 100
            // puts the next one at 100, and the first region starts at 0.
            float regionStartPosition = lastRegion == null ? 0 : lastRegion.gameObject.transform.position.z + lastRegion.RegionLength;
            newRegion.Init(regionStartPosition);
            _regions.Add(newRegion);
        }
    }

    /// <summary>
    /// Delete the oldest region once it has been emptied
    /// </summary>
    private void DeleteOldestRegionIfNeeded()
    {
        // Relies on StartWorld having created a region. The create step that follows each deletion
        // refills a list left empty, and at most one region is removed per call.
        Region oldestRegion = _regions[0];
        if (oldestRegion.IsRegionEmptied)
        {
            oldestRegion.DeleteEmptyRegion();
            _regions.RemoveAt(0);
        }
    }

    private void DeleteSupermarketEntryIfNeeded()
    {
        if (_supermarketEntry == null)
            return;

        // The entry is destroyed once the rear bound passes z 0, for example once the player is
        // past z 51 with RenderDistance 50. After that, Unity's null check makes this method
        // return at once.
        if (ZFarBack <= 0)
            return;

        Destroy(_supermarketEntry);
    }
}
