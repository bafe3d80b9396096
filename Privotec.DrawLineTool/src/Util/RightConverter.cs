/*
 * Maps a RightStatus, and a volume flag, to the short codes used in the protocol string.
 */
using Privotec.Core;
using System;

namespace Privotec.DrawLineTool.Util
{
    public class RightConverter
    {
        public static string ToProtocolString(RightStatus rights)
        {
            switch (rights)
            {
                case RightStatus.Backward:
                    return "B";
                case RightStatus.Forward: 
                    return "Q";
                case RightStatus.NoRight:
                    return "";
                // Any RightStatus other than the three handled values throws ArgumentException.
                // NoRight maps to an empty code rather than throwing.
                default: throw new ArgumentException();
            }
        }

        /// <summary>
        /// Returns "V" when the flag is set and an empty string otherwise.
        /// </summary>
        public static string VolumeToProtocolString(bool is_volume_fuquan)
        {
            return (is_volume_fuquan ? "V" : string.Empty);
        }        
    }
}
