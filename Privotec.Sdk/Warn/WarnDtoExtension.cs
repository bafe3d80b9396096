/*
 * Converts alert models, fired results, alert events and cloud pushes to and from the Rpc transfer
 * objects, field by field under the same names. Each single conversion returns null for null
 * input, and nested parts go through these same methods, so a result whose alert is null maps to a
 * result with a null alert. The list helpers return null for a null list and keep the order and
 * count of the items.
 */
using System.Collections.Generic;
using System.Linq;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;

namespace Privotec.Sdk.Warn
{
    /// <summary>
    /// The alert models to and from the transfer objects the data process's warn service hands over.
    /// A null model maps to null.
    /// </summary>
    public static class WarnDtoExtension
    {
        public static WarnDataDto ToDto(this WarnDataModel model)
        {
            if (model == null) return null;
            // The alert-mode map is copied into a new dictionary, so a later change to one
            // object's map does not reach the other's.
            return new WarnDataDto
            {
                warn_type = model.warn_type, value = model.value, Security = model.Security.ToDto(),
                WarnModedic = model.WarnModedic == null ? null : new Dictionary<WarnMode, bool>(model.WarnModedic),
                WarnStatus = model.WarnStatus, AppName = model.AppName, BuildTime = model.BuildTime, comment = model.comment,
                mode = model.mode, CodeName = model.CodeName, templates = model.templates, UserId = model.UserId, Time = model.Time,
                type = model.type, AlertVoice = model.AlertVoice, LastPrice = model.LastPrice, WarnId = model.WarnId, Frequency = model.Frequency,
            };
        }

        public static WarnDataModel ToModel(this WarnDataDto dto)
        {
            if (dto == null) return null;
            // The same mapping as ToDto in reverse; the mode map is copied here too.
            return new WarnDataModel
            {
                warn_type = dto.warn_type, value = dto.value, Security = dto.Security.ToModel(),
                WarnModedic = dto.WarnModedic == null ? null : new Dictionary<WarnMode, bool>(dto.WarnModedic),
                WarnStatus = dto.WarnStatus, AppName = dto.AppName, BuildTime = dto.BuildTime, comment = dto.comment,
                mode = dto.mode, CodeName = dto.CodeName, templates = dto.templates, UserId = dto.UserId, Time = dto.Time,
                type = dto.type, AlertVoice = dto.AlertVoice, LastPrice = dto.LastPrice, WarnId = dto.WarnId, Frequency = dto.Frequency,
            };
        }

        public static ResultDataDto ToDto(this ResultData data)
        {
            if (data == null) return null;
            return new ResultDataDto
            {
                warndata = data.warndata.ToDto(), UnReaded = data.UnReaded, BellType = data.BellType, ReusltName = data.ReusltName,
                comment = data.comment, ResultValue = data.ResultValue, ResultType = data.ResultType, Time = data.Time, StrTime = data.StrTime,
                StockName = data.StockName, Stockmarket = data.Stockmarket, StockCode = data.StockCode, Id = data.Id,
            };
        }

        public static ResultData ToModel(this ResultDataDto dto)
        {
            if (dto == null) return null;
            return new ResultData
            {
                warndata = dto.warndata.ToModel(), UnReaded = dto.UnReaded, BellType = dto.BellType, ReusltName = dto.ReusltName,
                comment = dto.comment, ResultValue = dto.ResultValue, ResultType = dto.ResultType, Time = dto.Time, StrTime = dto.StrTime,
                StockName = dto.StockName, Stockmarket = dto.Stockmarket, StockCode = dto.StockCode, Id = dto.Id,
            };
        }

        public static AlertEventArgsDto ToDto(this AlertEventArgs args)
        {
            // Only the security and the bell type are carried over.
            return args == null ? null : new AlertEventArgsDto { security = args.security.ToDto(), type = args.type };
        }

        public static CloudTriggerArg ToModel(this CloudTriggerArgDto dto)
        {
            if (dto == null) return null;
            // Text fields missing from the push become empty strings, so code such as
            // WarnManager.HandleCloudWarnDataTriggered can test them with string.IsNullOrEmpty and
            // build messages without null checks; time, status and trigger type are taken as sent.
            return new CloudTriggerArg
            {
                Title = dto.Title ?? string.Empty, Message = dto.Message ?? string.Empty, MarketId = dto.MarketId ?? string.Empty,
                Code = dto.Code ?? string.Empty, WarnId = dto.WarnId ?? string.Empty, TriggerTime = dto.TriggerTime,
                Status = dto.Status, TriggerType = dto.TriggerType,
            };
        }

        /// <summary>
        /// Null entries map to null entries, since ToDto returns null for them.
        /// </summary>
        public static List<WarnDataDto> ToDtoList(this List<WarnDataModel> list) => list?.Select(ToDto).ToList();

        public static List<WarnDataModel> ToModelList(this List<WarnDataDto> list) => list?.Select(ToModel).ToList();

        public static List<ResultDataDto> ToDtoList(this List<ResultData> list) => list?.Select(ToDto).ToList();

        /// <summary>
        /// Each security converts through its own ToDto; the list is otherwise handled like the
        /// others.
        /// </summary>
        public static List<SecurityDto> ToDtoList(this List<Security> list) => list?.Select(s => s.ToDto()).ToList();
    }
}
