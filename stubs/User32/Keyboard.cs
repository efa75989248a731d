// Stand-in for user32.dll's GetAsyncKeyState: the physical key state is not readable here, so a run or a
// test presses and releases keys by virtual-key code.
namespace User32
{
    public static class Keyboard
    {
        static readonly bool[] Down = new bool[256];

        /// <summary>Like GetAsyncKeyState: the high bit (0x8000) is set while the key is down.</summary>
        public static short GetAsyncKeyState(int virtualKey) =>
            Down[virtualKey & 0xFF] ? unchecked((short)0x8000) : (short)0;

        public static void SetKeyDown(int virtualKey, bool down) => Down[virtualKey & 0xFF] = down;

        public static void ReleaseAll() => System.Array.Clear(Down, 0, Down.Length);
    }
}
