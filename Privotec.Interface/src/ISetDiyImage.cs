/*
 * Passes an Action to DiyButtonIsVisible for the implementer to use.
 */
using System;

namespace Privotec.Interface
{
    public interface ISetDiyImage
    {
        void DiyButtonIsVisible(Action action);
    }
}
