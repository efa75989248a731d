/*
 * Declares plain value structs whose public fields group colour, device, profile, timer and
 * pattern-timing settings; none has methods, so a default instance has every field zero.
 */
namespace SBAuroraReactive
{
    public struct LedColour
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;
    }
    public struct DeviceId
    {
        public ushort vid;
        public ushort pid;
    }

    public struct ProfileID
    {
        public uint main;
        public uint sub;
    }

    public struct TimerSettings
    {
        public uint dueTimeMs;
        public uint periodicTimeDesiredMs;
    }

    public struct LedPayloadData
	{
        public uint opaqueSize;
        public ulong opaqueData;
    }

    /// <summary>
    /// A default PatternTiming has pattern None and direction 0, which is no named
    /// LedPatternDirection.
    /// </summary>
    public struct PatternTiming
    {
        public LedPattern pattern;
        public LedPatternDirection direction;
        public LedPatternDirectionFlag directionFlag;
        public uint periodicTimeInMs;
        public uint periodicTimeInCyclesPerMinute;
    }

}
