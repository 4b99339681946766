/*
 * Declares an empty module plus the static table prefix, schema and connection string name for the
 * database.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.CuringRoom
{
    public class CuringRoomDomainModule : AbpModule
    {
    }

    public static class CuringRoomDbProperties
    {
        public static string DbTablePrefix { get; set; } = "";

        public static string DbSchema { get; set; } = null;

        public const string ConnectionStringName = "CuringRoom";
    }
}
