using System.Threading.Tasks;

namespace Campus.Common.SharedHelpers.Models
{
    /// <summary>
    /// Contract to wipe all items that are saved in a resource
    /// </summary>
    public interface IClearableResource
    {
        /// <summary>
        /// Wipe all items in a resource and return all deleted items count
        /// </summary>
        /// <returns>All items being wiped</returns>
        public Task<int> Wipe();
    }
}
