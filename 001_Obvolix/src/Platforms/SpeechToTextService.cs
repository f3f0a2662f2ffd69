/*
 * Runs Arabic dictation through the Windows speech recognizer and returns the recognized text, or
 * null on any failure. The recognizer is built lazily on the first RecognizeSpeechAsync call: it
 * gets the dictation constraint, compiles it, and subscribes to StateChanged, then stays in
 * _speechRecognizer for later calls. Recognizer state changes become the begin and end events.
 * Every failure goes out through OnError as a message rather than an exception. Dispose
 * unsubscribes and releases the recognizer, so a later call builds a fresh one.
 */
using Microsoft.Maui.Media;
using Windows.Media.SpeechRecognition;

namespace Obvolix.Platforms;

public class SpeechToTextService : ISpeechToTextService, IDisposable
{
    private SpeechRecognizer? _speechRecognizer;

    public event EventHandler? OnBeginningOfSpeech;
    public event EventHandler? OnEndOfSpeech;
    public event EventHandler<string>? OnError;

    public async Task<string?> RecognizeSpeechAsync()
    {
        try
        {
            // The setup block runs only while the field is null, so calls after the first reuse
            // the same recognizer and its compiled constraints.
            if (_speechRecognizer == null)
            {
                // Arabic recognition language
                var language = new Windows.Globalization.Language("ar");
                _speechRecognizer = new SpeechRecognizer(language);

                // Use default dictation grammar
                var topicConstraint = new SpeechRecognitionTopicConstraint(SpeechRecognitionScenario.Dictation, "dictation");
                _speechRecognizer.Constraints.Add(topicConstraint);

                var compilationResult = await _speechRecognizer.CompileConstraintsAsync();
                if (compilationResult.Status != SpeechRecognitionResultStatus.Success)
                {
                    RaiseOnError($"Grammar Compilation Failed: {compilationResult.Status}");
                    return null;
                }

                // StateChanged is subscribed only after compilation succeeds, so begin and end
                // events come only from a recognizer whose constraints compiled.
                _speechRecognizer.StateChanged += SpeechRecognizer_StateChanged;
            }

            // Each call captures and returns one recognition result.
            SpeechRecognitionResult result = await _speechRecognizer.RecognizeAsync();

            if (result.Status == SpeechRecognitionResultStatus.Success)
            {
                return result.Text;
            }
            else
            {
                RaiseOnError($"Recognition failed with status: {result.Status}");
                return null;
            }
        }
        catch (Exception ex)
        {
            // Exceptions are caught and reported like status failures. Callers get null for every
            // kind of failure, so OnError is the only place to tell them apart.
            RaiseOnError($"Exception: {ex.Message}");
            return null;
        }
    }

    private void SpeechRecognizer_StateChanged(SpeechRecognizer sender, SpeechRecognizerStateChangedEventArgs args)
    {
        // Both SpeechDetected and Capturing raise the begin event, so a handler may get it more
        // than once per utterance. States other than these and Idle are ignored.
        if (args.State == SpeechRecognizerState.SpeechDetected || args.State == SpeechRecognizerState.Capturing)
        {
            // Recognizer has started listening
            RaiseOnBeginningOfSpeech();
        }
        else if (args.State == SpeechRecognizerState.Idle)
        {
            // Recognizer stopped
            RaiseOnEndOfSpeech();
        }
    }

    /// <summary>
    /// The null-conditional Invoke makes each raise a no-op when nothing is subscribed.
    /// </summary>
    internal void RaiseOnBeginningOfSpeech() => OnBeginningOfSpeech?.Invoke(this, EventArgs.Empty);
    internal void RaiseOnEndOfSpeech() => OnEndOfSpeech?.Invoke(this, EventArgs.Empty);
    internal void RaiseOnError(string error) => OnError?.Invoke(this, error);

    public void Dispose()
    {
        if (_speechRecognizer != null)
        {
            // The handler is removed before disposal. Nulling the field lets the next
            // RecognizeSpeechAsync rebuild the recognizer.
            _speechRecognizer.StateChanged -= SpeechRecognizer_StateChanged;
            _speechRecognizer.Dispose();
            _speechRecognizer = null;
        }
    }
}
