/*
 * Builds a PatternTiming for a looping left-to-right wave and writes its fields. It then prints
 * chosen enum members as hex codes and the unmanaged sizes of several types.
 */
using System;
using System.Runtime.InteropServices;
using SBAuroraReactive;

// Fills a PatternTiming from the doc comment's own example (2000 ms = 30 cycles per minute),
// then prints the fixed codes and the struct sizes that callers rely on.
class Program
{
    static void Main()
    {
        // The minute holds 60000 ms, so a 2000 ms period gives 30 cycles per minute. The two
        // period fields are set separately, so changing one means recomputing the other.
        var timing = new PatternTiming
        {
            pattern = LedPattern.Wave,
            direction = LedPatternDirection.LeftToRight,
            directionFlag = LedPatternDirectionFlag.Looping,
            periodicTimeInMs = 2000,
            periodicTimeInCyclesPerMinute = 60000 / 2000
        };
        Console.WriteLine($"PatternTiming: {timing.pattern} {timing.direction} {timing.directionFlag}, {timing.periodicTimeInMs} ms = {timing.periodicTimeInCyclesPerMinute} cycles per minute");

        Console.WriteLine("Fixed codes:");
        // Convert.ToUInt64 takes each enum's numeric value, and the X format prints it in hex, so
        // 255 prints as 0xFF. A member with a negative value would make Convert.ToUInt64 throw.
        foreach (Enum code in new Enum[] { LedPattern.Cosmic, LedPattern.FollowGlobal, LedPattern.Unknown,
                                           LedPatternDirection.NotApplicable, LedPatternDirectionFlag.Looping,
                                           Mouse_LEDIndex.Logo, Mouse_LEDIndex.Wheel, Keyboard_LEDIndex.Logo, MasterLedState.On })
            Console.WriteLine($"  {code.GetType().Name}.{code} = 0x{Convert.ToUInt64(code):X}");

        Console.WriteLine("Struct sizes:");
        // Marshal.SizeOf rejects enum types, so for an enum it measures the underlying integer
        // type instead. Structs are measured in their unmanaged layout.
        foreach (Type t in new[] { typeof(LedColour), typeof(DeviceId), typeof(ProfileID), typeof(TimerSettings),
                                   typeof(LedPayloadData), typeof(PatternTiming), typeof(MasterLedState) })
            Console.WriteLine($"  {t.Name}: {Marshal.SizeOf(t.IsEnum ? Enum.GetUnderlyingType(t) : t)} bytes");
    }
}
