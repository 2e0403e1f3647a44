// Stands in for WindowsInput (the InputSimulator keyboard-injection library, Windows only).
// Key strokes are not sent anywhere.
using WindowsInput.Native;

namespace WindowsInput
{
    public interface IKeyboardSimulator
    {
        IKeyboardSimulator ModifiedKeyStroke(VirtualKeyCode modifierKeyCode, VirtualKeyCode keyCode);
    }

    public class InputSimulator
    {
        public IKeyboardSimulator Keyboard { get; } = new KeyboardSimulator();

        private sealed class KeyboardSimulator : IKeyboardSimulator
        {
            public IKeyboardSimulator ModifiedKeyStroke(VirtualKeyCode modifierKeyCode, VirtualKeyCode keyCode)
            {
                return this;
            }
        }
    }
}

namespace WindowsInput.Native
{
    public enum VirtualKeyCode
    {
        VK_H = 0x48,
        LWIN = 0x5B,
    }
}
