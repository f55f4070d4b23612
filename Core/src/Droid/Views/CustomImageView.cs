using Android.Content;
using Android.Util;
using Android.Widget;
using CORE.Extensions;
using CORE.ViewModels;

namespace Droid.Views
{
    /// <summary>
    /// An image view that shows the file or address its ImageViewModel names.
    /// </summary>
    public class CustomImageView : ImageView
    {
        private ImageViewModel _viewModel;

        public CustomImageView(Context context) : base(context)
        {
        }

        public CustomImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// A model without a Url leaves the image as it is, unless it asks to be cleaned on an invalid Url.
        /// </summary>
        public ImageViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                if (value.IsValid())
                    SetImageURI(Android.Net.Uri.Parse(value.Url));
                else if (value == null || value.CleanOnInvalid)
                    SetImageDrawable(null);
            }
        }
    }
}
