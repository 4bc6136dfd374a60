/// <summary>
/// Which camera projection a touch is read through.
/// </summary>
public enum CamSourceType
{
    perspective,
    orthographic
}
