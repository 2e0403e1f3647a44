// Stands in for MaxRev.Gdal.Core (the NuGet loader of the native GDAL libraries). There is no native
// GDAL here: the OSGeo.OSR stand-in does its work through ProjNET, so there is nothing to configure.
namespace MaxRev.Gdal.Core
{
    public static class GdalBase
    {
        public static void ConfigureAll()
        {
        }
    }
}
