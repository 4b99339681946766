/*
 * Adds an IncludeDetails extension for current-value queries; the query comes back unchanged
 * whether include is true or false.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;

namespace Zalvotia.Ics.CuringRoom.Records
{
    public static class CuringRoomCurrentEfCoreQueryableExtensions
    {
        public static IQueryable<CuringRoomCurrent> IncludeDetails(this IQueryable<CuringRoomCurrent> queryable, bool include = true)
        {
            if (!include)
            {
                return queryable;
            }
            return queryable;
        }
    }
}
