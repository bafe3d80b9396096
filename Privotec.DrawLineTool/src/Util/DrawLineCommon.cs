/*
 * Converts chart drawings to and from XML. LoadGraphicsFromXml hands back the child nodes of the
 * top-level DrawLineData element. GetDrawLineFromXml builds one drawing from such a node through
 * CreateGraphicsFromXml, attaches the chart function and converts the stored points with
 * XmlPointToKeyPoint. SetDrawlineNodeValue writes the reverse, and several reader rules depend on
 * what the writer emits: only checked scale lines, the brush key before the opacity, and 14-digit
 * times that TryParseExactDateTime reads back. Shared state lives in singletons: DrawLineToolInit
 * for the user name and exception upload, DrawlineManager for the visibility applied on load, and
 * the caller's stack of new cloud ids.
 */
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// Stateless helpers apart from the constants. User, visibility and error reporting all come
    /// from singletons, so these methods can be called from any load or save path without setup.
    /// </summary>
    internal static class DrawLineCommon
    {
        //画线存储的根节点
        public const string DRAWLINEDATAROOT = "DrawLineData";
        /// <summary>
        /// 用户目录
        /// </summary>
        public static string UserName { get { return DrawLineToolInit.Instance.UserName; } }
        /// <summary>
        /// Each user gets a separate folder under the application base directory.
        /// </summary>
        public static string DrawLineFolder { get { return AppDomain.CurrentDomain.BaseDirectory + "users\\" + UserName + "\\" + DRAWLINEDATAROOT; } }

        public const string UNLOCKDRAWLINETIP = "请先解锁画线";
        public const string GRAFFILINEUNABLECROSS = "自由画线不支持跨周期!";

        /// <summary>
        /// 从xml中读取画线数据
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        internal static XmlNodeList LoadGraphicsFromXml(XmlDocument xmlDoc)
        {
            // A bare name in SelectSingleNode is an XPath step from the document node. It matches
            // only a top-level element with this name, not one nested deeper in the document.
            XmlNode rootNode = xmlDoc.SelectSingleNode(DRAWLINEDATAROOT);
            // Returns null when the root is missing or has no children, so callers must check for
            // null rather than for an empty list.
            if (rootNode == null || !rootNode.HasChildNodes || rootNode.ChildNodes.Count == 0)
                return null;
            else
                return rootNode.ChildNodes;
        }

        /// <summary>
        /// 从xml中读取画线数据
        /// </summary>
        /// <param name="func"></param>
        /// <param name="drawlineNode"></param>
        /// <returns></returns>
        internal static GraphicsBase GetDrawLineFromXml(DrawLineChartFunction func, XmlNode drawlineNode, List<DateTime> allDateTimes, double firstPtX, DateTime firstTime, int firstInAllDataIndex)
        {
            // The builder returns null for an unknown type, a fatal parse failure or any
            // exception. In that case none of the steps below run, and null is passed straight
            // back to the caller.
            var graphicsBase = CreateGraphicsFromXml(drawlineNode);
            if (graphicsBase != null)
            {
                // The chart function is attached before either XmlPointToKeyPoint call below, so
                // the point conversion runs on an object that already has its function.
                graphicsBase.ChartFunction = func;
                // On candle charts an empty time list does not trigger a conversion; the drawing
                // is flagged as not drawable instead. Other chart kinds always convert, even with
                // an empty list.
                if (func.IsCandle() == true)//k线
                {
                    //Q:为什么需要画线转化后才能进行更新
                    //A:因为k线切换加载不同的分时时最先要store。而store基于了画线转化后数据
                    if (allDateTimes.Count > 0)
                        graphicsBase.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                    else
                        graphicsBase.CanDraw = false;
                }
                else
                {
                    // The non-candle path converts unconditionally, with the same time list, first
                    // x position, first time and index that the candle path uses.
                    graphicsBase.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                }
            }
            // The object is returned even when CanDraw was set to false, so the caller still
            // receives it and must check that flag itself.
            return graphicsBase;
        }

        /// <summary>
        /// 从xml创建画线
        /// </summary>
        /// <param name="lineNode"></param>
        /// <returns></returns>
        internal static GraphicsBase CreateGraphicsFromXml(XmlNode lineNode)
        {
            try
            {
                // Non-element nodes, such as text or comment children of the root, have a null
                // Attributes collection and are rejected here with null.
                XmlAttributeCollection lineAttributes = lineNode.Attributes;
                if (lineAttributes == null)
                    return null;

                GraphicsBase graphicsBase = null;
                // The type is looked up by name before the main attribute loop, because every
                // other attribute needs the created object to be applied to.
                var typeNode = lineAttributes.GetNamedItem(DrawlineConfigNames.LineType);

                int lineType;
                // A missing or non-integer type skips the factory entirely. graphicsBase then
                // stays null, and the null check below rejects the node.
                if (typeNode != null && int.TryParse(typeNode.Value, out lineType))
                {
                    //2019跨年兼容重构数据 处理 垂直,平行通道,椭圆,平行螺线
                    // 垂直
                    if (lineType == 102) //==== 102
                    {
                        // Legacy type ids are remapped before the factory call, so old files
                        // resolve to current drawing types. A 102 becomes 70 here and can then be
                        // narrowed further by the name check below.
                        lineType = 70;   //== 70
                    }
                    //判断椭圆, 历史用70
                    if (lineType == 70)
                    {
                        // Example: type 70 whose stored name equals the literal below becomes 18.
                        // Type 70 with any other name, or with no name attribute at all, stays 70.
                        var name = lineAttributes.GetNamedItem(DrawlineConfigNames.LineName);
                        // A stored type of 70 is shared, and only the stored line name tells the
                        // two kinds apart. This check therefore has to run after the 102-to-70
                        // remap, so remapped entries get the same test.
                        if (name != null && name.Name == DrawlineConfigNames.LineName && name.Value == "椭圆")
                            lineType = 18;  //==18
                    }
                    // 平行螺线
                    if (lineType == 104) //==== 104
                    {
                        // The 104-to-87 remap runs after the type-70 test, so a stored 104 never
                        // goes through the name check.
                        lineType = 87;   //== 87
                    }

                    // An unknown or unparsable type leaves graphicsBase null, and the whole node
                    // is skipped rather than partly loaded.
                    graphicsBase = HelperFunctions.CreateGraphicsById(lineType);
                }
                if (graphicsBase == null)
                    return null;

                // 是否能显示，不能显示的背景和所有圆点都不显示,如果有新的属性应该在后面增加is判断
                bool isShow = true;;
                // Set when the ExtendLine attribute is met in the loop. The check after the loop
                // reads it to decide whether ExtendLine must be reset.
                bool isExistExtendLine = false;  //老数据是没有延长线这个tag的

                //读取节点属性
                foreach (XmlNode subNode in lineAttributes)
                {
                    // The skip keeps the ToLower and TryParse calls in the branches below from
                    // ever seeing a null value.
                    if (subNode == null || subNode.Value == null)
                        continue;

                    // Names are compared exactly and case-sensitively, so a differently cased name
                    // falls through to the final ExtraProperty branch and is kept as is. Type,
                    // name and visibility match empty branches so they are not copied into
                    // ExtraProperty. The type was applied above, and visibility is taken from the
                    // manager after the loop.
                    string nodeName = subNode.Name;
                    //线
                    if (nodeName == DrawlineConfigNames.CloudId)
                    {
                        long cloudId;
                        // A CloudId that is not a valid long leaves CloudID as it was. On save,
                        // the writer assigns a new id only when CloudID is -1.
                        if (long.TryParse(subNode.Value, out cloudId))
                            graphicsBase.CloudID = cloudId;
                    }
                    else if (nodeName == DrawlineConfigNames.LineType) { }
                    else if (nodeName == DrawlineConfigNames.LineName) { }
                    else if (nodeName == DrawlineConfigNames.IsVisible) { }
                    else if (nodeName == DrawlineConfigNames.LineThickness)
                    {
                        double lineThickness;
                        // A non-numeric thickness leaves the drawing's current LineThickness
                        // unchanged, unlike opacity, which falls back to 1.
                        if (double.TryParse(subNode.Value, out lineThickness))
                        {
                            // The thickness is clamped to 1..4 and then truncated, so 0.5 loads as
                            // 1, 2.7 as 2 and 9 as 4.
                            if (lineThickness < 1)
                                lineThickness = 1;
                            else if (lineThickness > 4)
                                lineThickness = 4;

                            graphicsBase.LineThickness = (int)lineThickness;
                        }
                    }
                    else if (nodeName == "Color")
                    {
                        int color;
                        // The name is a literal here, the same literal the writer uses. The
                        // integer is turned back into a colour by HelperFunctions.IntToColor,
                        // which is paired with ColorToInt in SetDrawlineNodeValue.
                        if (int.TryParse(subNode.Value, out color))
                            graphicsBase.ObjectColor = HelperFunctions.IntToColor(color);
                    }
                    else if (nodeName == DrawlineConfigNames.IsCrossPeriodLine)
                    {
                        // Only the exact string "1" counts as true. Any other value, including
                        // "true", reads as false.
                        if (subNode.Value.ToLower() == "1")
                            graphicsBase.IsCrossPeriodLine = true;
                        else
                            graphicsBase.IsCrossPeriodLine = false;
                    }
                    else if (nodeName == DrawlineConfigNames.PeriodID)
                    {
                        // The period id is copied verbatim, including an empty string. No check is
                        // made against existing periods.
                        graphicsBase.SourcePeriodID = subNode.Value;

                    }
                    else if (nodeName == DrawlineConfigNames.IsLocked)
                    {
                        // Same "1"-only rule as the other flags. The writer emits "1" or "0", so
                        // the locked state round-trips.
                        if (subNode.Value.ToLower() == "1")
                            graphicsBase.Locked = true;
                        else
                            graphicsBase.Locked = false;
                    }
                    else if (nodeName == DrawlineConfigNames.IsPercentageMode)
                    {
                        // This flag applies only to profit/loss drawings. For any other type the
                        // attribute is dropped, since its branch matched and the ExtraProperty
                        // fallback is never reached.
                        var item = graphicsBase as GraphicsProfitLossbase;
                        if (item != null)
                        {
                            if (subNode.Value.ToLower() == "1")
                                item.IsPercentageMode = true;
                            else
                                item.IsPercentageMode = false;
                        }
                    }

                    //背景
                    else if (nodeName == DrawlineConfigNames.LineBrushKey)
                        graphicsBase.LineBrushKey = subNode.Value;
                    else if (nodeName == DrawlineConfigNames.BackgroundBrushKey)
                    {
                        // The value cannot be null here because of the guard at the top of the
                        // loop, so this branch covers only the empty string. In that case
                        // BackgroundBrushKey is not assigned and keeps its previous value.
                        if (string.IsNullOrEmpty(subNode.Value))
                        {
                            graphicsBase.BackgroundVisible = false;
                            // An empty brush key also hides the background for any
                            // BackgroundVisible attribute read after this one.
                            isShow = false;
                        }
                        else
                            graphicsBase.BackgroundBrushKey = subNode.Value;
                    }
                    else if (nodeName == DrawlineConfigNames.LineOpacity)
                    {
                        double lineOpacity;
                        // A non-numeric opacity falls back to fully opaque (1). Parsed values are
                        // not range-checked, so 1.5 or -0.2 are stored as given.
                        if (double.TryParse(subNode.Value, out lineOpacity))
                            graphicsBase.LineOpacity = lineOpacity;
                        else
                            graphicsBase.LineOpacity = 1;
                    }
                    else if (nodeName == DrawlineConfigNames.BackgroundVisible)
                    {
                        // The result does not depend on attribute order. The writer puts
                        // BackgroundVisible before BackgroundBrushKey, so this branch usually runs
                        // while isShow is still true. A later empty brush key then still forces
                        // BackgroundVisible to false.
                        if (subNode.Value.ToLower() == "0" || !isShow)
                            graphicsBase.BackgroundVisible = false;
                        else
                            graphicsBase.BackgroundVisible = true;
                    }
                    else if (nodeName == DrawlineConfigNames.BackgroundOpacity)
                    {
                        double backgroundOpacity;
                        // Same rule as line opacity: 1 when the text cannot be parsed, and no
                        // clamping of parsed values.
                        if (double.TryParse(subNode.Value, out backgroundOpacity))
                            graphicsBase.BackgroundOpacity = backgroundOpacity;
                        else
                            graphicsBase.BackgroundOpacity = 1;
                    }
                    else if (nodeName == DrawlineConfigNames.DashLineType)
                    {
                        int dashLineType;
                        // An unreadable dash style resets to 0 instead of keeping the current
                        // value.
                        if (int.TryParse(subNode.Value, out dashLineType))
                            graphicsBase.DashLineType = dashLineType;
                        else
                            graphicsBase.DashLineType = 0;
                    }
                    else if (nodeName == DrawlineConfigNames.IsShowTextMark)
                    {
                        // The writer emits this attribute only when the nullable IsShowTextMark
                        // has a value. When the attribute is absent, the property keeps whatever
                        // the new object had.
                        if (subNode.Value.ToLower() == "1")
                            graphicsBase.IsShowTextMark = true;
                        else
                            graphicsBase.IsShowTextMark = false;
                    }
                    else if (nodeName == DrawlineConfigNames.ExtendLine)
                    {
                        //先把老数据用的填进去，新版本填进去但是没有数据用的自己就能填进去
                        isExistExtendLine = true;
                        int extendLine;
                        // A parse failure gives 0, the same value a missing attribute gets after
                        // the loop, so both cases load alike.
                        if (int.TryParse(subNode.Value, out extendLine))
                            graphicsBase.ExtendLine = extendLine;
                        else
                            graphicsBase.ExtendLine = 0;
                    }
                        
                    //文本、标签
                    else if (nodeName == DrawlineConfigNames.TextFontBrushKey)
                    {
                        // Text attributes apply only when the drawing derives from
                        // GraphicsTextBase. For other types they are dropped rather than stored in
                        // ExtraProperty, which is the same pattern as for the other type-specific
                        // branches below.
                        var item = graphicsBase as GraphicsTextBase;
                        if (item != null)
                            item.TextFontBrushKey = subNode.Value;
                    }
                    else if (nodeName == DrawlineConfigNames.TextFontFamilyName)
                    {
                        var item = graphicsBase as GraphicsTextBase;
                        if (item != null)
                            item.TextFontFamilyName = subNode.Value;
                    }
                    else if (nodeName == DrawlineConfigNames.TextContent)
                    {
                        // The XML parser has already unescaped the attribute text, so the content
                        // is assigned exactly as it was when saved.
                        var item = graphicsBase as GraphicsTextBase;
                        if (item != null)
                            item.TextContent = subNode.Value;
                    }
                    else if (nodeName == DrawlineConfigNames.TextBold)
                    {
                        var item = graphicsBase as GraphicsTextBase;
                        if (item != null)
                        {
                            if (subNode.Value.ToLower() == "1")
                                item.TextBold = true;
                            else
                                item.TextBold = false;
                        }
                    }
                    else if (nodeName == DrawlineConfigNames.TextUnderline)
                    {
                        var item = graphicsBase as GraphicsTextBase;
                        if (item != null)
                        {
                            if (subNode.Value.ToLower() == "1")
                                item.TextUnderline = true;
                            else
                                item.TextUnderline = false;
                        }
                    }
                    else if (nodeName == DrawlineConfigNames.TextFontSize)
                    {
                        var item = graphicsBase as GraphicsTextBase;
                        if (item != null)
                        {
                            double fontsize;
                            // An unreadable font size falls back to 14. Parsed sizes are not
                            // clamped, so zero or negative values load as written.
                            if (double.TryParse(subNode.Value, out fontsize))
                                item.TextFontSize = fontsize;
                            else
                                item.TextFontSize = 14;
                        }
                    }
                    else if (nodeName == DrawlineConfigNames.TextBorderVisible)
                    {
                        var item = graphicsBase as GraphicsTextBase;
                        if (item != null)
                        {
                            if (subNode.Value.ToLower() == "1")
                                item.BorderVisible = true;
                            else
                                item.BorderVisible = false;
                        }
                    }
                    else if (nodeName == DrawlineConfigNames.TextMaxLength)
                    {
                        var item = graphicsBase as GraphicsTextBase;
                        if (item != null)
                        {
                            // Example: "0" or "-5" become -1, "20" stays 20, and "abc" also gives
                            // -1.
                            int maxLength;
                            if (int.TryParse(subNode.Value, out maxLength))
                            {
                                // Zero or negative maximum lengths are stored as -1, the same
                                // value used when the attribute cannot be parsed.
                                if (maxLength <= 0)
                                    maxLength = -1;
                                item.TextMaxLength = maxLength;
                            }
                            else
                                item.TextMaxLength = -1;
                        }
                    }

                    //自由笔画线
                    else if (nodeName == DrawlineConfigNames.GraffitiPath)
                    {
                        // Geometry.Parse reads WPF path markup, the form the writer stores through
                        // GraffitiPath.ToString(). Invalid markup throws, and the outer catch
                        // turns that into null for the whole drawing.
                        var item = graphicsBase as GraphicsGraffitiLine;
                        if (item != null)
                            item.GraffitiPath = Geometry.Parse(subNode.Value).GetFlattenedPathGeometry();
                    }
                    else if (nodeName == DrawlineConfigNames.OriginXUnitWidth)
                    {
                        var item = graphicsBase as GraphicsGraffitiLine;
                        if (item != null)
                        {
                            double originXUnitWidth;
                            // Unlike the other numeric attributes, an unparsable unit width has no
                            // default and rejects the whole drawing. A missing attribute, though,
                            // leaves the current value and the drawing still loads.
                            if (double.TryParse(subNode.Value, out originXUnitWidth))
                                item.OriginXUnitWidth = originXUnitWidth;
                            else
                                return null;
                        }
                    }
                    else if (nodeName == DrawlineConfigNames.OriginYUnitHeight)
                    {
                        var item = graphicsBase as GraphicsGraffitiLine;
                        if (item != null)
                        {
                            double originYUnitHeight;
                            // Same rule as the width: an unreadable height returns null for the
                            // entire node.
                            if (double.TryParse(subNode.Value, out originYUnitHeight))
                                item.OriginYUnitHeight = originYUnitHeight;
                            else
                                return null;
                        }
                    }
                    //翻转状态
                    else if (nodeName == DrawlineConfigNames.InitOverTurnState)
                    {
                        var item = graphicsBase as GraphicsGraffitiLine;
                        if (item != null)
                        {
                            // The flip state follows the usual "1"-only rule. The writer always
                            // emits this attribute for graffiti lines.
                            if (subNode.Value.ToLower() == "1")
                                item.InitOverTurnState = true;
                            else
                                item.InitOverTurnState = false;
                        }
                    }
                    else
                    {
                        //ExtraProperty
                        graphicsBase.ExtraProperty[nodeName] = subNode.Value;
                    }
                }

                // Older files have no ExtendLine attribute, so any value left over from
                // construction is reset to 0.
                if (!isExistExtendLine)
                {
                    graphicsBase.ExtendLine = 0;
                }

                //默认可见
                graphicsBase.IsVisible = DrawlineManager.GetInstance().IsVisibleState;

                //读取节点属性
                XmlNodeList lineNodes = lineNode.ChildNodes;

                // All scale configs are unchecked first because the writer only saves checked
                // ones. After loading, exactly the configs that have a DynamicLineConfig child end
                // up checked.
                var graphicsMulti = graphicsBase as GraphicsMultiScaleLinesBase;
                // Example: when saved children carry indexes 1 and 3, each with IsChecked "1",
                // only configs 1 and 3 end up checked. A child whose index GetLineConfig does not
                // know changes nothing.
                if (graphicsMulti != null)
                    graphicsMulti.LineConfigs.ForEach(x => x.IsChecked = false);
                //点信息
                foreach (XmlNode node in lineNodes)
                {
                    // ChildNodes also holds text and comment nodes. Their names, such as "#text",
                    // match no branch below, so they are skipped.
                    XmlNode lineChild = node;
                    string nodeName = lineChild.Name;
                    if (nodeName == DrawlineConfigNames.BasePoint)
                    {
                        // A base point has no Distance or IsBasePoint handling, so such attributes
                        // on a BasePoint element go into its ExtraProperty.
                        XmlAttributeCollection attrs = lineChild.Attributes;
                        KeyPointData xmlPt = new KeyPointData();
                        foreach (XmlNode attr in attrs)
                        {
                            XmlNode attrNode = attr;
                            string attrName = attrNode.Name;
                            string attrValue = attrNode.Value;
                            // An unreadable time becomes DateTime.MinValue instead of rejecting
                            // the drawing, so the point still loads.
                            if (attrName == DrawlineConfigNames.XTime)
                                xmlPt.RealTime = TryParseExactDateTime(attrValue);
                            else if (attrName == DrawlineConfigNames.YData)
                            {
                                double price;
                                // An unparsable price leaves the KeyPointData default in place
                                // rather than aborting.
                                if (double.TryParse(attrValue, out price))
                                    xmlPt.Price = price;
                            }
                            else if (attrName == DrawlineConfigNames.OpenPrice)
                            {
                                double price;
                                if (double.TryParse(attrValue, out price))
                                    xmlPt.OpenPrice = price;
                            }
                            else if (attrName == DrawlineConfigNames.FuQuanState)
                            {
                                //复权标记
                                xmlPt.FuquanState = attrValue;
                            }
                            else
                                xmlPt.ExtraProperty[attrName] = attrValue;
                        }
                        // A later BasePoint or IsBasePoint key point replaces an earlier one, so
                        // only the last base point in the node is kept.
                        graphicsBase.XmlBasePoint = xmlPt;
                    }
                    else if (nodeName == DrawlineConfigNames.KeyPoint)
                    {
                        // Ordinary key points are appended in document order, which keeps the
                        // order in which the writer emitted XmlPointData.
                        bool isBasePoint = false;
                        XmlAttributeCollection attrs = lineChild.Attributes;
                        KeyPointData xmlPt = new KeyPointData();
                        foreach (XmlNode attr in attrs)
                        {
                            XmlNode attrNode = attr;
                            string attrName = attrNode.Name;
                            string attrValue = attrNode.Value;
                            // If the attribute appears more than once, the last value decides.
                            // Only "1" makes the point a base point.
                            if (attrName == DrawlineConfigNames.IsBasePoint)
                            {
                                if (attrValue.ToLower() == "1")
                                    isBasePoint = true;
                                else
                                    isBasePoint = false;
                            }
                            else if (attrName == DrawlineConfigNames.Distance)
                            {
                                int distance;
                                // A distance that is not an integer leaves the point's default
                                // Distance.
                                if (int.TryParse(attrValue, out distance))
                                    xmlPt.Distance = distance;
                            }
                            else if (attrName == DrawlineConfigNames.XTime)
                                xmlPt.RealTime = TryParseExactDateTime(attrValue);
                            else if (attrName == DrawlineConfigNames.YData)
                            {
                                double price;
                                if (double.TryParse(attrValue, out price))
                                    xmlPt.Price = price;
                            }
                            else if (attrName == DrawlineConfigNames.OpenPrice)
                            {
                                double price;
                                if (double.TryParse(attrValue, out price))
                                    xmlPt.OpenPrice = price;
                            }
                            else if (attrName == DrawlineConfigNames.FuQuanState)
                            {
                                //复权标记
                                xmlPt.FuquanState = attrValue;
                            }
                            else
                                xmlPt.ExtraProperty[attrName] = attrValue;

                        }
                        // A KeyPoint marked as the base point is stored as the base point and not
                        // added to the ordinary point list.
                        if (isBasePoint)
                            graphicsBase.XmlBasePoint = xmlPt;
                        else
                            graphicsBase.XmlPointData.Add(xmlPt);
                    }
                    else if (nodeName == DrawlineConfigNames.DynamicLineConfig && graphicsBase is GraphicsMultiScaleLinesBase)
                    {
                        // DynamicLineConfig children reach this branch only for multi-scale
                        // drawings. For any other type the condition above skips them entirely.
                        XmlAttributeCollection attrs = lineChild.Attributes;
                        SetMultiLineConfig(graphicsBase as GraphicsMultiScaleLinesBase, attrs);
                    }
                }
                // Reached only when every attribute and child has been read without throwing, and
                // no graffiti unit value has rejected the node.
                return graphicsBase;
            }
            catch (Exception ex)
            {
                // Any exception while reading one node is logged and reported, and null is
                // returned so the caller can skip that drawing.
                LogHelper.Quote.LogError("读取画线xml节点出错，" + ex.ToString());
                // The exception is uploaded after it is logged. The method then falls through to
                // the final return null.
                DrawLineToolInit.Instance.UploadException("画线", "CreateGraphicsFromXml", ex, "");
            }
            return null;
        }

        /// <summary>
        /// Applies one DynamicLineConfig element to the scale config selected by its index
        /// attribute. A missing or non-integer index, or one for which GetLineConfig returns null,
        /// leaves every config untouched.
        /// </summary>
        internal static void SetMultiLineConfig(GraphicsMultiScaleLinesBase graphicsMulti, XmlAttributeCollection scaleLineAttributes)
        {
            if (scaleLineAttributes == null)
                return;

            var indexNode = scaleLineAttributes.GetNamedItem(DrawlineConfigNames.DynamicLineIndex);
            int index;
            if (indexNode != null && int.TryParse(indexNode.Value, out index))
            {
                var lineConfig = graphicsMulti.GetLineConfig(index);
                if (lineConfig != null)
                {
                    // A per-element flag that starts false. It becomes true only after a non-empty
                    // brush key on this same element, and it controls whether a later opacity is
                    // accepted.
                    bool isCloseOpacity = false;
                    foreach (XmlNode subNode in scaleLineAttributes)
                    {
                        XmlNode lineChild = subNode;
                        string nodeName = lineChild.Name;
                        string nodeValue = lineChild.Value;

                        // An unreadable scale keeps the config's existing Scale.
                        if (nodeName == DrawlineConfigNames.DynamicLineScale)
                        {
                            double scale;
                            if (double.TryParse(nodeValue, out scale))
                                lineConfig.Scale = scale;
                        }
                        else if (nodeName == DrawlineConfigNames.DynamicLineIndex)
                        {

                        }
                        else if (nodeName == DrawlineConfigNames.DynamicLineIsChecked)
                        {
                            // The writer always stores "1" here, because it saves only checked
                            // configs. Any other value unchecks the config.
                            if (nodeValue.ToLower() == "1")
                                lineConfig.IsChecked = true;
                            else
                                lineConfig.IsChecked = false;
                        }
                        else if (nodeName == DrawlineConfigNames.DynamicLineBackgroundBrushKey)
                        {
                            // Example: a brush of "" followed by an opacity of "0.5" gives opacity
                            // 0. A brush of "k" followed by "0.5" gives 0.5. An opacity of "0.5"
                            // before a brush of "k" gives 0 with Brushkey "k".
                            if (string.IsNullOrEmpty(nodeValue))
                            {
                                // An empty background brush key means the band has no fill, so its
                                // opacity is 0.
                                lineConfig.Opacity = 0;
                            }
                            else
                            {
                                // Opacity is only taken from the file once a non-empty brush key
                                // has been seen on this element. The writer emits the brush key
                                // before the opacity, so that order must be kept when saving. If
                                // the opacity attribute comes first, the opacity is forced to 0.
                                isCloseOpacity = true;
                                // The brush key is assigned only when it is non-empty. An empty
                                // key keeps the previous Brushkey and only zeroes the opacity.
                                lineConfig.Brushkey = nodeValue;
                            }
                        }
                        else if (nodeName == DrawlineConfigNames.DynamicLineBackgroundOpacity)
                        {
                            if (isCloseOpacity)
                            {
                                double backgroundOpacity;
                                // Once the flag is set, an unparsable opacity leaves the current
                                // Opacity rather than zeroing it.
                                if (double.TryParse(nodeValue, out backgroundOpacity))
                                    lineConfig.Opacity = backgroundOpacity;
                            }
                            else
                            {
                                lineConfig.Opacity = 0;
                            }
                        }
                        else
                            lineConfig.ExtraProperty[nodeName] = nodeValue;
                    }
                }

            }

        }

        /// <summary>
        /// 设置画线属性值
        /// <param name="basicNode"></param>
        /// <param name="graphic"></param>
        /// <returns>是否写入sql</returns>
        /// </summary>
        internal static bool SetDrawlineNodeValue(XmlDocument xmlDoc, XmlElement basicNode, GraphicsBase graphic, Stack<long> _newIDs)
        {
            // Writes one drawing's attributes and child elements onto basicNode. xmlDoc is used
            // only to create the child elements. Extra properties are written after the fixed
            // attributes, and SetAttribute replaces a value, so an extra key equal to a fixed name
            // overrides it. On any exception it logs, uploads and returns false, and the
            // attributes set before the failure stay on the node.
            try
            {
                // Starts false and becomes true only when a new id is popped below. The LineType
                // written next is graphic.ID, which the reader passes back to CreateGraphicsById.
                bool isWriteSql = false;
                //线属性
                basicNode.SetAttribute(DrawlineConfigNames.LineType, graphic.ID.ToString());
                //没有id，是一条新画线
                if (graphic.CloudID == -1 && _newIDs != null && _newIDs.Count > 0)
                {
                    // A drawing still holding the -1 id takes the next pre-allocated id from the
                    // stack. The true return value tells the caller that a new record needs
                    // writing. With no ids left, it stays -1 and is written that way.
                    graphic.CloudID = _newIDs.Pop();
                    isWriteSql = true;
                }
                // Written after the possible pop, so a newly assigned id is the one saved in the
                // file.
                basicNode.SetAttribute(DrawlineConfigNames.CloudId, graphic.CloudID.ToString());

                // The name is saved, but the reader uses it only to tell the shared type 70 apart.
                // It does not set Name.
                basicNode.SetAttribute(DrawlineConfigNames.LineName, graphic.Name);
                basicNode.SetAttribute(DrawlineConfigNames.IsCrossPeriodLine, graphic.IsCrossPeriodLine ? "1" : "0");
                // The source period is only written for cross-period lines, and the reader leaves
                // SourcePeriodID untouched when the attribute is absent.
                if (graphic.IsCrossPeriodLine)//跨周期下的源周期信息
                    basicNode.SetAttribute(DrawlineConfigNames.PeriodID, graphic.SourcePeriodID);
                // The thickness is saved as is, but the reader clamps it to 1..4. A value outside
                // that range comes back clamped.
                basicNode.SetAttribute(DrawlineConfigNames.LineThickness, graphic.LineThickness.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.IsLocked, graphic.Locked ? "1" : "0");
                basicNode.SetAttribute(DrawlineConfigNames.LineBrushKey, graphic.LineBrushKey);
                // Both double.ToString here and the reader's double.TryParse use the current
                // culture. The decimal separator in the file therefore depends on the culture at
                // save and at load.
                basicNode.SetAttribute(DrawlineConfigNames.LineOpacity, graphic.LineOpacity.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.DashLineType, graphic.DashLineType.ToString());
                //背景属性
                basicNode.SetAttribute(DrawlineConfigNames.BackgroundVisible, graphic.BackgroundVisible ? "1" : "0");
                // This is written after BackgroundVisible. If the key is empty, the reader hides
                // the background on reload whatever the visible flag says.
                basicNode.SetAttribute(DrawlineConfigNames.BackgroundBrushKey, graphic.BackgroundBrushKey);
                basicNode.SetAttribute(DrawlineConfigNames.BackgroundOpacity, graphic.BackgroundOpacity.ToString());

                // The reader ignores this value and sets IsVisible from DrawlineManager instead.
                basicNode.SetAttribute(DrawlineConfigNames.IsVisible, graphic.IsVisible ? "1" : "0");
                // A null IsShowTextMark writes nothing, so the reader keeps the new object's
                // default.
                if (graphic.IsShowTextMark != null)
                    basicNode.SetAttribute(DrawlineConfigNames.IsShowTextMark, (graphic.IsShowTextMark.Value ? "1" : "0"));

                // Zero or negative extension values are all saved as "0", matching the default the
                // reader applies.
                if (graphic.ExtendLine > 0)
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, graphic.ExtendLine.ToString());
                else
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, "0");

                // Color is only written when the object colour is in use. Otherwise the reader
                // keeps the drawing's default colour.
                if (graphic.UsingObjectColor)
                    basicNode.SetAttribute("Color", HelperFunctions.ColorToInt(graphic.ObjectColor).ToString());

                // The path, unit width, unit height and flip state are always written together.
                // The reader rejects the drawing if either unit value cannot be parsed.
                if (graphic is GraphicsGraffitiLine)
                {
                    var item = graphic as GraphicsGraffitiLine;
                    string graffitiPath = item.GraffitiPath.ToString();
                    basicNode.SetAttribute(DrawlineConfigNames.GraffitiPath, graffitiPath);
                    basicNode.SetAttribute(DrawlineConfigNames.OriginXUnitWidth, item.OriginXUnitWidth.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.OriginYUnitHeight, item.OriginYUnitHeight.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.InitOverTurnState, item.InitOverTurnState ? "1" : "0");
                }
                //文本
                if (graphic is GraphicsTextBase)
                {
                    var item = graphic as GraphicsTextBase;
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontFamilyName, item.TextFontFamilyName);
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontBrushKey, item.TextFontBrushKey);
                    basicNode.SetAttribute(DrawlineConfigNames.TextContent, item.TextContent);
                    basicNode.SetAttribute(DrawlineConfigNames.TextBold, item.TextBold ? "1" : "0");
                    basicNode.SetAttribute(DrawlineConfigNames.TextUnderline, item.TextUnderline ? "1" : "0");
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontSize, item.TextFontSize.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.TextBorderVisible, item.BorderVisible ? "1" : "0");

                    // Only plain text and callout drawings save their maximum length. Other text
                    // drawings keep their existing TextMaxLength on reload.
                    if (graphic is GraphicsText || graphic is GraphicsCallout)
                        basicNode.SetAttribute(DrawlineConfigNames.TextMaxLength, item.TextMaxLength.ToString());
                }
                // 量化线 百分比属性
                if (graphic is GraphicsProfitLossbase)
                {
                    // The profit/loss flag is written as "1" or "0", matching the reader's branch
                    // that applies only to GraphicsProfitLossbase.
                    basicNode.SetAttribute(DrawlineConfigNames.IsPercentageMode, (graphic as GraphicsProfitLossbase).IsPercentageMode ? "1" : "0");
                }

                //ExtraProperty
                foreach (var extra in graphic.ExtraProperty)
                    basicNode.SetAttribute(extra.Key, extra.Value);

                //多级画线子级数据
                if (graphic is GraphicsMultiScaleLinesBase)
                {
                    List<LinePropertyConfig> lineConfigs = (graphic as GraphicsMultiScaleLinesBase).LineConfigs;
                    // Configs are visited in list order, so the saved children appear in that
                    // order. The reader, however, locates each one by its index attribute, not by
                    // position.
                    foreach (LinePropertyConfig config in lineConfigs)
                    {
                        // Only checked scale lines are written. This is why the reader clears
                        // every IsChecked flag before applying the saved ones.
                        if (config.IsChecked)
                        {
                            // The element is appended before its attributes are set. The order of
                            // the SetAttribute calls below fixes the attribute order in the
                            // output, which the reader's opacity rule depends on.
                            XmlElement lineConfigNode = xmlDoc.CreateElement(DrawlineConfigNames.DynamicLineConfig);
                            basicNode.AppendChild(lineConfigNode);
                            lineConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineIndex, config.Index.ToString());
                            lineConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineIsChecked, "1");
                            // The scale uses the same culture-dependent double formatting as the
                            // other numeric attributes.
                            lineConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineScale, config.Scale.ToString());
                            // The brush key must come before the opacity, because the reader only
                            // accepts the opacity after it has seen a non-empty brush key.
                            lineConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundBrushKey, config.Brushkey.ToString());
                            lineConfigNode.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundOpacity, config.Opacity.ToString());

                            //ExtraProperty
                            foreach (var extra in config.ExtraProperty)
                                lineConfigNode.SetAttribute(extra.Key, extra.Value);
                        }
                    }
                }

                //点信息
                if (!graphic.IsCrossPeriodLine && graphic.XmlBasePoint != null)
                {
                    //基准点
                    XmlElement pointNode = xmlDoc.CreateElement(DrawlineConfigNames.BasePoint);
                    // The base point is skipped for cross-period lines, so those drawings reload
                    // without an XmlBasePoint.
                    basicNode.AppendChild(pointNode);
                    // Times are written with 14 digits, which the reader handles in its branch for
                    // strings longer than 12 characters.
                    string xmlTime = graphic.XmlBasePoint.RealTime.ToString("yyyyMMddHHmmss");
                    pointNode.SetAttribute(DrawlineConfigNames.XTime, xmlTime);  //x坐标
                    pointNode.SetAttribute(DrawlineConfigNames.YData, graphic.XmlBasePoint.Price.ToString());
                    pointNode.SetAttribute(DrawlineConfigNames.OpenPrice, graphic.XmlBasePoint.OpenPrice.ToString());
                    // Within this block, the adjustment-state tag is written only when the drawing
                    // is a GraphicsHorizonLine or a GraphicsProfitLossbase and the state is
                    // non-empty.
                    if (!string.IsNullOrEmpty(graphic.XmlBasePoint.FuquanState))
                    {
                        if (graphic.IsCrossPeriodLine || graphic is GraphicsHorizonLine || graphic is GraphicsProfitLossbase)
                            pointNode.SetAttribute(DrawlineConfigNames.FuQuanState, graphic.XmlBasePoint.FuquanState.ToString());
                    }

                    // Extra properties on the base point are written after the fixed ones, so a
                    // matching key replaces a fixed attribute.
                    foreach (var extra in graphic.XmlBasePoint.ExtraProperty)
                        pointNode.SetAttribute(extra.Key, extra.Value);
                }

                // Points are written in XmlPointData order. The reader appends KeyPoint children
                // in document order, so the sequence round-trips.
                foreach (KeyPointData item in graphic.XmlPointData)
                {
                    XmlElement pointNode = xmlDoc.CreateElement(DrawlineConfigNames.KeyPoint);
                    basicNode.AppendChild(pointNode);
                    // The same 14-digit format is used as for the base point, so both parse the
                    // same way.
                    string xmlTime = item.RealTime.ToString("yyyyMMddHHmmss");
                    pointNode.SetAttribute(DrawlineConfigNames.XTime, xmlTime);  //x坐标
                    // Distance is always written here, while the reader reads it only on KeyPoint
                    // elements, not on BasePoint.
                    pointNode.SetAttribute(DrawlineConfigNames.Distance, item.Distance.ToString());
                    // The reader has no branch for this attribute. On reload it lands in the
                    // point's ExtraProperty, and the loop below writes it again with the stored
                    // value.
                    pointNode.SetAttribute(DrawlineConfigNames.YDataType, "20480");//y坐标类型为0x5000(20480自定义类型值)
                    pointNode.SetAttribute(DrawlineConfigNames.YData, item.Price.ToString());
                    pointNode.SetAttribute(DrawlineConfigNames.OpenPrice, item.OpenPrice.ToString());
                    // The adjustment-state tag on ordinary points is only kept for cross-period
                    // lines.
                    if (graphic.IsCrossPeriodLine && !string.IsNullOrEmpty(item.FuquanState))
                        pointNode.SetAttribute(DrawlineConfigNames.FuQuanState, item.FuquanState.ToString());

                    // Extra properties go last and can replace any fixed attribute of the same
                    // name, including the YDataType set above.
                    foreach (var extra in item.ExtraProperty)
                        pointNode.SetAttribute(extra.Key, extra.Value);
                }
                // True only when this call popped a new id from the stack. Drawings that already
                // had an id return false.
                return isWriteSql;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("画线写入xml节点属性出错，错误:" + ex.ToString());
                DrawLineToolInit.Instance.UploadException("画线", "SetDrawlineNodeValue", ex, "");
                // The false return here carries the same value as "no new id", so the caller
                // cannot tell a failure from an existing drawing by this result alone.
                return false;
            }
        }


        /// <summary>
        /// Never throws: empty, short or malformed input all yield DateTime.MinValue, so callers
        /// must treat MinValue as "no time".
        /// </summary>
        internal static DateTime TryParseExactDateTime(string time)
        {
            try
            {
                // Dispatch is by length only. A length of 8 reads a date, 9 to 12 reads minutes
                // and over 12 reads seconds. Any length that cannot supply every field, such as 9,
                // 11 or 13, makes Substring throw, and the catch then returns MinValue.
                if (string.IsNullOrEmpty(time))
                    return DateTime.MinValue;

                // Exactly eight characters are read as year, month and day, with the time of day
                // set to midnight.
                if (time.Length == 8)
                {   //yyyyMMdd
                    var y = time.Substring(0, 4);
                    var M = time.Substring(4, 2);
                    var d = time.Substring(6, 2);
                    // Non-digit characters or out-of-range fields, such as month 13, throw and
                    // also end up as MinValue.
                    return new DateTime(Convert.ToInt16(y), Convert.ToInt16(M), Convert.ToInt16(d));
                }
                else if (time.Length > 8 && time.Length < 13)
                {   //yyyyMMddHHmm
                    // Only length 12 fully succeeds in this branch, because length 10 also throws
                    // on the minute field. Seconds are always 0 here.
                    var y = time.Substring(0, 4);
                    var M = time.Substring(4, 2);
                    var d = time.Substring(6, 2);
                    var h = time.Substring(8, 2);
                    var m = time.Substring(10, 2);
                    return new DateTime(Convert.ToInt16(y), Convert.ToInt16(M), Convert.ToInt16(d),
                                        Convert.ToInt16(h), Convert.ToInt16(m), 0);
                }
                else if (time.Length > 12)
                {   //yyyyMMddHHmmss
                    // Characters after the fourteenth are ignored. For example, a value with three
                    // extra fractional digits reads only its first 14 and drops the rest.
                    var y = time.Substring(0, 4);
                    var M = time.Substring(4, 2);
                    var d = time.Substring(6, 2);
                    var h = time.Substring(8, 2);
                    var m = time.Substring(10, 2);
                    var s = time.Substring(12, 2);
                    return new DateTime(Convert.ToInt16(y), Convert.ToInt16(M), Convert.ToInt16(d),
                                        Convert.ToInt16(h), Convert.ToInt16(m), Convert.ToInt16(s));
                }
                else
                {
                    // Reached only for non-empty strings of one to seven characters.
                    return DateTime.MinValue;
                }
            }
            catch
            {
                // Every parse failure maps to DateTime.MinValue, which is the same value returned
                // for empty input.
                return DateTime.MinValue;
            }
        }

    }
}
