using System.Collections.Generic;
using System.Windows.Forms;
using Aurora.Utilities;

namespace Aurora
{
    /// <summary>
    /// Turns the keys the component tracks (PainterlyBehaviors.vk_keys: Ctrl, Alt, Shift, P, X, 1, 2, 3,
    /// '=', numpad '-') into a brush action: 0 paint (Ctrl or P), 1 erase (Alt or X), 2 smooth (Shift or
    /// 1), 3 push (2), 4 pull (3), 5 restore ('='), 13 edge paint (numpad '-'). A held letter, digit or
    /// sign key wins over a held modifier.
    /// </summary>
    internal static class KeyboardControls
    {
        static readonly int[] Actions = { 0, 1, 2, 0, 1, 2, 3, 4, 5, 13 };
        const int FirstNonModifier = 3;

        /// <summary>Reads each tracked key; returns whether any is down, with the count and one flag per key.</summary>
        public static bool CheckKeys(List<int> vkKeys, List<bool> vkBools, bool keyDown, out int keyCount, out List<bool> pressed)
        {
            pressed = new List<bool>(vkKeys.Count);
            keyCount = 0;
            foreach (int vk in vkKeys)
            {
                bool down = WinKeyState.IsDown((Keys)vk);
                pressed.Add(down);
                if (down) keyCount++;
            }
            return keyCount > 0;
        }

        /// <summary>The action for the held keys, or -1 when none is held.</summary>
        public static int ProcessKeys(List<bool> pressed, int keyCount)
        {
            if (keyCount == 0) return -1;
            for (int i = FirstNonModifier; i < pressed.Count && i < Actions.Length; i++)
                if (pressed[i]) return Actions[i];
            for (int i = 0; i < FirstNonModifier && i < pressed.Count; i++)
                if (pressed[i]) return Actions[i];
            return -1;
        }
    }
}
