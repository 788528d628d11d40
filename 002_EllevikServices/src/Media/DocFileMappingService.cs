/*
 * Links stored document files to entities through DocFileMapping rows keyed by the entity's
 * runtime type name and id. Creating a link first stores the upload through the document file
 * service, and only then writes a mapping that points at the new file's id. Deleting a link
 * removes the referenced file before the mapping row. Listing reads back the mappings of one
 * entity in display order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Media;
using Ellevik.Data;
using Microsoft.AspNetCore.Http;

namespace Ellevik.Services.Media;

public class DocFileMappingService : IDocFileMappingService {
    private readonly IRepository<DocFileMapping> _docFileMappingRepository;
    private readonly IDocFileService _docFileService;

    public DocFileMappingService(IRepository<DocFileMapping> docFileMappingRepository,
        IDocFileService docFileService) {
        _docFileMappingRepository = docFileMappingRepository;
        _docFileService = docFileService;
    }

    public virtual async Task InsertAsync(DocFileMapping docFileMapping) {
        await _docFileMappingRepository.InsertAsync(docFileMapping);
    }

    public virtual async Task<DocFileMapping> InsertAsync(BaseEntity entity, IFormFile formFile,
        int docFileTypeId = 0, string defaultFileName = "", string virtualPath = "") {
        ArgumentNullException.ThrowIfNull(entity);
        // The runtime type name, not the declared type, becomes the key group. A derived entity is
        // therefore stored under its own class name, and GetListAsync finds these rows only when
        // it is given an instance of that same type.
        var keyGroup = entity.GetType().Name;

        var docFile =
            await _docFileService.InsertDocFileAsync(formFile, defaultFileName,
                virtualPath);
        // When the file service returns null, no mapping is written and the caller gets null
        // rather than an exception.
        if (docFile == null)
            return null;

        // Each new mapping gets a fresh Gid, the given type id (0 by default) and a fixed display
        // order of 20. Mappings inserted this way therefore sort among themselves by Id in
        // GetListAsync.
        var docFileMapping = new DocFileMapping {
            Gid = Guid.NewGuid(),
            FileKeyGroup = keyGroup,
            EntityId = entity.Id,
            DocFileId = docFile.Id,
            DocFileTypeId = docFileTypeId,
            DisplayOrder = 20
        };
        await InsertAsync(docFileMapping);
        return docFileMapping;
    }

    public virtual async Task UpdateAsync(DocFileMapping docFileMapping) {
        await _docFileMappingRepository.UpdateAsync(docFileMapping);
    }

    public virtual async Task DeleteAsync(DocFileMapping docFileMapping) {
        if (docFileMapping == null)
            return;

        var docFile = await _docFileService.GetDocFileByIdAsync(docFileMapping.DocFileId);
        await _docFileService.DeleteDocFileAsync(docFile);
        await _docFileMappingRepository.DeleteAsync(docFileMapping);
    }

    public virtual async Task<DocFileMapping> GetEntityByIdAsync(int id) {
        return await _docFileMappingRepository.GetByIdAsync(id);
    }

    public virtual async Task<DocFileMapping> GetDocFileMappingByGidAsync(Guid gid) {
        return await _docFileMappingRepository.GetByGuidAsync(gid, cache => default, false);
    }

    /// <summary>
    /// Copies the whole upload into a MemoryStream and returns a new array of its bytes; both
    /// streams are disposed when the method returns.
    /// </summary>
    public virtual async Task<byte[]> GetDocFileMappingBitsAsync(IFormFile file) {
        //readonly stream
        await using var fileStream = file.OpenReadStream();

        await using var ms = new MemoryStream();
        await fileStream.CopyToAsync(ms);

        return ms.ToArray();
    }

    public virtual async Task<string> GetDocFileMappingUrlAsync(DocFileMapping docfile) {
        if (docfile == null) {
            return "";
        }

        return await Task.Run(() => { return ""; });
    }

    public virtual async Task<IList<DocFileMapping>> GetListAsync(BaseEntity entity) {
        ArgumentNullException.ThrowIfNull(entity);

        var keyGroup = entity.GetType().Name;

        var query = _docFileMappingRepository.Table.Where(dfm =>
            dfm.FileKeyGroup.Equals(keyGroup) && dfm.EntityId == entity.Id);
        // Rows with equal DisplayOrder fall back to Id order. For example, display orders 20, 20,
        // 10 with ids 5, 3, 9 come back as ids 9, 3, 5.
        query = query.OrderBy(dfm => dfm.DisplayOrder).ThenBy(dfm => dfm.Id);

        return await query.ToListAsync();
    }
}
