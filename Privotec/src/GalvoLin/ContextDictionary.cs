/*
 * Enumerates the keys for shared chart context data and the kinds of event message.
 */
using Privotec.Interface;

namespace GalvoLin
{
    public enum ContextDataItem { SplitValues,AxisYSeriesMappings,MouseEvent,Ratios,IsInterregional,Pointer,HitPointer,IsHintData,SeriesData}

    public enum EventMessage { MouseOn,}
}
