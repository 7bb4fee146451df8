/// <summary>
/// Enum with two instance kinds: Chunk and Obstacle.
/// </summary>
public enum InstanceType
{
    Chunk,
    Obstacle
}
