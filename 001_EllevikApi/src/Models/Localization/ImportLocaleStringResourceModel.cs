/*
 * Wraps a list of uploaded form files, which stays null until assigned.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Localization
{
    public record ImportLocaleStringResourceModel
    {
        List<IFormFile> files;
        public List<IFormFile> Files { get => files; set => files = value; }
    }
}
