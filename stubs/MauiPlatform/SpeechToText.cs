// Stands in for the platform's speech recognition (a microphone and a recogniser, devices this machine lacks): the
// teacher's app's ISpeechToTextService, registered for DependencyService as a platform registers its own. Each
// recognition waits for the input: the text answered is what was "said"; no text is silence (nothing recognised).
namespace MauiPlatform;

sealed class TypedSpeechToText(PlatformHost host) : Obvolix.ISpeechToTextService
{
    public event EventHandler? OnBeginningOfSpeech;
    public event EventHandler? OnEndOfSpeech;
    public event EventHandler<string>? OnError { add { } remove { } }

    public async Task<string> RecognizeSpeechAsync()
    {
        OnBeginningOfSpeech?.Invoke(this, EventArgs.Empty);
        var text = await host.Ask("microphone: answer with what is said, or nothing for silence", true);
        OnEndOfSpeech?.Invoke(this, EventArgs.Empty);
        return text!;
    }
}
