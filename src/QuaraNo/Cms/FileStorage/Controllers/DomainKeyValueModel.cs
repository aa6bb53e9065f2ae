/*
 * Pairs a uint id and label with an optional domain key, passing id and label to the base
 * constructor.
 */
using QuaraNo.Common;

namespace QuaraNo.Cms.FileStorage.Controllers
{
    public class DomainKeyValueModel : KeyValueModel<uint>
    {
        public DomainKeyValueModel(uint id, string label, uint? fkDomain) : base(id, label)
        {
            this.FkDomain = fkDomain;
        }

        /// <summary>
        /// Null means the entry has no domain.
        /// </summary>
        public uint? FkDomain { get; set; }
    }
}
