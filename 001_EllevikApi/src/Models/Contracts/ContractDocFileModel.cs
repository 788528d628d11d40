/*
 * Pairs a contract id with the files uploaded for it.
 */
using Microsoft.AspNetCore.Http;

namespace Ellevik.Api.Models.Contracts;

public record ContractDocFileModel
{
    public string ContractGid { get; set; }
    public List<IFormFile> Files { get; set; }
}
