// Stand-in for Plugin.Permissions' Android part: the activity hands on the answers of Android's
// permission prompt. The stand-in answers its own requests at once, so nothing waits for them.
namespace Plugin.Permissions
{
    public static class PermissionsResultMixins
    {
        public static void OnRequestPermissionsResult(this PermissionsImplementation permissions, int requestCode, string[] names, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
