/*
 * Holds a list of uploaded form files, null until a caller assigns one.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Media
{
    public record DocFileModel
    {
        List<IFormFile> files;
        public List<IFormFile> Files { get => files; set => files = value; }
    }
}
