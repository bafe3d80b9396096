/*
 * Holds a collection of Field values as an ICollection, which can be replaced as a whole.
 */
using System.Collections;
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 对Field表进行设置
    /// </summary>
    public interface IFieldsSettable
    {
        ICollection<Field> fields { get; set; }
    }
}
