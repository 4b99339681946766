/*
 * Adds an IncludeDetails extension for alert record queries; the query comes back unchanged
 * whether include is true or false.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;

namespace Zalvotia.Ics.CuringRoom.Alerts
{
    public static class CuringRoomAlertRecordEfCoreQueryableExtensions
    {
        public static IQueryable<CuringRoomAlertRecord> IncludeDetails(this IQueryable<CuringRoomAlertRecord> queryable, bool include = true)
        {
            if (!include)
            {
                return queryable;
            }
            return queryable;
        }
    }
}
