// Stand-in for Microsoft.UI.Dispatching (Windows App SDK): the teacher app's speech interface
// (ISpeechToTextService.cs) imports the namespace and calls none of its members.
namespace Microsoft.UI.Dispatching;

/// <summary>
/// The UI thread's work queue; no member is called.
/// </summary>
public sealed class DispatcherQueue
{
}
