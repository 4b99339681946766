/*
 * Maps each curing-room entity to its table. Table names are built from a configurable prefix and
 * schema, ABP conventions are applied, string column lengths are capped, and indexes are added on
 * the columns that queries filter by.
 */
using Microsoft.EntityFrameworkCore;
using System;
using Zalvotia.Ics.CuringRoom.Records;
using Volo.Abp;
using Zalvotia.Ics.CuringRoom.Alerts;
using Zalvotia.Ics.CuringRoom.Clients;

namespace Zalvotia.Ics.CuringRoom.EntityFrameworkCore
{
    public static class CuringRoomDbContextModelCreatingExtensions
    {
        public static void ConfigureCuringRoom(
            this ModelBuilder builder,
            Action<CuringRoomModelBuilderConfigurationOptions> optionsAction = null)
        {
            Check.NotNull(builder, nameof(builder));

            // Defaults come from CuringRoomDbProperties, and optionsAction runs afterwards. A
            // caller can therefore override the prefix or schema before any table is named.
            var options = new CuringRoomModelBuilderConfigurationOptions(
                CuringRoomDbProperties.DbTablePrefix,
                CuringRoomDbProperties.DbSchema
            );

            // A null optionsAction keeps the defaults.
            optionsAction?.Invoke(options);

            builder.Entity<CuringRoomRecord>(b =>
            {
                // With prefix "Cr", for example, this table becomes "CrCuringRoomRecords" in the
                // options' schema.
                b.ToTable(options.TablePrefix + "CuringRoomRecords", options.Schema);
                // ConfigureByConvention applies ABP's standard mapping for the entity's base
                // classes and interfaces. Each entity block calls it before its own settings.
                b.ConfigureByConvention();

                b.Property(x => x.DeviceNo).HasMaxLength(32);
                b.Property(x => x.NodeNo).HasMaxLength(32);

                //索引
                b.HasIndex(x => x.ClientTime);
                // These are separate single-column indexes. The device and time-range query in
                // CuringRoomRecordRepository can use DeviceNo or ClientTime, but no composite
                // index is defined.
                b.HasIndex(x => x.DeviceNo);
                b.HasIndex(x => x.TenantId);
                b.HasIndex(x => x.ClientId);
            });

            builder.Entity<CuringRoomCurrent>(b =>
            {
                b.ToTable(options.TablePrefix + "CuringRoomCurrents", options.Schema);
                b.ConfigureByConvention();

                // This entity's key is a string (its repository is keyed by string), so the Id
                // column is length-capped like the other text columns.
                b.Property(x => x.Id).HasMaxLength(64);
                b.Property(x => x.DeviceNo).HasMaxLength(32);
                b.Property(x => x.NodeNo).HasMaxLength(32);
            });

            builder.Entity<CuringRoomClient>(b =>
            {
                b.ToTable(options.TablePrefix + "CuringRoomClients", options.Schema);
                b.ConfigureByConvention();

                // Client device numbers allow 64 characters, while records and currents cap
                // DeviceNo at 32.
                b.Property(x => x.DeviceNo).HasMaxLength(64);
                b.Property(x => x.Node1).HasMaxLength(64);
                b.Property(x => x.Node2).HasMaxLength(64);
                b.Property(x => x.Node3).HasMaxLength(64);
                b.Property(x => x.Name).HasMaxLength(256);
                b.Property(x => x.Remark).HasMaxLength(2048);
                b.Property(x => x.AlertName).HasMaxLength(256);
            });

            builder.Entity<CuringRoomAlertSetting>(b =>
            {
                b.ToTable(options.TablePrefix + "CuringRoomAlertSettings", options.Schema);
                b.ConfigureByConvention();

                b.Property(x => x.Name).HasMaxLength(256);
                b.Property(x => x.Remark).HasMaxLength(2048);
                b.Property(x => x.MsnNumbers).HasMaxLength(2048);
                b.Property(x => x.MsgTemplate).HasMaxLength(2048);
            });

            builder.Entity<CuringRoomAlertRecord>(b =>
            {
                b.ToTable(options.TablePrefix + "CuringRoomAlertRecords", options.Schema);
                b.ConfigureByConvention();

                b.Property(x => x.ClientName).HasMaxLength(256);
                b.Property(x => x.AlertName).HasMaxLength(256);
                b.Property(x => x.CloserName).HasMaxLength(64);

                //索引
                b.HasIndex(x => x.TenantId);
                // These indexes cover alert record lookups by tenant, client, begin time and alert
                // type.
                b.HasIndex(x => x.ClientId);
                b.HasIndex(x => x.BeginTime);
                b.HasIndex(x => x.AlertType);
            });
        }
    }
}
