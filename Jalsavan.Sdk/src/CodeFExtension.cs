/*
 * Resolves the two legs of a combination contract from the Subject field of its stored model.
 */
using Flight.Base;
using Privotec.Interface.Rpc;
using System;

namespace Jalsavan.Sdk
{
    public static class CodeFExtension
    {
        /// <summary>
        /// 获取套利合约中的两条腿
        /// </summary>
        public static bool TryGetLegCodes(this Code_F code, out Code_F firstLeg, out Code_F secondLeg)
        {
            firstLeg = Code_F.BadValue;
            secondLeg = Code_F.BadValue;

            if (code == null || code.ProductClass != ProductClass.Combination)
                return false;

            var model = AppService.GetService<ICodeDBAccessorService>().GetCodeModel(code.InstrumentId);

            // Subject must hold exactly two comma-separated codes such as "A,B"; otherwise, as
            // with a missing model or a non-combination code, the result is false with both legs
            // left as BadValue.
            if (model == null || string.IsNullOrEmpty(model.Subject))
                return false;

            var parts = model.Subject.Split(',');
            if (parts.Length != 2)
                return false;

            firstLeg = new Code_F(parts[0]);
            secondLeg = new Code_F(parts[1]);

            return true;
        }
    }
}
