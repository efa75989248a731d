/*
 * Defines the named values for describing LED lighting: the kind of pattern, its direction and
 * whether it loops or bounces, indices of individual mouse and keyboard LEDs, and an on/off master
 * state. Every enum here is backed by uint except MasterLedState, which is a byte, so each value
 * has a fixed width. There is no behaviour or shared state, only constants that other code casts
 * to and from.
 */
namespace SBAuroraReactive
{
    /// <summary>
    /// Real patterns fall in two separate ranges, 0–8 and 1000–1002, while the two highest uint
    /// values are kept as markers rather than patterns.
    /// </summary>
    public enum LedPattern : uint
    {
        None = 0,
        ColourCycle = 1,
        SpectrumAnalyzer = 2,
        Static = 3,
        Wave = 4,
        Pulsate = 5,
        Blink = 6,
        Morph = 7,
        Aurora = 8,
        Cosmic = 1000,
        WaveCycleBounce = 1001,
        Impact = 1002,
        /// <summary>
        /// 0xFFFFFFFE is uint.MaxValue minus one, so FollowGlobal and Unknown both sit far above
        /// any pattern number.
        /// </summary>
        FollowGlobal = 0xFFFFFFFE,
        Unknown = 0xFFFFFFFF
    }

    /// <summary>
    /// Numbering starts at 1, so default(LedPatternDirection), which is 0, matches no named member.
    /// </summary>
    public enum LedPatternDirection : uint
    {
        LeftToRight = 1,
        RightToLeft = 2,
        TopToBottom = 3,
        BottomToTop = 4,
        Clockwise = 5,
        Anticlockwise = 6,
        NotApplicable = 0xFFFFFFFF
    }

    /// <summary>
    /// Looping is 0, so a zero-initialised value reads as Looping rather than NotApplicable.
    /// </summary>
    public enum LedPatternDirectionFlag : uint
    {
        Looping = 0,
        Bouncing = 1,
        NotApplicable = 0xFFFFFFFF
    }

    /// <summary>
    /// Numbered LEDs run contiguously from 0 to 10, while Logo and Wheel have the top bit set
    /// (0x80000001 is 2147483649), which keeps them outside that range.
    /// </summary>
    public enum Mouse_LEDIndex : uint
    {
        LED0 = 0,
        LED1 = 1,
        LED2 = 2,
        LED3 = 3,
        LED4 = 4,
        LED5 = 5,
        LED6 = 6,
        LED7 = 7,
        LED8 = 8,
        LED9 = 9,
        LED10 = 10,
        Logo = 0x80000001,
        Wheel = 0x80000002,
        NotApplicable = 0xFFFFFFFF
    }

    /// <summary>
    /// Values run without gaps from 0 to 126, and the ReservedNN and NonUSNN members fill the
    /// holes, so each numeric suffix equals the value, for example Reserved27 = 27.
    /// </summary>
    public enum Keyboard_LEDIndex : uint
    {
        Esc = 0,
        F1 = 1,
        F2 = 2,
        F3 = 3,
        F4 = 4,
        F5 = 5,
        F6 = 6,
        F7 = 7,
        F8 = 8,
        F9 = 9,
        F10 = 10,
        F11 = 11,
        F12 = 12,
        M1 = 13,
        BackQuote = 14,
        Digit1 = 15,
        Digit2 = 16,
        Digit3 = 17,
        Digit4 = 18,
        Digit5 = 19,
        Digit6 = 20,
        Digit7 = 21,
        Digit8 = 22,
        Digit9 = 23,
        Digit0 = 24,
        Minus = 25,
        Equal = 26,
        Reserved27 = 27,
        Backspace = 28,
        M2 = 29,
        Tab = 30,
        Q = 31,
        W = 32,
        E = 33,
        R = 34,
        T = 35,
        Y = 36,
        U = 37,
        I = 38,
        O = 39,
        P = 40,
        OpenBracket = 41,
        ClosedBracket = 42,
        BackSlash = 43,
        M3 = 44,
        CapsLock = 45,
        A = 46,
        S = 47,
        D = 48,
        F = 49,
        G = 50,
        H = 51,
        J = 52,
        K = 53,
        L = 54,
        Semicolon = 55,
        Apostrophe = 56,
        NonUS57 = 57,
        Enter = 58,
        M4 = 59,
        LeftShift = 60,
        NonUS61 = 61,
        Z = 62,
        X = 63,
        C = 64,
        V = 65,
        B = 66,
        N = 67,
        M = 68,
        Comma = 69,
        Fullstop = 70,
        ForwardSlash = 71,
        Reserved72 = 72,
        RightShift = 73,
        M5 = 74,
        LeftCtrl = 75,
        LeftWindows = 76,
        LeftAlt = 77,
        Reserved78 = 78,
        Reserved79 = 79,
        Space = 80,
        Reserved81 = 81,
        Reserved82 = 82,
        Reserved83 = 83,
        RightAlt = 84,
        Fn = 85,
        Menu = 86,
        RightCtrl = 87,
        Reserved88 = 88,
        Reserved89 = 89,
        Reserved90 = 90,
        Reserved91 = 91,
        Reserved92 = 92,
        Reserved93 = 93,
        PadMinus = 94,
        PadAsterisk = 95,
        PadForwardSlash = 96,
        PadNumLock = 97,
        PageUp = 98,
        Home = 99,
        Insert = 100,
        Reserved101 = 101,
        PadPlus = 102,
        Pad9 = 103,
        Pad8 = 104,
        Pad7 = 105,
        PageDown = 106,
        End = 107,
        Delete = 108,
        PrintScreen = 109,
        Reserved110 = 110,
        Pad6 = 111,
        Pad5 = 112,
        Pad4 = 113,
        Pad1 = 114,
        UpArrow = 115,
        LeftArrow = 116,
        ScrollLock = 117,
        PadEnter = 118,
        Pad3 = 119,
        Pad2 = 120,
        PadFullstop = 121,
        Pad0 =  122,
        RightArrow = 123,
        DownArrow = 124,
        Pause = 125,
        Logo = 126,
        /// <summary>
        /// Uses uint.MaxValue, the same NotApplicable marker as the other uint enums here.
        /// </summary>
        NotApplicable = 0xFFFFFFFF
    }

 

    /// <summary>
    /// Being a byte, a cast from any byte other than 0 or 1 gives an unnamed value.
    /// </summary>
    public enum MasterLedState : byte
    {
        Off = 0,
        On = 1
    }

    
}
