// Stand-in for the PreciseLocale plug-in, which reads the device's locale: here the region comes
// from this machine's culture settings.
using System.Globalization;

public static class PreciseLocale
{
    public static string GetRegion()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}
