/// <summary>
/// String constants for four mode names, each value equal to its identifier.
/// </summary>
public class WebModeFrom
{
    public const string Elimination = "Elimination";
    public const string SoloRun = "SoloRun";
    public const string Classic = "Classic";
    public const string NextLevel = "NextLevel";
}
