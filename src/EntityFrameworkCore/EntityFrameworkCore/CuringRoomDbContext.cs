/*
 * Defines the EF Core context for the curing-room module, with one DbSet per entity and a
 * connection string looked up by the module's connection string name. Table, column and index
 * mapping is handed to ConfigureCuringRoom after ABP's base model setup.
 */
using Zalvotia.Ics.CuringRoom.Alerts;
using Zalvotia.Ics.CuringRoom.Clients;
using Zalvotia.Ics.CuringRoom.Records;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.CuringRoom.EntityFrameworkCore
{
    [ConnectionStringName(CuringRoomDbProperties.ConnectionStringName)]
    public class CuringRoomDbContext : AbpDbContext<CuringRoomDbContext>, ICuringRoomDbContext
    {
        public DbSet<CuringRoomRecord> CuringRoomRecords { get; set; }
        public DbSet<CuringRoomCurrent> CuringRoomCurrents { get; set; }
        public DbSet<CuringRoomClient> CuringRoomClients { get; set; }

        //报警设置
        public DbSet<CuringRoomAlertSetting> CuringRoomAlertSettings { get; set; }

        //报警记录
        public DbSet<CuringRoomAlertRecord> CuringRoomAlertRecords { get; set; }

        public CuringRoomDbContext(DbContextOptions<CuringRoomDbContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // The base call runs first so ABP's own model configuration is in place before the
            // module's mappings are added.
            base.OnModelCreating(builder);

            builder.ConfigureCuringRoom();
        }
    }
}
