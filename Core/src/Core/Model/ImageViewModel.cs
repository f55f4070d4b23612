using CORE.ViewModels;
using ReactiveUI;
using System;

namespace Core.Model
{
    /// <summary>
    /// Display settings for a single image load: source, placeholder, downsampling and transform.
    /// </summary>
    public class ImageViewModel : ReactiveObject
    {
        /// <summary>
        /// Clear image when Url is not valid
        /// </summary>
        public bool CleanOnInvalid { get; set; }
        /// <summary>
        /// Image Url 
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// Source storage type
        /// </summary>
        public StorageType Storage { get; set; }
        /// <summary>
        /// Image has Alpha channel
        /// </summary>
        public bool HaveAlpha { get; set; }
        /// <summary>
        /// Image shown when loading fails.
        /// </summary>
        public ImageViewModel ErrorPlaceholder { get; set; }

        private float _cornerRadius;
        public float CornerRadius
        {
            get { return _cornerRadius; }
            set
            {
                _cornerRadius = value;

                // A nonzero radius switches Transform to RoundCorner; setting it back to zero
                // leaves the earlier transform in place.
                if (HaveRoundCorners)
                    Transform = ImageTransform.RoundCorner;
            }
        }
        /// <summary>
        /// Any radius whose magnitude is above float.Epsilon counts as rounded, negative values
        /// included.
        /// </summary>
        public bool HaveRoundCorners => Math.Abs(CornerRadius) > float.Epsilon;
        public ImageTransform Transform { get; set; }
        
        /// <summary>
        /// Zero here leaves the image at its natural size.
        /// </summary>
        public int DownsampleHeight { get; set; }
        public int DownsampleWidth { get; set; }
    }

}
