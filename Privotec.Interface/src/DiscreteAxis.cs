/*
 * Base class for a discrete axis whose positions are the entries of the scales list. It maps a
 * value to its position and a position back to its value.
 */
namespace Privotec.Interface
{
    #region 离散坐标

    /// <summary>
    /// 离散坐标
    /// </summary>
    public abstract class DiscreteAxis<scale_type> where scale_type : new()
    {
        protected System.Collections.Generic.List<scale_type> scales = new System.Collections.Generic.List<scale_type>();

        #region 插值

        /// <summary>
        /// Linear search with Equals that returns the first matching index, or -1 when there is no
        /// match, including when the list is empty.
        /// </summary>
        public virtual int value_to_index(scale_type value)
        {
            for (int c = 0; c < scales.Count; c++)
            {
                if (scales[c].Equals(value))
                {
                    return c;
                }
            }

            return -1;
        }

        /// <summary>
        /// An index outside 0..Count-1 returns a newly constructed scale_type instead of throwing.
        /// The new() constraint is what allows this.
        /// </summary>
        public scale_type index_to_value(int index)
        {
            if (index >= 0 && index < scales.Count)
            {
                if (scales.Count == 0)
                {
                    return new scale_type();
                }
                else
                {
                    return scales[index];
                }
            }

            return new scale_type();
        }
        #endregion
    }

    #endregion

}
