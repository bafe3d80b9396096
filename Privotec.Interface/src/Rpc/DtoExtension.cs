/*
 * Converts between domain models and the protobuf DTOs used over RPC, in both directions for
 * Security, Period and Block and one way for CloudTriggerArg. Null or bad input becomes null on
 * the way to a DTO, while on the way back Security and Period yield their bad sentinels instead of
 * null and Block yields null.
 */
using Privotec.Core;
using Privotec.Util;

namespace Privotec.Interface.Rpc
{
    public static class DtoExtension
    {
        public static SecurityDto ToDto(this Security security)
        {
            // Null is checked first so IsNullOrBad is only reached with an instance; a bad
            // security becomes null rather than a DTO.
            if (security == null || Security.IsNullOrBad(security))
                return null;
            return new SecurityDto
            {
                Market = security.Market?.ToString(),
                Code = security.Code?.ToString()
            };
        }

        public static Security ToModel(this SecurityDto dto)
        {
            // The ?. makes a null dto count as empty, so a null dto, or one with an empty Market
            // or Code, gives BadSecurity.
            if (string.IsNullOrEmpty(dto?.Market) || string.IsNullOrEmpty(dto?.Code))
                return Security.BadSecurity;
            return new Security(dto.Market, dto.Code);
        }

        public static CloudTriggerArgDto ToDto(this CloudTriggerArg arg)
        {
            if (arg == null)
                return null;
            return new CloudTriggerArgDto
            {
                Title = arg.Title,
                Message = arg.Message,
                MarketId = arg.MarketId,
                Code = arg.Code,
                WarnId = arg.WarnId,
                TriggerTime = arg.TriggerTime,
                Status = arg.Status,
                TriggerType = arg.TriggerType
            };
        }

        public static PeriodDto ToDto(this Period period)
        {
            if (period == null || Period.IsNullOrBad(period))
                return null;
            return new PeriodDto
            {
                Id = period.Id(),
                Name = period.name
            };
        }

        /// <summary>
        /// A null dto (what ToDto gives for a bad period) or a missing name yields the shared
        /// _bad_value sentinel, like the other ToModel overloads.
        /// </summary>
        public static Period ToModel(this PeriodDto dto)
        {
            if (string.IsNullOrEmpty(dto?.Name))
            {
                return Period._bad_value;
            }
            return new Period(dto.Id, dto.Name);
        }

        public static BlockDto ToDto(this Block block)
        {
            if (block == null)
                return null;

            return new BlockDto
            {
                Id = block.id,
                Name = block.name,

            };
        }

        public static Block ToModel(this BlockDto dto)
        {
            // Unlike the Security and Period overloads there is no sentinel here, so callers must
            // handle a null result.
            if (dto == null)
                return null;

            return new Block(dto.Id, dto.Name);
        }
    }
}
