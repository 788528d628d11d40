/*
 * Holds image settings as get/set properties over private fields: sizes for avatar, product list
 * and product detail pictures, a maximum image size, a default image quality, and flags for
 * picture zoom, multiple thumbnail directories and absolute image paths. It extends
 * BaseEllevikModel and implements ISettingsModel.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Media
{
    public record MediaSettingsModel : BaseEllevikModel, ISettingsModel
    {
        /// <summary>
        /// The size and quality fields have no range checks, so zero or negative ints are stored
        /// exactly as given.
        /// </summary>
        int avatarPictureSize;
        int productListPictureSize;
        int productDetailPictureSize;
        bool defaultPictureZoomEnabled;
        int maximumImageSize;
        int defaultImageQuality;
        bool multipleThumbDirectories;
        bool useAbsoluteImagePath;
        public int AvatarPictureSize { get => avatarPictureSize; set => avatarPictureSize = value; }
        public int ProductListPictureSize { get => productListPictureSize; set => productListPictureSize = value; }
        public int ProductDetailPictureSize { get => productDetailPictureSize; set => productDetailPictureSize = value; }
        public bool DefaultPictureZoomEnabled { get => defaultPictureZoomEnabled; set => defaultPictureZoomEnabled = value; }
        public int MaximumImageSize { get => maximumImageSize; set => maximumImageSize = value; }
        public int DefaultImageQuality { get => defaultImageQuality; set => defaultImageQuality = value; }
        public bool MultipleThumbDirectories { get => multipleThumbDirectories; set => multipleThumbDirectories = value; }
        public bool UseAbsoluteImagePath { get => useAbsoluteImagePath; set => useAbsoluteImagePath = value; }
    }
}
