/*
 * Registers the curing-room DbContext with ABP and binds each entity to its custom repository.
 * Injecting a repository for one of these entities therefore resolves to the class listed here.
 * DependsOn makes the domain and ABP EF Core modules load before this one.
 */
using Zalvotia.Ics.CuringRoom.Alerts;
using Zalvotia.Ics.CuringRoom.Clients;
using Zalvotia.Ics.CuringRoom.Records;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.CuringRoom.EntityFrameworkCore
{
    [DependsOn(
        typeof(CuringRoomDomainModule),
        typeof(AbpEntityFrameworkCoreModule)
    )]
    public class CuringRoomEntityFrameworkCoreModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            // Five entity types each get a custom repository class.
            context.Services.AddAbpDbContext<CuringRoomDbContext>(options =>
            {
                options.AddRepository<CuringRoomRecord, CuringRoomRecordRepository>();
                options.AddRepository<CuringRoomCurrent, CuringRoomCurrentRepository>();
                options.AddRepository<CuringRoomClient, CuringRoomClientRepository>();
                options.AddRepository<CuringRoomAlertSetting, CuringRoomAlertSettingRepository>();
                options.AddRepository<CuringRoomAlertRecord, CuringRoomAlertRecordRepository>();
            });
        }
    }
}
