using UnityEngine;


/// <summary>
/// One stretch of aisle that grows chunk by chunk up to a target length, then holds obstacles and
/// one checkpoint until everything has moved past ZFarBack.
/// </summary>
public class Region : MonoBehaviour
{
    [SerializeField] private GameObject _chunksParent;
    [SerializeField] private GameObject _obstaclesParent;

    private bool _isChunkCreationCompleted;
    private bool _isObstacleCreationCompleted;
    private bool _isCheckpointQueuedOrCreated;
    private bool _isRegionEmptied;
    private float _regionLength;
    private float _targetRegionLength;
    private float _currentObstacleSpacing;
    private float _nextObstacleLocalZ;
    private int _chunkID;
    private int _obstacleID;
    private GameObject _checkpoint;


    /// <summary>
    /// Completion needs chunks, obstacles and a queued checkpoint; obstacles count as complete when
    /// they are switched off.
    /// </summary>
    public bool IsRegionCreationCompleted => _isChunkCreationCompleted && _isObstacleCreationCompleted && _isCheckpointQueuedOrCreated;
    public bool IsRegionEmptied => _isRegionEmptied;
    public float RegionLength => _regionLength;
    public GameObject Checkpoint { get { return _checkpoint; } set { _checkpoint = value; } }


    public void Init(float z)
    {
        gameObject.transform.position = new Vector3(0f, 0f, z);

        _currentObstacleSpacing = Variables.Instance.ObstacleSpacing;

        ResetObstacles();

        RecalculateTargetRegionLength();

        SpawnNewChunks();
        SpawnNewObstacles();
    }

    // Updates length of the region and spawns new chunks and obstacles if needed, deletes chunks and obstacles
    public void UpdateRegion()
    {
        RecalculateTargetRegionLength();

        DeleteOldChunks();
        SpawnNewChunks();

        TryToSpawnCheckpoint();

        ClearObstaclesIfNeeded();

        DeleteOldObstacles();
        SpawnNewObstacles();
    }

    public void Recenter(float offset)
    {
        Vector3 position = transform.position;

        transform.position = new Vector3(position.x, position.y, position.z + offset);
    }


    // Make sure you have created any region or you have properly filled the queue before
    public void DeleteEmptyRegion()
    {
        // Pooled obstacles are pushed back rather than destroyed, and each push removes the child,
        // so the loop ends once the parent is empty.
        if (!_isRegionEmptied) { Debug.LogWarning($"Deleting not fully emptied region '{gameObject.name}', which might cause errors or unintended behaviours."); }

        // Delete obstacles
        while (_obstaclesParent.transform.childCount > 0)
        {
            GameObject obstacle = _obstaclesParent.transform.GetChild(0).gameObject;

            obstacle.GetComponent<Obstacle>().RemoveReference();

            WorldManager.Instance.ObstaclesPoolManager.PushBack(obstacle);
        }

        // Delete checkpoint objects
        Destroy(_checkpoint);

        // Delete region object itself
        Destroy(gameObject);
    }


    private void RecalculateTargetRegionLength()
    {
        // The length is frozen once chunks are complete, so later speed changes do not affect a
        // finished region.
        if (_isChunkCreationCompleted) { return; }

        // Length is the distance covered in TargetRegionTravelTime at the current speed, never
        // under 40; e.g. 2 m/s for 30 s gives 60.
        _targetRegionLength = Mathf.Max(40f, PlayerController.Instance.RealSpeed * GameManager.Instance.TargetRegionTravelTime);
    }

    // Let Obstacle Spacing == 3;     let PlayerZ - RegionZ == 250;     let NeutralDistance == 10;     let SpawnRange == 350
    // 250 / 3 gives ~83.3 obstacles so you want to start spawning first obstacle at ~83.3
    // You basically want to have the expected value of number of obstacles before player to equal the expected value of number of obstacles to spawn by a region
    //   expected value of number of obstacles before player = expected value of number of obstacles to spawn by a region
    //   expected value of number of obstacles before player = region length / spacing
    //   number of obstacles to spawn by a region = region length - player distance from beginnging of the region / spacing
    private float CalculateObstacleStartingZ()
    {
        float playerZ = PlayerController.Instance.PlayerPos.z;

        // Only the region the player is standing in starts obstacles just ahead of the player;
        // others start after the checkpoint neutral gap.
        if (transform.position.z <= playerZ && transform.position.z + RegionLength >= playerZ)
        {
            return playerZ - transform.position.z + GameManager.Instance.ObstacleNeutralDistanceAroundPlayer; // Approx 83
        }
        else
        {
            return GameManager.Instance.ObstacleNeutralDistanceAroundCheckpoints;
        }
    }

    // Spawn New Chunk and apply reference, if the end of the generation has not already been reached
    // Takes transform and environment data into account
    private void SpawnNewChunks()
    {
        if (_isChunkCreationCompleted) { return; }

        while (true)
        {
            // The last chunk may overshoot the target, as length is added in whole chunks.
            if (_regionLength >= _targetRegionLength)
            {
                _isChunkCreationCompleted = true;
                return;
            }

            // Stops at the visible front edge and resumes on a later update once it moves forward.
            if (transform.position.z + _regionLength >= WorldManager.Instance.ZFarFront)
            {
                return;
            }

            Vector3 position = new(0f, 0f, transform.position.z + _regionLength);

            GameObject chunk = WorldManager.Instance.ChunksPoolManager.PullRandom(_chunksParent.transform, position);

            chunk.name = $"Chunk {++_chunkID}";
            chunk.GetComponent<Chunk>().AddReference();

            _regionLength += chunk.GetComponent<Chunk>().ChunkLength;
        }
    }

