/*
 * Request record pairing a Gid with decimal amounts keyed by string.
 */
using System.Collections.Generic;

namespace Ellevik.Api.Models.PM
{
    public partial record ProductionProductPostModel
    {
        public string Gid { get; set; }
        public Dictionary<string,decimal> ProductionDic { get; set; }

    }

}
