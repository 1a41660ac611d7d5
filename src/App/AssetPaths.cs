/*
 * Holds one constant that names the default layout asset as a dotted path.
 */
#nullable disable
namespace App
{
    public class AssetPaths
    {
        public const string DefaultLayoutAssetPath = "App.Assets.DefaultLayout.json";
    }
}
