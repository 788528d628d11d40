/*
 * Carries one uploaded file with an identifier, alt text, preview URL and integer status, all
 * plain auto-properties.
 */
using Microsoft.AspNetCore.Http;

namespace Ellevik.Api.Models.Media
{
    public class UploadPictureModel
    {
        public IFormFile File { get; set; }
        /// <summary>
        /// 对象标识符
        /// </summary>
        public string Gid { get; set; }
        public string AltAttribute { get; set; }
        public string PreviewUrl { get; set; }
        public int Status { get; set; }

    }
}
