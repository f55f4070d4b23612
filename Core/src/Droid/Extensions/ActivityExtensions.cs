using System.IO;
using System.Threading.Tasks;
using Android.App;
using CORE.ViewModels;
using Droid.Utils;

namespace Droid.Extensions
{
    public static class ActivityExtensions
    {
        /// <summary>
        /// A picture from the gallery, copied to the app's folder as fileName; null when none is picked.
        /// </summary>
        public static async Task<ImageViewModel> GetImageAsync(this Activity activity, string fileName)
        {
            var picked = await ImagePicker.PickAsync(activity);
            if (picked == null) return null;
            var path = Path.Combine(Core.Constants.CachePath, fileName);
            File.Copy(picked, path, true);
            return new ImageViewModel
            {
                Url = path,
                Storage = StorageType.File,
                DownsampleHeight = 720,
                DownsampleWidth = 720,
                Rotation = CORE.BaseActivityExtensions.GetRotateForImage(path)
            };
        }
    }
}
