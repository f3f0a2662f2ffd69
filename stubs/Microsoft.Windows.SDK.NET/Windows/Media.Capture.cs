// Stand-in for Windows.Media.Capture (Windows API projection): the teacher app imports the namespace
// (App.xaml.cs) and calls none of its members.
namespace Windows.Media.Capture;

/// <summary>
/// Camera and microphone capture; no member is called.
/// </summary>
public sealed class MediaCapture
{
}
