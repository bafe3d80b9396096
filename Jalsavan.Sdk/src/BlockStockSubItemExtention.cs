/*
 * Converts blocks to and from BlockStockSubItemDto, mapping name, id, xn and each security through
 * its own ToDto or ToModel; change flags and Version are not carried.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Interface.Rpc;
using System.Linq;

namespace Jalsavan.Sdk
{
    public static class BlockStockSubItemExtention
    {
        public static BlockStockSubItemDto? ToDto(this BlockStockSubItem item)
        {
            if (item == null)
            {
                return null;
            }

            return new BlockStockSubItemDto
            {
                Name = item.name,
                Id = item.id,
                Xn = item.xn,
                Securities = item.securities?.Select(s => s.ToDto()!).ToList()
            };
        }

        public static BlockStockSubItem? ToModel(this BlockStockSubItemDto dto)
        {
            if (dto == null) return null;

            // Built through the constructor and initializer rather than the mutators, so no flag
            // is set and no event is published. A DTO without a securities list yields a null
            // list.
            var model = new BlockStockSubItem(dto.Name, dto.Id)
            {
                xn = dto.Xn,
                securities = dto.Securities?.Select(s => s.ToModel()!).ToList()
            };

            return model;
        }
    }
}
