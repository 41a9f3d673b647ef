namespace ZensaRix.Utils;

/// <summary>
/// Finds the cameras attached to this PC and hands out one by index.
/// </summary>
public interface ICameraBoss
{
    Task<IEnumerable<int>> ListCameras();
    ICameraCapture GetCamera(int i);
}

/// <summary>
/// One camera handed out by an <see cref="ICameraBoss"/>.
/// </summary>
public interface ICameraCapture
{
}
