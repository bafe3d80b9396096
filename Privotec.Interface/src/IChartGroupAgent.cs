/*
 * Builds an IRefactoryChartGroup for the given ChartFamily.
 */
using Privotec.Core;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    public interface IChartGroupAgent
    {
        IRefactoryChartGroup MakeChartGroup(ChartFamily chartFamily);
    }
}
