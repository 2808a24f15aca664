using System.Runtime.InteropServices;
using System.Windows.Input;

/// <summary>
/// Presses and releases one key, as if typed, so that a mouse side button acts as an arrow key.
/// </summary>
internal static class KeyboardSimulator
{
    private const uint KeyUp = 0x0002;

    [DllImport("user32.dll")]
    private static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, System.UIntPtr extraInfo);

    public static void PressKey(Key key)
    {
        byte virtualKey = (byte)KeyInterop.VirtualKeyFromKey(key);
        keybd_event(virtualKey, 0, 0, System.UIntPtr.Zero);
        keybd_event(virtualKey, 0, KeyUp, System.UIntPtr.Zero);
    }
}
