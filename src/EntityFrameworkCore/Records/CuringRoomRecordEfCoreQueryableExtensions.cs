/*
 * Adds an IncludeDetails extension for record queries; the query comes back unchanged whether
 * include is true or false.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;

namespace Zalvotia.Ics.CuringRoom.Records
{
    public static class CuringRoomRecordEfCoreQueryableExtensions
    {
        public static IQueryable<CuringRoomRecord> IncludeDetails(this IQueryable<CuringRoomRecord> queryable, bool include = true)
        {
            if (!include)
            {
                return queryable;
            }
            return queryable;
        }
    }
}
