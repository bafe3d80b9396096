/*
 * Turns a DIY tab item into a serializable layout snapshot. It records the tab's lock status and,
 * for each widget container on the tab's main panel, the container's search flag, group, security,
 * size, position, and the names and configs of its widgets. Every container value except the group
 * and the name-display flag is stored as a string. The parameterless constructor gives an empty
 * object that saved layout JSON can be deserialized into.
 */
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.Util;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalsavan.Sdk;

namespace Product.Base
{
    public class FuturesDiyLayoutJson
    {
        public FuturesDiyLayoutJsonData data = new FuturesDiyLayoutJsonData();


        public FuturesDiyLayoutJson(DiyHeadTabItem item)
        {
            FuturesDiyLayoutJsonData data = new FuturesDiyLayoutJsonData();

            data.LockStatus = item.LockStatus.ToString();


            data.Containers = new List<FuturesDiyContainerJsonData>();

            List<DiyWidgetContainer> containers = new List<DiyWidgetContainer>();
            foreach (var ct in item.GetMainPanel().Children)
            {
                if (ct is DiyWidgetContainer container)
                {
                    containers.Add(container);
                }
            }
            // Sorting by ZIndex makes the list order follow the stacking order, so a later rebuild
            // can restore it. OrderBy is stable, so containers with equal ZIndex keep their panel
            // order.
            foreach (var container in containers.OrderBy(dr => Panel.GetZIndex(dr)))
            {
                FuturesDiyContainerJsonData jsonDataContainer = new FuturesDiyContainerJsonData();
                jsonDataContainer.NeedSearch = container.NeedSearch.ToString();
                jsonDataContainer.Group = container.Group;
                // A security with code C in market M is written as "C|M".
                jsonDataContainer.Security = container.SelectedSecurity.Code.ToString() + "|" + container.SelectedSecurity.Market.ToString();
                jsonDataContainer.ContentHeight = container.ContentHeight.ToString();
                jsonDataContainer.Width = container.Width.ToString();
                // The position comes from the Margin's left and top offsets.
                jsonDataContainer.Left = container.Margin.Left.ToString();
                jsonDataContainer.Top = container.Margin.Top.ToString();
                jsonDataContainer.ShowSecurityName = container.ShowSecurityName;
                jsonDataContainer.WidgetList = new List<FuturesDiyWidgetJsonData>();

                foreach (FrameworkElement widget in container.GetItemsInOrder())
                {
                    string config = string.Empty;
                    // Widgets that do not implement IDiyConfig are saved with an empty config
                    // string.
                    if (widget is IDiyConfig iConfig)
                        config = iConfig.GetConfig();
                    jsonDataContainer.WidgetList.Add(new FuturesDiyWidgetJsonData() { Name = widget.Name, Config = config });
                }
                data.Containers.Add(jsonDataContainer);

                this.data = data;
            }
        }

        public FuturesDiyLayoutJson()
        {

        }
    }
}
