/*
 * Stores and reads ProductionType rows through a single repository. Insert, update and delete are
 * passed on unchanged, and lookups are by id or by order category.
 */
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System;
using Ellevik.Core;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Security;
using System.Collections.Generic;
using Ellevik.Data;
using LinqToDB;

namespace Ellevik.Services.PM
{
    public class ProductionTypeService : IProductionTypeService

    {
        /// <summary>
        /// Set once from the constructor's productionTypeRepository argument and used by every
        /// method despite its name.
        /// </summary>
        private readonly IRepository<ProductionType> _batchOptionRepository;

        public ProductionTypeService(IRepository<ProductionType> productionTypeRepository)
        {
            _batchOptionRepository = productionTypeRepository;
        }

        #region Methods
        public virtual async System.Threading.Tasks.Task InsertAsync(ProductionType entity)
        {
            await _batchOptionRepository.InsertAsync(entity);
        }

        public virtual async System.Threading.Tasks.Task UpdateAsync(ProductionType entity)
        {
            await _batchOptionRepository.UpdateAsync(entity);

        }

        public virtual async System.Threading.Tasks.Task DeleteAsync(ProductionType entity)
        {
            await _batchOptionRepository.DeleteAsync(entity);
        }

        public virtual async System.Threading.Tasks.Task<ProductionType> GetEntityByIdAsync(int id)
        {
            return await _batchOptionRepository.GetByIdAsync(id, cache => default);
        }

        /// <summary>
        /// Returns every production type with the given OrderCategoryId, sorted by DisplayOrder
        /// ascending; an id with no matches yields an empty list.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<IList<ProductionType>> GetListAsync(int orderCategoryId)
        {
            return await (_batchOptionRepository.Table.Where(pt => pt.OrderCategoryId == orderCategoryId).OrderBy(pt => pt.DisplayOrder)).ToListAsync();
        }
        #endregion
    }
}
