/*
 * Declares the contract for document files linked to entities: CRUD on DocFileMapping records,
 * lookup by id or by Gid, an upload overload that builds a mapping from an entity and an
 * IFormFile, reading an uploaded file's bytes, building a mapping's URL, and listing the mappings
 * for an entity.
 */
using Ellevik.Core.Domain.Media;
using Ellevik.Core;
using Ellevik.Data;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Media;

public partial interface IDocFileMappingService
{
    Task InsertAsync(DocFileMapping docFileMapping);

    /// <summary>
    /// The upload overload returns the mapping it creates; the file type id, default file name and
    /// virtual path are optional.
    /// </summary>
    Task<DocFileMapping> InsertAsync(BaseEntity entity, IFormFile formFile, int docFileTypeId = 0, string defaultFileName = "", string virtualPath = "");

    Task UpdateAsync(DocFileMapping docFileMapping);

    Task DeleteAsync(DocFileMapping docFileMapping);

    Task<DocFileMapping> GetEntityByIdAsync(int id);

    Task<DocFileMapping> GetDocFileMappingByGidAsync(Guid gid);

    Task<byte[]> GetDocFileMappingBitsAsync(IFormFile file);

    Task<string> GetDocFileMappingUrlAsync(DocFileMapping docfile);

    Task<IList<DocFileMapping>> GetListAsync(BaseEntity entity);
}
