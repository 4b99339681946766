/*
 * Provides the EF Core repository for CuringRoomCurrent. It is keyed by string rather than Guid
 * and adds nothing beyond the base ABP repository operations.
 */
using Zalvotia.Ics.CuringRoom.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.CuringRoom.Records
{
    public class CuringRoomCurrentRepository : EfCoreRepository<ICuringRoomDbContext, CuringRoomCurrent, string>, ICuringRoomCurrentRepository
    {
        public CuringRoomCurrentRepository(IDbContextProvider<ICuringRoomDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }
}
