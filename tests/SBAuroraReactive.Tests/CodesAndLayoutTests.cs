using System;
using System.Runtime.InteropServices;
using SBAuroraReactive;
using Xunit;

public class CodesAndLayoutTests
{
    [Fact]
    public void FixedCodesAndLayoutsHold()
    {
        // Enum codes and struct sizes are fixed, so a changed value or field layout fails here.
        Assert.Equal(1000u, (uint)LedPattern.Cosmic);
        Assert.Equal(0xFFFFFFFEu, (uint)LedPattern.FollowGlobal);
        Assert.Equal(0x80000001u, (uint)Mouse_LEDIndex.Logo);
        Assert.Equal(126u, (uint)Keyboard_LEDIndex.Logo);
        Assert.Equal(LedPatternDirectionFlag.Looping, default(PatternTiming).directionFlag);
        // Zero, the default, is not a named direction.
        Assert.False(Enum.IsDefined(typeof(LedPatternDirection), default(LedPatternDirection)));

        Assert.Equal(typeof(byte), Enum.GetUnderlyingType(typeof(MasterLedState)));
        Assert.Equal(4, Marshal.SizeOf<LedColour>());
        Assert.Equal(4, Marshal.SizeOf<DeviceId>());
        Assert.Equal(16, Marshal.SizeOf<LedPayloadData>());
        Assert.Equal(20, Marshal.SizeOf<PatternTiming>());
    }
}
