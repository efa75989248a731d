using System;
using System.Windows.Forms;

namespace Aurora.Utilities
{
    /// <summary>
    /// Key state as Windows reports it to a polling caller (GetAsyncKeyState), read through the User32
    /// stand-in where there is no Windows keyboard.
    /// </summary>
    internal static class WinKeyState
    {
        public static bool IsDown(Keys key) => (User32.Keyboard.GetAsyncKeyState((int)key) & 0x8000) != 0;

        /// <summary>A held key that fires when pressed, again after the initial delay, then at the repeat interval.</summary>
        public sealed class RepeatKey
        {
            readonly Keys _key;
            bool _wasDown;
            long _nextTicks;

            public RepeatKey(Keys key)
            {
                _key = key;
            }

            /// <summary>nowTicks in DateTime ticks (100 ns); true when the key fires at this poll.</summary>
            public bool Consume(long nowTicks, int initialDelayMs, int repeatMs)
            {
                if (!IsDown(_key))
                {
                    _wasDown = false;
                    return false;
                }
                if (!_wasDown)
                {
                    _wasDown = true;
                    _nextTicks = nowTicks + initialDelayMs * TimeSpan.TicksPerMillisecond;
                    return true;
                }
                if (nowTicks < _nextTicks) return false;
                _nextTicks = nowTicks + repeatMs * TimeSpan.TicksPerMillisecond;
                return true;
            }
        }
    }
}
