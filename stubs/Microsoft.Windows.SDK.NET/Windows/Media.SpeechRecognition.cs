// Stand-in for Windows.Media.SpeechRecognition (Windows API projection): the teacher app's speech
// interface (ISpeechToTextService.cs) imports the namespace; its Windows recogniser
// (Platforms/SpeechToTextService.cs) is built only for Windows.
namespace Windows.Media.SpeechRecognition;

/// <summary>
/// The speech recogniser; no member is called off Windows.
/// </summary>
public sealed class SpeechRecognizer
{
}
