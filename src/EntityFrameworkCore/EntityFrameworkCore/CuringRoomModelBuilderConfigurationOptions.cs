/*
 * Carries the table prefix and schema read by ConfigureCuringRoom and passes both unchanged to
 * ABP's base options.
 */
using Volo.Abp.EntityFrameworkCore.Modeling;

namespace Zalvotia.Ics.CuringRoom.EntityFrameworkCore
{
    public class CuringRoomModelBuilderConfigurationOptions : AbpModelBuilderConfigurationOptions
    {
        public CuringRoomModelBuilderConfigurationOptions(
            string tablePrefix = "",
            string schema = null)
            : base(
                tablePrefix,
                schema)
        {

        }
    }
}
