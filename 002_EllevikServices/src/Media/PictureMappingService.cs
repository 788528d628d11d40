/*
 * Links stored pictures to any entity through PictureMapping rows keyed by the entity's runtime
 * type name and Id. Uploads go through IPictureService first, and a mapping is written only when
 * that service returns a picture. Deleting a mapping removes its picture through the same service
 * before the row is removed. Lookups for an entity use the same type-name and Id pair and order by
 * DisplayOrder, then Id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using static Ellevik.Core.CommonHelper;
using Ellevik.Core.Domain.Media;
using Ellevik.Data;
using Microsoft.AspNetCore.Http;
namespace Ellevik.Services.Media
{
    public class PictureMappingService : IPictureMappingService
    {
        private readonly IRepository<PictureMapping> _pictureMappingRepository;
        private readonly IPictureService _pictureService;
        public PictureMappingService(IRepository<PictureMapping> pictureMappingRepository,
        IPictureService pictureService)
        {
            _pictureMappingRepository = pictureMappingRepository;
            _pictureService = pictureService;
        }
        public virtual async Task InsertAsync(PictureMapping pictureMapping)
        {
            await _pictureMappingRepository.InsertAsync(pictureMapping, true);
        }
        /// <summary>
        /// Throws on a null entity. keyGroup is the simple class name, so two entity types that
        /// share Id 5 get separate groups of mappings.
        /// </summary>
        public virtual async Task<PictureMapping> InsertAsync(BaseEntity entity, IFormFile formFile, int pictureTypeId = 0, string defaultFileName = "", string virtualPath = "")
        {
            if (entity is null)
                throw new ArgumentNullException(nameof(entity));
            var keyGroup = entity.GetType().Name;
            var picture = await _pictureService.InsertPictureAsync(formFile, defaultFileName, virtualPath);
            // When the picture service returns null, no mapping row is written and null is
            // returned.
            if (picture is null)
                return null;
            // Every mapping made here starts at DisplayOrder 20 with a fresh Gid; entries with
            // equal order are then ordered by Id in the reads below.
            var pictureMapping = new PictureMapping
            {
                Gid = System.Guid.NewGuid(),
                PictureKeyGroup = keyGroup,
                EntityId = entity.Id,
                PictureId = picture.Id,
                PictureTypeId = pictureTypeId,
                DisplayOrder = 20,
            };
            await InsertAsync(pictureMapping);
            return pictureMapping;
        }
        public virtual async Task UpdateAsync(PictureMapping pictureMapping)
        {
            await _pictureMappingRepository.UpdateAsync(pictureMapping, true);
        }
        /// <summary>
        /// Null is ignored. The picture is deleted first, then the mapping row.
        /// </summary>
        public virtual async Task DeleteAsync(PictureMapping pictureMapping)
        {
            if (pictureMapping is null)
                return;
            await _pictureService.DeleteAsync(pictureMapping.PictureId);
            await _pictureMappingRepository.DeleteAsync(pictureMapping, true);
        }
        public virtual async Task DeleteByPictureIdAsync(int pictureId)
        {
            await _pictureService.GetPictureByIdAsync(pictureId);
        }
        public virtual async Task<PictureMapping> GetEntityByIdAsync(int id)
        {
            return await _pictureMappingRepository.GetByIdAsync(id, null, true, false);
        }
        public virtual async Task<PictureMapping> GetPictureMappingByGidAsync(System.Guid gid)
        {
            return await _pictureMappingRepository.GetByGuidAsync(gid, cache => null, false);
        }
        /// <summary>
        /// Reads the whole upload into a byte array without storing it.
        /// </summary>
        public virtual async Task<byte[]> GetPictureMappingBitsAsync(IFormFile file)
        {
            await using var fileStream = file.OpenReadStream();
            await using var ms = new MemoryStream();
            await fileStream.CopyToAsync(ms);
            byte[] fileBytes = ms.ToArray();
            return fileBytes;
        }

        /// <summary>
        /// Picks the entity's first mapping by DisplayOrder, then Id, and returns its PictureId as
        /// text, or an empty string when the entity has no mapping.
        /// </summary>
        public virtual async Task<string> GetDefaultPictureUrlAsync(BaseEntity entity)
        {
            if (entity is null)
                throw new ArgumentNullException(nameof(entity));
            var keyGroup = entity.GetType().Name;
            var pm =  await _pictureMappingRepository.Table.Where(dfm => dfm.PictureKeyGroup.Equals(keyGroup) && dfm.EntityId == entity.Id).OrderBy(dfm => dfm.DisplayOrder).ThenBy(dfm => dfm.Id).FirstOrDefaultAsync();
            if (pm is null)
                return "";
            return pm.PictureId.ToString();
        }
        /// <summary>
        /// Uses the same filter and order as above and returns every mapping for the entity; throws
        /// on a null entity.
        /// </summary>
        public virtual async Task<IList<PictureMapping>> GetListAsync(BaseEntity entity)
        {
            if (entity is null)
                throw new ArgumentNullException(nameof(entity));
            var keyGroup = entity.GetType().Name;
            return await _pictureMappingRepository.Table.Where(dfm => dfm.PictureKeyGroup.Equals(keyGroup) && dfm.EntityId == entity.Id).OrderBy(dfm => dfm.DisplayOrder).ThenBy(dfm => dfm.Id).ToListAsync();
        }
    }
}
