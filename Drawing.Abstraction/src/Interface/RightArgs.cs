/*
 * Carries a RightStatus value and an IsVolumeExclude flag, both settable.
 */
namespace Privotec.Core
{
    public class RightArgs
    {
        public RightStatus Status { get; set; }

        public bool IsVolumeExclude { get; set; }
    }
}
