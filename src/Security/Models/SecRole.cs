namespace Daltatra.Caravan.Common.Security.Models
{
    /// <summary>
    ///   A security role, as seen from the group it belongs to.
    /// </summary>
    public sealed class SecRole
    {
        /// <summary>
        ///   Identifier of the role's group.
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        ///   Name of the role's group.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        ///   Description of the role's group.
        /// </summary>
        public string GroupDescription { get; set; }
    }
}
