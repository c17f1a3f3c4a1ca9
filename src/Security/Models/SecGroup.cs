using System.Collections.Generic;

namespace Daltatra.Caravan.Common.Security.Models
{
    /// <summary>
    ///   A security group.
    /// </summary>
    public sealed class SecGroup
    {
        /// <summary>
        ///   Group identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        ///   Group name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///   Group description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        ///   Notes on the group.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        ///   The group's roles.
        /// </summary>
        public IList<SecRole> Roles { get; set; }
    }
}
