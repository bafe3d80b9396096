/*
 * Holds one settable Uri naming a sound, with no other state.
 */
using System;

namespace Privotec.Interface
{
    public class SoundParameter
    {
        public Uri SoundUri { get; set; }
    }
}