    // Delete Chunks which are deemed to be too far in the past
    private void DeleteOldChunks()
    {
        while (true)
        {
            // Emptied only after creation has finished; an empty parent before that just means no
            // chunks yet.
            if (_chunksParent.transform.childCount == 0)
            {
                if (_isChunkCreationCompleted)
                {
                    _isRegionEmptied = true;
                }

                return;
            }

            GameObject chunk = _chunksParent.transform.GetChild(0).gameObject;
            float chunkLength = chunk.GetComponent<Chunk>().ChunkLength;

            // Children are ordered oldest first, so the first chunk still reaching ZFarBack ends
            // the loop.
            if (chunk.transform.position.z + chunkLength >= WorldManager.Instance.ZFarBack)
            {
                return;
            }

            chunk.GetComponent<Chunk>().RemoveReference();

            WorldManager.Instance.ChunksPoolManager.PushBack(chunk);
        }
    }


    private void TryToSpawnCheckpoint()
    {
        if (!_isChunkCreationCompleted) { return; }
        if (_isCheckpointQueuedOrCreated) { return; }

        CheckpointsManager.Instance.EnqueueCheckpointCreation(this);
        _isCheckpointQueuedOrCreated = true;
    }


    // Spawn New Obstacle and apply reference, if the end of the generation has not already been reached
    // Maintains distance from the end of the region taking spawnpoint calculated in CalculateObstacleStartingZ() into account
    // Maintains randomized lateral spawnpoint
    // Takes transform and environment data into account
    private void SpawnNewObstacles()
    {
        if (!Variables.Instance.ObstaclesAreActivated) { _isObstacleCreationCompleted = true; return; }
        // A region fully behind the player spawns nothing, so obstacles never appear where they
        // could not be reached.
        if (IsBehindPlayer()) { return; }

        while (true)
        {
            if (_isObstacleCreationCompleted)
            {
                return;
            }

            // In case ChunkCreation was completed, further spawning of obstacles is unneeded past the point where DistanceToTheRegionEndTriggerPoint is maintained
            if (_isChunkCreationCompleted && _nextObstacleLocalZ > _regionLength - GameManager.Instance.ObstacleNeutralDistanceAroundCheckpoints)
            {
                _isObstacleCreationCompleted = true;
                return;
            }

            float z = transform.position.z + _nextObstacleLocalZ;

            if (z > WorldManager.Instance.ZFarFront)
            {
                return;
            }

            float randomLateralRange = GameManager.Instance.LateralRange;

            float x = Random.Range(-randomLateralRange, randomLateralRange);

            Vector3 position = new(x, 0f, z);

            GameObject obstacle = WorldManager.Instance.ObstaclesPoolManager.PullRandom(_obstaclesParent.transform, position);

            obstacle.name = $"Obstacle {++_obstacleID}";
            obstacle.GetComponent<Obstacle>().AddReference();

            _nextObstacleLocalZ += Variables.Instance.ObstacleSpacing;
        }
    }

    // Delete Obstacles which are deemed to be too far in the past
    private void DeleteOldObstacles()
    {
        while (true)
        {
            if (_obstaclesParent.transform.childCount == 0) { return; }

            GameObject obstacle = _obstaclesParent.transform.GetChild(0).gameObject;
            float obstacleHalfZ = obstacle.GetComponent<GameObjectAdditionalData>().HalfSize.z;

            if (obstacle.transform.position.z + obstacleHalfZ >= WorldManager.Instance.ZFarBack)
            {
                return;
            }

            obstacle.GetComponent<Obstacle>().RemoveReference();
            WorldManager.Instance.ObstaclesPoolManager.PushBack(obstacle);
        }
    }

    private void ClearObstaclesIfNeeded()
    {
        // An exact float comparison on purpose: any new spacing, once it has passed through the
        // delay, rebuilds the obstacles from the start point.
        if (_currentObstacleSpacing != Variables.Instance.ObstacleSpacing)
        {
            ResetObstacles();
            _currentObstacleSpacing = Variables.Instance.ObstacleSpacing;
            return;
        }

        if (Variables.Instance.ObstaclesAreActivated)
        {
            // Make sure it starts from the first one when the obstacles are disabled and enabled again
            // Make sure you are not resetting it every frame
            if (_obstacleID == 0)
            {
                ResetObstacles();
            }
        }
        else
        {
            // Skip if already cleared
            if (_obstacleID == 0) { return; }

            ResetObstacles();
        }
    }

    private void ResetObstacles()
    {
        for (int i = _obstaclesParent.transform.childCount - 1; i >= 0; i--)
        {
            GameObject obstacle = _obstaclesParent.transform.GetChild(i).gameObject;

            obstacle.GetComponent<Obstacle>().RemoveReference();
            WorldManager.Instance.ObstaclesPoolManager.PushBack(obstacle);
        }

        _obstacleID = 0;
        _isObstacleCreationCompleted = false;
        // Recomputed from the player position at the time of the reset, so new obstacles start
        // ahead of the player.
        _nextObstacleLocalZ = CalculateObstacleStartingZ();
    }

    private bool IsBehindPlayer()
    {
        return transform.position.z + RegionLength < PlayerController.Instance.PlayerPos.z;
    }
}
