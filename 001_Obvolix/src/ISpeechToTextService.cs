/*
 * Contract for one async speech recognition call, plus events for speech start, end and errors.
 */
using Microsoft.UI.Dispatching;
using System;
using Windows.Foundation;
using Windows.Media.SpeechRecognition;

namespace Obvolix;

public interface ISpeechToTextService
{
    Task<string> RecognizeSpeechAsync();

    event EventHandler OnBeginningOfSpeech;
    event EventHandler OnEndOfSpeech;
    event EventHandler<string> OnError;
}
