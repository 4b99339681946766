/*
 * Adds an IncludeDetails extension for client queries; the query comes back unchanged whether
 * include is true or false.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;

namespace Zalvotia.Ics.CuringRoom.Clients
{
    public static class CuringRoomClientEfCoreQueryableExtensions
    {
        public static IQueryable<CuringRoomClient> IncludeDetails(this IQueryable<CuringRoomClient> queryable, bool include = true)
        {
            if (!include)
            {
                return queryable;
            }
            return queryable;
        }
    }
}
