// Stands in for System.Speech.Synthesis (the Windows speech engine, which Mono does not have).
// Speak writes the text to standard output instead of saying it.
using System;

namespace System.Speech.Synthesis
{
    public sealed class SpeechSynthesizer : IDisposable
    {
        public void Speak(string textToSpeak)
        {
            Console.WriteLine(textToSpeak);
        }

        public void Dispose()
        {
        }
    }
}
