/*
 * Reads CuringRoomRecord rows for one device within a time window, sorted by ascending ClientTime,
 * on top of the base EF Core repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.CuringRoom.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.CuringRoom.Records
{
    public class CuringRoomRecordRepository : EfCoreRepository<ICuringRoomDbContext, CuringRoomRecord, Guid>, ICuringRoomRecordRepository
    {
        public CuringRoomRecordRepository(IDbContextProvider<ICuringRoomDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        public async Task<List<CuringRoomRecord>> GetAllListAsync(string deviceNo, DateTime beginTime, DateTime endTime)
        {
            var data = await GetQueryableAsync();

            // The window is half-open. With beginTime 08:00 and endTime 09:00, a record at 08:00
            // is included and one at 09:00 is not, so back-to-back windows never return a row
            // twice. If nothing matches, the list is empty.
            return data.Where(x => x.DeviceNo == deviceNo
                                   && x.ClientTime >= beginTime && x.ClientTime < endTime)
                       .OrderBy(x => x.ClientTime)
                       .ToList();
        }
    }
}
