/*
 * Declares the EF Core context that the curing-room repositories build on. Its connection string
 * is chosen by the name in CuringRoomDbProperties.ConnectionStringName. It exposes five entity
 * sets, including the alert settings and alert records that the repositories query through
 * EfCoreRepository.
 */
using Zalvotia.Ics.CuringRoom.Alerts;
using Zalvotia.Ics.CuringRoom.Clients;
using Zalvotia.Ics.CuringRoom.Records;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;

namespace Zalvotia.Ics.CuringRoom.EntityFrameworkCore
{
    [ConnectionStringName(CuringRoomDbProperties.ConnectionStringName)]
    public interface ICuringRoomDbContext : IEfCoreDbContext
    {
        /* Add DbSet properties for your Aggregate Roots / Entities here. */
        DbSet<CuringRoomRecord> CuringRoomRecords { get; set; }
        DbSet<CuringRoomCurrent> CuringRoomCurrents { get; set; }
        DbSet<CuringRoomClient> CuringRoomClients { get; set; }
        DbSet<CuringRoomAlertSetting> CuringRoomAlertSettings { get; set; }
        DbSet<CuringRoomAlertRecord> CuringRoomAlertRecords { get; set; }

    }
}
