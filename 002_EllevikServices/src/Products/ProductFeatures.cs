/*
 * Reports the product BOM feature as on only when DataSettingsManager.GetSystemMode() equals
 * "Advanced"; any other mode gives false.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using System;


namespace Ellevik.Services.Products
{
    /// <summary>
    /// ProductFeatures service
    /// </summary>
    public class ProductFeatures
    {
        #region Methods

        public static bool ProudctBomSuport()
        {
            return (DataSettingsManager.GetSystemMode().Equals("Advanced"));
        }

        #endregion
    }

}
