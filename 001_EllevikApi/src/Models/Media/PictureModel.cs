using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Media
{
    /// <summary>
    /// Describes a stored picture by URL, MIME type, file name, and alt and title texts, adding
    /// these to the shared entity model fields.
    /// </summary>
    public record PictureModel : BaseEllevikEntityModel
    {
        string pictureUrl;
        string mimeType;
        string filename;
        string altAttribute;
        string titleAttribute;
        public string PictureUrl { get => pictureUrl; set => pictureUrl = value; }
        public string MimeType { get => mimeType; set => mimeType = value; }
        public string Filename { get => filename; set => filename = value; }
        /// <summary>
        /// The alt and title texts have no default and stay null until set.
        /// </summary>
        public string AltAttribute { get => altAttribute; set => altAttribute = value; }
        public string TitleAttribute { get => titleAttribute; set => titleAttribute = value; }
    }
}
