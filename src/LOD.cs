/// <summary>
/// Four levels, Lod0 through Lod2, then Culled as the last value.
/// </summary>
public enum LOD
{
    Lod0,
    Lod1,
    Lod2,
    Culled
}
