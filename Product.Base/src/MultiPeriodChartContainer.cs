/*
 * Border that postpones creating its chart widget. It keeps a section name, an index and a factory
 * delegate, and MakeWidget calls the factory with them and places the result as Child. Until then,
 * ChartGroup is null and IsExsistChartGroup is false.
 */
using Privotec.Sdk.ModuleModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Widget = Privotec.Sdk.ModuleModel.Widget;

namespace Product.Base
{
    public class MultiPeriodChartContainer : Border
    {
        string _sectionName;

        int _index;
        private Func<string, int, Widget> CreateChartGroup;

        Widget _chartGroup;


        public bool IsExsistChartGroup
        {
            get
            {
                return _chartGroup != null;
            }
        }

        public Widget ChartGroup
        {
            get
            {
                return _chartGroup;
            }
        }
        public MultiPeriodChartContainer(string sectionName, int index,
            System.Func<string, int, Widget> createChartGroup)
        {
            _sectionName = sectionName;
            _index = index;
            this.CreateChartGroup = createChartGroup;
        }

        public void MakeWidget()
        {
            // Guarded so the factory runs once. If it returns null, Child is set to null and the
            // next call invokes the factory again.
            if (_chartGroup == null)
            {
                _chartGroup = CreateChartGroup(_sectionName, _index);
                this.Child = _chartGroup;
            }
        }

    }
}
