/*
 * Keeps the column layout of each data grid (column order, width, sort column and direction) in
 * one static XML document. The document is loaded from a per-account file under the application's
 * users folder and written back to it. The singleton Instance builds the manager once and drops
 * saved nodes whose key contains "diy-". UpdateDataGridColumnConfigs merges a grid's columns with
 * its saved node and reorders the caller's array. SetValue, UpdateColumnSequenceNumber and
 * UpdateColumnWidth change the document later, with widths read from the column collections
 * registered through AddDataGridInDictionary. Edits stay in memory; the file is written only by
 * the constructor's cleanup, a keyless UpdateColumnWidth and RemoveAllDiyWidgetNodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Jalsavan.Sdk;
using Privotec.Util;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows;

namespace Flight.BusinessModule
{
    /// <summary>
    /// 交易表格配置项管理器
    /// </summary>
    public class QueryConfigsManager
    {
        /// <summary>
        /// Width of a grid's account column (the multi-account grids' first column).
        /// </summary>
        public const int BrokerAccountDataGridColumnWidth = 146;

        #region 枚举类型

        /// <summary>
        /// widget名称
        /// </summary>
        public enum QueryWidgetName
        {
            /// <summary>
            /// 期货条件单组件
            /// </summary>
            CondOrderWidget,
            /// <summary>
            /// 期货止损单组件
            /// </summary>
            StopOrderWidget,
            /// <summary>
            /// 期权合约组件
            /// </summary>
            ContractWidget,
            /// <summary>
            /// 期权行权组件
            /// </summary>
            ExecOrderWidget,
            /// <summary>
            /// 期货撤下单组件中撤单列表
            /// </summary>
            ForQuoteWindow,
            /// <summary>
            /// 期货委托组件
            /// </summary>
            OpenOrderWidget,
            /// <summary>
            /// 期货委托组件的全部委托
            /// </summary>
            OrderWidget,
            /// <summary>
            /// 期货持仓组件
            /// </summary>
            PositionWidget,
            /// <summary>
            /// 期货全部成交组件的全部成交
            /// </summary>
            TradeWidget,
            /// <summary>
            /// 期货套利策略中的多品种组合表
            /// </summary>
            ArbitrageStrategyWidget,
            /// <summary>
            /// 期权持仓组件
            /// </summary>
            StockOptionPositionWidget,
            /// <summary>
            /// 期权全部委托组件
            /// </summary>
            StockOptionOrderWidget,
            /// <summary>
            /// 期权未完成组件
            /// </summary>
            StockOptionOpenOrderWidget,
            /// <summary>
            /// 期权全部成交组件
            /// </summary>
            StockOptionTradeWidget,
            /// <summary>
            /// 期权行权组件
            /// </summary>
            StockOptionExecOrderWidget,
            /// <summary>
            /// 期权合约组件
            /// </summary>
            StockOptionContractWidget,
            // No second names: a widget's name (ToString) is its grid's key in the saved column
            // configuration, and a value with two names gives either.
        }

        /// <summary>
        /// 配置节点名称
        /// </summary>
        public enum ConfigNodeName
        {
            /// <summary>
            /// 组件节点
            /// </summary>
            WidgetConfigNode,
            /// <summary>
            /// 列节点
            /// </summary>
            ColumnConfigNode,
            // names the query grids spell when they save their sort column and direction on the widget's node
            Configs = WidgetConfigNode, SortColumnNode = WidgetConfigNode, sortColumn = WidgetConfigNode,
        }

        #endregion

        #region 静态属性

        /// <summary>
        /// Guards singleton creation, the static document and the grid dictionary. C# locks are
        /// reentrant for the thread that holds them, so public methods holding this lock can call
        /// helpers that take it again.
        /// </summary>
        private static object _objLock = new object();
        //xml配置
        private static XmlDocument _xmlDoc = new XmlDocument();
        /// <summary>
        /// Created lazily by Instance and then reused for the rest of the process.
        /// </summary>
        private static QueryConfigsManager _queryConfigsManagerInstance;
        #endregion

        #region 属性

        /// <summary>
        /// Set once in the constructor from the account of the current token, so the file chosen
        /// when Instance is first used stays in place even if the account changes later.
        /// </summary>
        private string _configFilePath = "";
        //各个组件的datagird
        private Dictionary<string, Collection<DataGridColumn>> _widgetDataGridDictionary = new Dictionary<string, Collection<DataGridColumn>>();
        /// <summary>
        /// 此次登陆增加的自定义交易表格的key
        /// </summary>
        public List<string> DiyWidgtConfigKeys = new List<string>();

        #endregion

        #region 构造函数

        private QueryConfigsManager()
        {
            // Requires a current token with account info at the moment Instance is first read; the
            // account name becomes one folder of the path.
            string Account = NewProtocol.CurrentToken.Info.Account;
            // The path is under the application base directory, for example
            // users\<account>\personal_center\Query_DataGrid_Configs.xml.
            _configFilePath = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory, 
                @"users\" + Account + @"\personal_center\Query_DataGrid_Configs.xml");
            // Starts from an empty root, so the document is usable when the file is missing and
            // every later lookup finds a document element.
            NewRootXmlDocument();
            try
            {
                // With no file, the empty root stays in memory and the file is first created by a
                // later save.
                if (File.Exists(_configFilePath))
                {
                    // Load replaces the empty document built above, including its declaration,
                    // with the file's contents.
                    _xmlDoc.Load(_configFilePath);

                    // Matching nodes are collected first and removed after the loop, so the node
                    // list is not changed while it is being walked.
                    List<XmlNode> removeNodes = new List<XmlNode>();
                    XmlElement rootNode = _xmlDoc.DocumentElement;
                    if (rootNode != null)
                    {
                        // Every widget node directly under the root is checked, whatever its name
                        // attribute says.
                        XmlNodeList widgetConfigNodes = rootNode.SelectNodes(QueryDataGridConfigsXmlKeys.WidgetConfigNode);

                        foreach (XmlElement widgetConfigNode in widgetConfigNodes)
                        {
                            // A key containing "diy-" anywhere, such as "diy-3", marks a node from
                            // a previous session that is dropped at startup.
                            if (widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute).Contains("diy-"))
                            {
                                removeNodes.Add(widgetConfigNode);
                            }
                        }
                        foreach (XmlNode removeNode in removeNodes)
                        {
                            rootNode.RemoveChild(removeNode);
                        }
                        // The file is rewritten only when something was removed, so an unchanged
                        // file is not touched.
                        if (removeNodes.Count > 0)
                        {
                            // Saving here keeps the dropped nodes out of the file even if nothing
                            // else saves during this session.
                            _xmlDoc.Save(_configFilePath);
                            removeNodes.Clear();
                        }
                    }
                    else
                    {
                        // A loaded document with no root element is replaced with an empty root,
                        // the same state as when no file exists.
                        NewRootXmlDocument();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any load or save failure, such as malformed XML or an unreadable file, is logged
                // and the manager continues with an empty root. The file on disk stays as it is
                // until the next save overwrites it.
                LogHelper.Trade.LogError("交易表格配置文件加载异常！错误：" + ex.Message);
                NewRootXmlDocument();
            }
        }


        #endregion

        #region 公有方法

        /// <summary>
        /// 单例实例
        /// </summary>
        public static QueryConfigsManager Instance
        {
            // Double-checked creation: the outer test skips the lock once the instance exists, and
            // the inner test stops a second thread that waited on the lock from building another
            // instance.
            get
            {
                if (_queryConfigsManagerInstance == null)
                {
                    lock (_objLock)
                    {
                        if (_queryConfigsManagerInstance == null)
                        {
                            // The constructor runs inside the lock, and its own call to
                            // NewRootXmlDocument locks again on the same thread without blocking.
                            _queryConfigsManagerInstance = new QueryConfigsManager();
                        }
                    }
                }
                return _queryConfigsManagerInstance;
            }
        }

        /// <summary>
        /// 新建根xml配置
        /// </summary>
        private void NewRootXmlDocument()
        {
            // Replaces the static document outright; any node not yet saved is lost, and helpers
            // that held the old root must read DocumentElement again.
            lock (_objLock)
            {
                _xmlDoc = new XmlDocument();
                // The declaration names GBK, which XmlDocument.Save uses as the file encoding when
                // the document carries this declaration.
                _xmlDoc.AppendChild(_xmlDoc.CreateXmlDeclaration("1.0", "GBK", ""));
                XmlElement configsElement = _xmlDoc.CreateElement(QueryDataGridConfigsXmlKeys.RootNode);

                _xmlDoc.AppendChild(configsElement);
            }
        }

        /// <summary>
        /// 添加一个列节点
        /// </summary>
        /// <param name="widgetConfigKey">组件节点Key</param>
        /// <param name="columnNodeConfig">列节点配置</param>
        private void AddColumnNode(string widgetConfigKey, ColumnConfigsModel columnNodeConfig)
        {
            // Appends one column node to every widget node whose key matches, because the loop
            // does not stop at the first match. With no root element, an empty root is rebuilt and
            // nothing is added.
            lock (_objLock)
            {
                XmlElement rootNode = _xmlDoc.DocumentElement;
                if (rootNode == null)
                {
                    NewRootXmlDocument();
                    return;
                }
                foreach (XmlElement widgetConfigNode in rootNode.SelectNodes(QueryDataGridConfigsXmlKeys.WidgetConfigNode))
                {
                    if (widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute) == widgetConfigKey)
                    {
                        // The column's ID, sequence and width come straight from the model and are
                        // written as their integer strings.
                        XmlElement columnElement = CreateColumnNode(columnNodeConfig.ID.ToString(), columnNodeConfig.SequenceNumber.ToString(), columnNodeConfig.Width.ToString());
                        widgetConfigNode.AppendChild(columnElement);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the saved node for widgetConfigKey into a model, or creates both the node and a
        /// default model when no node has that key. This method takes no lock of its own;
        /// UpdateDataGridColumnConfigs calls it while holding _objLock.
        /// </summary>
        private GridDataConfigsModel GetGridDataConfigs(string widgetName, string widgetConfigKey, ColumnConfig[] columnConfigs)
        {
            GridDataConfigsModel gridConfigs = null;

            // A missing root is rebuilt and read again, so the rest of the method always has a
            // root to search and append to.
            XmlElement rootNode = _xmlDoc.DocumentElement;
            if (rootNode == null)
            {
                NewRootXmlDocument();
                rootNode = _xmlDoc.DocumentElement;
            }
            XmlNodeList widgetConfigNodes = rootNode.SelectNodes(QueryDataGridConfigsXmlKeys.WidgetConfigNode);
            if (widgetConfigNodes != null)
            {
                bool found = false;
                foreach (XmlElement widgetConfigNode in widgetConfigNodes)
                {
                    // Only the first node with a matching key is read, because of the break after
                    // the column loop.
                    if (widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute) == widgetConfigKey.ToString())
                    {
                        found = true;
                        //创建组件节点模型
                        gridConfigs = new GridDataConfigsModel();
                        gridConfigs.WidgetName = widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetNameAttribute);
                        gridConfigs.WidgetConfigKey = widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute);
                        gridConfigs.WidgetSortColumnID = widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetSortColumnIDAttribute);
                        // GetGridDataConfigs lowercases the attribute before comparing, so "True",
                        // as GetWidgetNode writes it, reads as ascending. A missing attribute
                        // reads as an empty string and so as descending.
                        gridConfigs.WidgetSortDirectionAsceding = widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetSortDirectionAscendingAttribute).ToLower() == "true";
                        //遍历列节点
                        XmlNodeList columnConfigNodes = widgetConfigNode.SelectNodes(QueryDataGridConfigsXmlKeys.ColumnConfigNode);

                        // Columns are added to the model in the order their nodes appear in the
                        // file, not sorted by sequence.
                        foreach (XmlElement columnConfigNode in columnConfigNodes)
                        {
                            //创建列节点模型
                            ColumnConfigsModel columnModel = new ColumnConfigsModel();
                            int id = 0;
                            // One column with an unreadable ID makes the whole lookup return null
                            // and drops the partly built model, and the caller then leaves its
                            // columns unchanged.
                            if (int.TryParse(columnConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.ColumnIDAttribute), out id))
                            {
                                columnModel.ID = id;
                            }
                            else
                                return null;
                            int sequenceNumber = 0;
                            // An unreadable sequence number aborts the lookup in the same way as
                            // an unreadable ID.
                            if (int.TryParse(columnConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.ColumnSequenceNumberAttribute), out sequenceNumber))
                            {
                                columnModel.SequenceNumber = sequenceNumber;
                            }
                            else
                                return null;
                            int width = 0;
                            // A missing or unreadable width does not abort the lookup; it becomes
                            // 0, and that 0 is later copied to the grid's column.
                            if (int.TryParse(columnConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.ColumnWidthAttribute), out width))
                            {
                                columnModel.Width = width;
                            }
                            else
                            {
                                columnModel.Width = 0;
                            }
                            //加入到组件配置模型集合中
                            gridConfigs.ColumnConfigs.Add(columnModel);
                        }
                        // Stops at the first matching node so a later node with the same key is
                        // never read.
                        break;
                    }
                }
                //如果 未找到节点key 则创建一个新
                if (!found)
                {
                    // When no node matched, the new node and the returned model are both built
                    // from the same columnConfigs, so the two agree on IDs, sequence numbers and
                    // widths.
                    XmlElement newWidgetConfigNode = GetWidgetNode(widgetName, widgetConfigKey, columnConfigs);
                    if (newWidgetConfigNode != null)
                    {
                        rootNode.AppendChild(newWidgetConfigNode);
                    }
                    // A new model always starts ascending with no sort column recorded.
                    gridConfigs = CreateWidgetModel(widgetName, widgetConfigKey, columnConfigs);
                }
            }
            else
            {
                // Same creation path as the not-found case above, taken when SelectNodes gives no
                // list.
                XmlElement newWidgetConfigNode = GetWidgetNode(widgetName, widgetConfigKey, columnConfigs);
                if (newWidgetConfigNode != null)
                {
                    rootNode.AppendChild(newWidgetConfigNode);
                }
                gridConfigs = CreateWidgetModel(widgetName, widgetConfigKey, columnConfigs);
            }
            return gridConfigs;
        }

        /// <summary>
        /// 创建列节点对象
        /// </summary>
        /// <param name="id">列ID</param>
        /// <param name="sequenceNumber">列序号</param>
        /// <param name="width">列宽度</param>
        /// <returns></returns>
        private XmlElement CreateColumnNode(string id, string sequenceNumber, string width)
        {
            // Creates the element through _xmlDoc so it can be appended to that document's widget
            // nodes. The new element is returned detached, with the attributes in the order ID,
            // sequence, width.
            lock (_objLock)
            {
                XmlElement eleColumnNode = _xmlDoc.CreateElement(QueryDataGridConfigsXmlKeys.ColumnConfigNode);
                XmlAttribute attributeId = _xmlDoc.CreateAttribute(QueryDataGridConfigsXmlKeys.ColumnIDAttribute);
                attributeId.Value = id;
                eleColumnNode.Attributes.Append(attributeId);
                XmlAttribute attributeSequenceNumber = _xmlDoc.CreateAttribute(QueryDataGridConfigsXmlKeys.ColumnSequenceNumberAttribute);
                attributeSequenceNumber.Value = sequenceNumber;
                eleColumnNode.Attributes.Append(attributeSequenceNumber);
                XmlAttribute attributeWidth = _xmlDoc.CreateAttribute(QueryDataGridConfigsXmlKeys.ColumnWidthAttribute);
                attributeWidth.Value = width;
                eleColumnNode.Attributes.Append(attributeWidth);
                return eleColumnNode;
            }
        }

        /// <summary>
        /// 新建一个组件配置节点，包含多个列节点
        /// </summary>
        /// <param name="widgetName">组件名称</param>
        /// <param name="widgetConfigKey">组件配置节点key</param>
        /// <param name="columnConfigs">子节点列配置集合</param>
        /// <returns></returns>
        private XmlElement GetWidgetNode(string widgetName, string widgetConfigKey, ColumnConfig[] columnConfigs)
        {
            // Builds a complete widget node, detached, with an empty sort column, ascending "True"
            // and one column node for each entry of columnConfigs. The caller must append it to
            // the root.
            lock (_objLock)
            {
                //向自定义列配置中添加属性
                XmlElement widgetConfigNodeElement = _xmlDoc.CreateElement(QueryDataGridConfigsXmlKeys.WidgetConfigNode);

                // The key attribute is the one every lookup in this class matches on; the widget
                // name is stored but never used for matching.
                XmlAttribute attributewidgetConfigName = _xmlDoc.CreateAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute);
                attributewidgetConfigName.Value = widgetConfigKey;
                widgetConfigNodeElement.Attributes.Append(attributewidgetConfigName);

                XmlAttribute attributeWidgetName = _xmlDoc.CreateAttribute(QueryDataGridConfigsXmlKeys.WidgetNameAttribute);
                attributeWidgetName.Value = widgetName;
                widgetConfigNodeElement.Attributes.Append(attributeWidgetName);

                XmlAttribute attributeSortIndex = _xmlDoc.CreateAttribute(QueryDataGridConfigsXmlKeys.WidgetSortColumnIDAttribute);
                attributeSortIndex.Value = "";
                widgetConfigNodeElement.Attributes.Append(attributeSortIndex);

                XmlAttribute attributeSortDirection = _xmlDoc.CreateAttribute(QueryDataGridConfigsXmlKeys.WidgetSortDirectionAscendingAttribute);
                attributeSortDirection.Value = "True";
                widgetConfigNodeElement.Attributes.Append(attributeSortDirection);

                foreach (ColumnConfig columnconfig in columnConfigs)
                {
                    // A column with no sequence of its own (-1 or less) falls back to its ID. For
                    // example, ID 7 with sequence -1 becomes 7, while ID 7 with sequence 0 stays
                    // 0.
                    int sequenceNumber = columnconfig.ID;
                    if (columnconfig.SequenceNumber > -1)
                    {
                        sequenceNumber = columnconfig.SequenceNumber;
                    }
                    XmlElement eleColumnNode = CreateColumnNode(columnconfig.ID.ToString(), sequenceNumber.ToString(), columnconfig.Width.ToString());
                    widgetConfigNodeElement.AppendChild(eleColumnNode);
                }
                return widgetConfigNodeElement;
            }
        }

        /// <summary>
        /// 生成一个组件配置模型类，对应节点配置
        /// </summary>
        /// <param name="widgetName">组件名称</param>
        /// <param name="widgetConfigKey">组件key</param>
        /// <param name="columnConfigs">子节点列配置</param>
        /// <returns></returns>
        private GridDataConfigsModel CreateWidgetModel(string widgetName, string widgetConfigKey, ColumnConfig[] columnConfigs)
        {
            // Builds the model with the same defaults as GetWidgetNode, so a newly created node
            // and its model describe the same layout. The sort column is left at the model's
            // default.
            lock (_objLock)
            {
                GridDataConfigsModel newWidgetModel = new GridDataConfigsModel();
                newWidgetModel.WidgetConfigKey = widgetConfigKey;
                newWidgetModel.WidgetName = widgetName;
                newWidgetModel.WidgetSortDirectionAsceding = true;

                foreach (ColumnConfig columnconfig in columnConfigs)
                {
                    // Uses the same ID fallback as GetWidgetNode; for example, ID 4 with sequence
                    // -2 gets sequence 4.
                    int sequenceNumber = columnconfig.ID;
                    if (columnconfig.SequenceNumber > -1)
                    {
                        sequenceNumber = columnconfig.SequenceNumber;
                    }
                    ColumnConfigsModel newColumnModel = new ColumnConfigsModel()
                    {
                        ID = columnconfig.ID,
                        SequenceNumber = sequenceNumber,
                        Width = columnconfig.Width
                    };
                    //加入到组件模型中
                    newWidgetModel.ColumnConfigs.Add(newColumnModel);
                }
                return newWidgetModel;
            }
        }

        /// <summary>
        /// Sorts the array in place by SequenceNumber, ascending. Array.Sort is not stable, so
        /// columns sharing a number may come out in either order.
        /// </summary>
        private void SortConfigColumns(ColumnConfig[] columnConfigs)
        {
            lock (_objLock)
            {
                Array.Sort<ColumnConfig>(columnConfigs,
                delegate (ColumnConfig a, ColumnConfig b)
                { return a.SequenceNumber.CompareTo(b.SequenceNumber); });
            }
        }

        /// <summary>
        /// 更新指定xml节点列宽度
        /// </summary>
        /// <param name="widgetConfigKey"></param>
        /// <param name="columnConfigs"></param>
        private void UpdateColumnWidthAttribute(string widgetConfigKey, Collection<DataGridColumn> columnConfigs)
        {
            // Takes no lock of its own; UpdateColumnWidth calls it while holding _objLock.
            XmlElement rootNode = _xmlDoc.DocumentElement;
            if (rootNode == null)
            {
                NewRootXmlDocument();
                rootNode = _xmlDoc.DocumentElement;
            }
            // Only the first widget node with the key is updated, because of the break once it has
            // been handled.
            foreach (XmlElement widgetConfigNode in rootNode.SelectNodes(QueryDataGridConfigsXmlKeys.WidgetConfigNode))
            {
                if (widgetConfigKey == widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute))
                {
                    XmlNodeList listColumnConfigNodes = widgetConfigNode.SelectNodes(QueryDataGridConfigsXmlKeys.ColumnConfigNode);
                    foreach (DataGridColumn dataGridColumn in columnConfigs)
                    {

                        // Each grid column's header must be a DataGridColumnHeader whose Tag is
                        // its ColumnConfig; that config's ID links the grid column to its XML
                        // column node.
                        ColumnConfig columnConfig = ((dataGridColumn.Header as DataGridColumnHeader).Tag as ColumnConfig);
                        foreach (XmlElement xmlColumnConfigNode in listColumnConfigNodes)
                        {

                            if (xmlColumnConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.ColumnIDAttribute) == columnConfig.ID.ToString())
                            {
                                // ActualWidth is rounded to a whole number, so 145.6 is stored as
                                // "146". A grid column with no matching XML node is skipped.
                                xmlColumnConfigNode.SetAttribute(QueryDataGridConfigsXmlKeys.ColumnWidthAttribute, dataGridColumn.ActualWidth.ToString("F0"));
                                break;
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 更新指定xml节点的所有列的序号配置
        /// </summary>
        /// <param name="widgetConfigKey"></param>
        /// <param name="columnConfigs"></param>
        private void UpdateAllSequenceNumber(string widgetConfigKey, ColumnConfig[] columnConfigs)
        {
            // Writes each config's SequenceNumber into the XML column node with the same ID. This
            // method takes no lock itself and is called under _objLock by
            // UpdateDataGridColumnConfigs.
            try
            {
                if (!string.IsNullOrEmpty(widgetConfigKey))
                {
                    // Unlike most methods here, a missing root returns without building a new one.
                    XmlElement rootNode = _xmlDoc.DocumentElement;
                    if (rootNode == null)
                    {
                        return;
                    }
                    XmlNodeList widgetConfigNodes = rootNode.SelectNodes(QueryDataGridConfigsXmlKeys.WidgetConfigNode);
                    if (widgetConfigNodes != null)
                    {
                        foreach (XmlElement widgetConfigNode in widgetConfigNodes)
                        {
                            if (widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute) == widgetConfigKey)
                            {
                                foreach (XmlElement columnNode in widgetConfigNode.SelectNodes(QueryDataGridConfigsXmlKeys.ColumnConfigNode))
                                {
                                    // Matches by the ID's string form; an XML column with no
                                    // config in the array keeps the sequence number it already
                                    // had.
                                    var matchedConfig = columnConfigs.FirstOrDefault(x => x.ID.ToString() == columnNode.GetAttribute(QueryDataGridConfigsXmlKeys.ColumnIDAttribute));
                                    if (matchedConfig == null)
                                    {
                                        continue;
                                    }
                                    string newValue = matchedConfig.SequenceNumber.ToString();
                                    columnNode.SetAttribute(QueryDataGridConfigsXmlKeys.ColumnSequenceNumberAttribute, newValue);
                                }
                                // Only the first widget node with the key is renumbered.
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                // Failures are logged and not thrown, so the caller's array may already be
                // reordered while the XML still holds the old numbers.
                LogHelper.Quote.LogError("更新整个表格列序号，widgetConfigKey =" + widgetConfigKey + "，错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// Registers a grid's live column collection, which UpdateColumnWidth later reads
        /// ActualWidth from. A key that is already present returns false and keeps the first
        /// collection.
        /// </summary>
        public bool AddDataGridInDictionary(string key, Collection<DataGridColumn> gridColumns)
        {
            if (_widgetDataGridDictionary.ContainsKey(key))
            {
                return false;
            }

            _widgetDataGridDictionary.Add(key, gridColumns);
            return true;
        }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        public void RemoveDataGridFromDictionary(string key)
        {
            _widgetDataGridDictionary.Remove(key);
        }

        /// <summary>
        /// After clearing, no widths are written until grids register their collections again.
        /// </summary>
        public void ClearWidgetDataGridDictionary()
        {
            _widgetDataGridDictionary.Clear();
        }

        /// <summary>
        /// 获取指定的组件配置节点的xml字符串
        /// </summary>
        /// <param name="widgetConfigKey"></param>
        /// <returns></returns>
        public string GetWidgetNodeXml(string widgetConfigKey)
        {
            // Returns the markup of the first widget node with the key, or null when there is
            // none. A missing root is rebuilt first and null is returned.
            lock (_objLock)
            {
                XmlElement rootNode = _xmlDoc.DocumentElement;
                if (rootNode == null)
                {
                    NewRootXmlDocument();
                    return null;
                }
                XmlNodeList widgetConfigNodes = rootNode.SelectNodes(QueryDataGridConfigsXmlKeys.WidgetConfigNode);
                if (widgetConfigNodes != null)
                {
                    foreach (XmlElement widgetConfigNode in widgetConfigNodes)
                    {
                        if (widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute) == widgetConfigKey)
                        {
                            // OuterXml includes the widget element with all its column children,
                            // which is the form AddWidgetNodeFromXml accepts.
                            return widgetConfigNode.OuterXml;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        ///  新增一个组件配置节点
        /// </summary>
        /// <param name="outerXml">新的组件配置节点xml字符串</param>
        public void AddWidgetNodeFromXml(string widgetConfigKey, string outerXml)
        {
            // Appends a widget node copied from outerXml under widgetConfigKey. Parse failures and
            // other errors are logged and nothing is added.
            try
            {
                lock (_objLock)
                {
                    // Null or empty markup returns before any key is registered.
                    if (string.IsNullOrEmpty(outerXml))
                    {
                        return;
                    }
                    // "diy-" keys are recorded so RemoveAllDiyWidgetNodes can find them. A key
                    // already recorded, whether here or by UpdateDataGridColumnConfigs, ends the
                    // call without adding a node.
                    if (widgetConfigKey.Contains("diy-"))
                    {
                        if (!DiyWidgtConfigKeys.Contains(widgetConfigKey))
                        {
                            DiyWidgtConfigKeys.Add(widgetConfigKey);
                        }
                        else
                            return;
                    }
                    // The markup is parsed in a separate document; malformed text throws here and
                    // is caught below.
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(outerXml);
                    // A new element of _xmlDoc is filled from the parsed inner markup as a string,
                    // because nodes owned by another XmlDocument cannot be appended directly. The
                    // element is always named with WidgetConfigNode, whatever the source root is
                    // called.
                    XmlElement newWidgetNode = _xmlDoc.CreateElement(QueryDataGridConfigsXmlKeys.WidgetConfigNode);

                    newWidgetNode.InnerXml = xmlDoc.DocumentElement.InnerXml;
                    foreach (XmlAttribute attribute in xmlDoc.DocumentElement.Attributes)
                    {
                        // The source's key attribute is replaced by the widgetConfigKey argument
                        // and all other attributes are copied as they are. A node read from key
                        // "a" and added as "diy-2" therefore keeps a's columns and sort settings.
                        if (attribute.Name == QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute.ToString())
                        {
                            newWidgetNode.SetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute, widgetConfigKey);
                        }
                        else
                            newWidgetNode.SetAttribute(attribute.Name, attribute.Value);
                    }
                    // Appended after any existing nodes; a node that already has the same key is
                    // not replaced.
                    _xmlDoc.DocumentElement.AppendChild(newWidgetNode);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"通过XML插入一个widget组件配置节点，widgetConfigKey={widgetConfigKey}，outerXml={outerXml}，错误：{ex.ToString()}");
            }
        }

        /// <summary>
        /// 设置属性值xml
        /// </summary>
        /// <param name="widgetName"></param>
        /// <param name="widgetConfigKey"></param>
        /// <param name="nodeName"></param>
        /// <param name="attributes"></param>
        /// <param name="columnID"></param>
        /// <returns></returns>
        public bool SetValue(QueryWidgetName widgetName, string widgetConfigKey, ConfigNodeName nodeName, Dictionary<string, string> attributes, string columnID, ColumnConfig[] columnConfigs)
        {
            // Writes attributes either on a widget node or on one of its column nodes, chosen by
            // nodeName. The widget node is created from columnConfigs when no node has the key.
            try
            {
                // An empty key does nothing and returns false.
                if (!string.IsNullOrEmpty(widgetConfigKey))
                {
                    lock (_objLock)
                    {
                        XmlElement rootNode = _xmlDoc.DocumentElement;
                        if (rootNode == null)
                        {
                            NewRootXmlDocument();
                            rootNode = _xmlDoc.DocumentElement;
                        }
                        // Runs only after the lock is held and a root exists, so the node search
                        // and any append work on the same document.
                        XmlNodeList widgetConfigNodes = rootNode.SelectNodes(QueryDataGridConfigsXmlKeys.WidgetConfigNode);
                        if (widgetConfigNodes != null)
                        {
                            bool found = false;
                            foreach (XmlElement widgetConfigNode in widgetConfigNodes)
                            {
                                if (widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute) == widgetConfigKey)
                                {
                                    found = true;
                                    //如果是组件配置节点
                                    if (nodeName.ToString() == ConfigNodeName.WidgetConfigNode.ToString())
                                    {
                                        // Each pair is written only when the stored value differs
                                        // or the attribute is missing, so unchanged attributes are
                                        // left untouched.
                                        foreach (var item in attributes)
                                        {
                                            if (widgetConfigNode.HasAttribute(item.Key))
                                            {
                                                if (widgetConfigNode.GetAttribute(item.Key) != item.Value)
                                                {
                                                    widgetConfigNode.SetAttribute(item.Key, item.Value);
                                                }
                                            }
                                            else
                                            {
                                                XmlAttribute newAttribute = _xmlDoc.CreateAttribute(item.Key);
                                                newAttribute.Value = item.Value;
                                                widgetConfigNode.Attributes.Append(newAttribute);
                                            }
                                        }
                                    }
                                    else if (nodeName.ToString() == ConfigNodeName.ColumnConfigNode.ToString() && !string.IsNullOrEmpty(columnID))
                                    {
                                        //如果是列配置节点
                                        bool colFound = false;
                                        // The column branch runs only with a non-empty columnID;
                                        // otherwise nothing is written, yet the call still returns
                                        // true.
                                        XmlNodeList columnConfigNodes = widgetConfigNode.SelectNodes(QueryDataGridConfigsXmlKeys.ColumnConfigNode);
                                        foreach (XmlElement columnConfigNode in columnConfigNodes)
                                        {
                                            // Columns are matched on the ID attribute's text, so
                                            // "3" matches while " 3" does not.
                                            if (columnConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.ColumnIDAttribute) == columnID)
                                            {
                                                colFound = true;
                                                foreach (var item in attributes)
                                                {
                                                    if (columnConfigNode.HasAttribute(item.Key))
                                                    {
                                                        if (columnConfigNode.GetAttribute(item.Key) != item.Value)
                                                        {
                                                            columnConfigNode.SetAttribute(item.Key, item.Value);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        XmlAttribute newAttribute = _xmlDoc.CreateAttribute(item.Key);
                                                        newAttribute.Value = item.Value;
                                                        columnConfigNode.Attributes.Append(newAttribute);
                                                    }
                                                }
                                                // Only the first column node with that ID is
                                                // updated.
                                                break;
                                            }
                                        }
                                        //如果未找到此序列的列配置，则新建
                                        if (!colFound)
                                        {
                                            // A column that is not found gets a new node with its
                                            // ID followed by the given attributes, so its width or
                                            // sequence appears only if the dictionary supplies
                                            // them.
                                            XmlElement nColumnNode = _xmlDoc.CreateElement(QueryDataGridConfigsXmlKeys.ColumnConfigNode);
                                            XmlAttribute attributeId = _xmlDoc.CreateAttribute(QueryDataGridConfigsXmlKeys.ColumnIDAttribute);
                                            attributeId.Value = columnID;
                                            nColumnNode.Attributes.Append(attributeId);
                                            foreach (var item in attributes)
                                            {
                                                XmlAttribute attributeItem = _xmlDoc.CreateAttribute(item.Key);
                                                attributeItem.Value = item.Value;
                                                nColumnNode.Attributes.Append(attributeItem);
                                            }
                                            widgetConfigNode.AppendChild(nColumnNode);
                                        }
                                    }
                                    // Stops at the first widget node with the key.
                                    break;
                                }
                            }
                            //如果 未找到节点key 则创建一个新
                            if (!found)
                            {
                                // A missing widget node is created from columnConfigs with the
                                // default sort settings; the attributes passed to this call are
                                // not applied to it.
                                XmlElement newWidgetConfigNode = GetWidgetNode(widgetName.ToString(), widgetConfigKey, columnConfigs);
                                if (newWidgetConfigNode != null)
                                {
                                    rootNode.AppendChild(newWidgetConfigNode);
                                }
                            }
                        }
                        else
                        {
                            XmlElement newWidgetConfigNode = GetWidgetNode(widgetName.ToString(), widgetConfigKey, columnConfigs);
                            if (newWidgetConfigNode != null)
                            {
                                rootNode.AppendChild(newWidgetConfigNode);
                            }
                        }
                    }
                    // True means the key was non-empty and no exception occurred, not that an
                    // attribute was changed.
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, for example from a null columnConfigs when a node must be
                // created, is logged and reported as false.
                LogHelper.Quote.LogError("画线设置属性出错，错误：" + ex.Message + "，堆栈：" + ex.StackTrace);
                return false;
            }

        }

        /// <summary>
        /// 更新所有自定义列配置中的列配置集合
        /// </summary>
        /// <param name="widgetName">组件名称</param>
        /// <param name="widgetConfigKey">组件节点key</param>
        /// <param name="columnConfigs">组件列配置集合，用于更新xml文档</param>
        public void UpdateDataGridColumnConfigs(QueryWidgetName widgetName,
                                                string widgetConfigKey,
                                                ColumnConfig[] columnConfigs,
                                                ref string sortColumnID,
                                                ref bool sortDirectionAscending)
        {
            // Merges the grid's columns with the saved node. The caller's array is reordered in
            // place with sequence numbers 0..n-1, saved widths are copied onto it, and the saved
            // sort settings come back through the ref parameters.
            try
            {
                if (!string.IsNullOrEmpty(widgetConfigKey))
                {
                    lock (_objLock)
                    {
                        // Registering the "diy-" key lets RemoveAllDiyWidgetNodes remove this node
                        // later; it also makes AddWidgetNodeFromXml skip this key for the rest of
                        // the session.
                        if (widgetConfigKey.Contains("diy-"))
                        {
                            if (!DiyWidgtConfigKeys.Contains(widgetConfigKey))
                            {
                                DiyWidgtConfigKeys.Add(widgetConfigKey);
                            }
                        }
                        // Also creates and appends the widget node when none exists, so the code
                        // below always works against a node.
                        GridDataConfigsModel gridConfigs = GetGridDataConfigs(widgetName.ToString(),
                                                                              widgetConfigKey,
                                                                              columnConfigs);
                        // Null means a saved column had an unreadable ID or sequence number; the
                        // array and the ref values are then returned unchanged.
                        if (gridConfigs == null)
                        {
                            return;
                        }

                        // The ref parameters are overwritten only after a model was found or
                        // created.
                        sortDirectionAscending = gridConfigs.WidgetSortDirectionAsceding;
                        sortColumnID = gridConfigs.WidgetSortColumnID;
                        // Holds the columns in display order as they are merged; it ends with one
                        // entry for each element of columnConfigs.
                        List<ColumnConfig> tmpColumnList = new List<ColumnConfig>();
                        for (int i = 0; i < columnConfigs.Length; i++)
                        {
                            bool find = false;
                            //是否找到了相同ID的配置
                            ColumnConfigsModel findModel = gridConfigs.ColumnConfigs.Find(x => x.ID == columnConfigs[i].ID);
                            //如果找到表示自定义配置中已经存储过该配置
                            if (findModel != null)
                            {
                                // A saved column takes its sequence number and width from the
                                // file, replacing what the grid passed in.
                                find = true;
                                //序号顺序按照当前组件的列配置
                                columnConfigs[i].SequenceNumber = findModel.SequenceNumber;
                                // A width stored as unreadable arrives here as 0.
                                columnConfigs[i].Width = findModel.Width;
                                if (tmpColumnList.Count > 0)
                                {
                                    bool inserted = false;
                                    // Scans from the back. An equal number inserts before that
                                    // entry, a smaller number inserts after it, and no hit puts
                                    // the column first. Example: with saved sequences ID0=2,
                                    // ID1=0, ID2=1, the list grows [0], [1,0], [1,2,0].
                                    for (int j = tmpColumnList.Count - 1; j >= 0; j--)
                                    {
                                        //如果已经有找到同样的Sequence
                                        if (tmpColumnList[j].SequenceNumber == columnConfigs[i].SequenceNumber)
                                        { 
                                            inserted = true;
                                            tmpColumnList.Insert(j, columnConfigs[i]);
                                            break;
                                        }
                                        else if (tmpColumnList[j].SequenceNumber < columnConfigs[i].SequenceNumber)
                                        {
                                            inserted = true;
                                            tmpColumnList.Insert(j + 1, columnConfigs[i]);
                                            break;
                                        }
                                    }
                                    if (!inserted)
                                    {
                                        // Every entry held a larger number, so the column goes to
                                        // the front.
                                        tmpColumnList.Insert(0, columnConfigs[i]);
                                    }
                                }
                                else
                                {
                                    tmpColumnList.Add(columnConfigs[i]);
                                }
                            }

                            //否则增加一个新配置
                            if (!find)
                            {
                                // A column the file does not know gets a new model and node.
                                ColumnConfigsModel nColumnModel = new ColumnConfigsModel();
                                nColumnModel.ID = columnConfigs[i].ID;
                                // An unset sequence puts the column at the end of the saved list.
                                // For example, with 3 saved columns it gets 3.
                                if (columnConfigs[i].SequenceNumber < 0)
                                {
                                    columnConfigs[i].SequenceNumber = gridConfigs.ColumnConfigs.Count;
                                }
                                nColumnModel.Width = columnConfigs[i].Width;

                                gridConfigs.ColumnConfigs.Add(nColumnModel);

                                // The new XML column node's sequence attribute is rewritten below
                                // by UpdateAllSequenceNumber, which matches by ID.
                                AddColumnNode(widgetConfigKey, nColumnModel);

                                // The sequence number is used as a list index when it fits and as
                                // an append otherwise. Continuing the example, a new ID3 with
                                // sequence 3 is appended to [1,2,0], giving [1,2,0,3].
                                if (tmpColumnList.Count > columnConfigs[i].SequenceNumber)
                                {
                                    tmpColumnList.Insert(columnConfigs[i].SequenceNumber, columnConfigs[i]);
                                }
                                else
                                {
                                    tmpColumnList.Add(columnConfigs[i]);
                                }
                            }
                        }

                        // Renumbers the merged list from 0 and writes it back into the caller's
                        // array. In the example the array becomes ID1, ID2, ID0, ID3 with
                        // sequences 0 to 3.
                        for (int i = 0; i < tmpColumnList.Count; i++)
                        {
                            tmpColumnList[i].SequenceNumber = i;
                            columnConfigs[i] = tmpColumnList[i];
                        }
                        // Writes the final numbers to the XML so the file records the order the
                        // grid now uses.
                        UpdateAllSequenceNumber(widgetConfigKey, columnConfigs);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not thrown; the array may be partly rewritten at that
                // point.
                LogHelper.Quote.LogError("更新组件中ColumnConfigs配置，错误：" + ex.Message + "，堆栈：" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 更新单个列的序号，target为列宽度
        /// </summary>
        /// <param name="widgetConfigKey">组件节点key</param>
        /// <param name="columnConfigs">组件列配置集合</param>
        /// <param name="sequenceNumber">列序号</param>
        /// <param name="oldSequenceNumber">旧的列序号</param>
        /// <param name="columnID">target为列宽度，此时的ID对应width</param>
        public void UpdateColumnSequenceNumber(string widgetConfigKey, ColumnConfig[] columnConfigs, int sequenceNumber, int oldSequenceNumber, int columnID)
        {
            // Moves one column from oldSequenceNumber to sequenceNumber and shifts the columns
            // between them by one. The column numbers must run 0..n-1 without gaps, so that after
            // sorting each column's array index equals its number.
            try
            {
                // A move to the same place changes nothing.
                if (oldSequenceNumber == sequenceNumber)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(widgetConfigKey))
                {
                    lock (_objLock)
                    {
                        XmlElement rootNode = _xmlDoc.DocumentElement;
                        // A missing root returns without building a new one.
                        if (rootNode == null)
                        {
                            return;
                        }
                        XmlNodeList widgetConfigNodes = rootNode.SelectNodes(QueryDataGridConfigsXmlKeys.WidgetConfigNode);
                        if (widgetConfigNodes != null)
                        {
                            foreach (XmlElement widgetConfigNode in widgetConfigNodes)
                            {
                                if (widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute) == widgetConfigKey)
                                {
                                    // Sorting a copy leaves the caller's array order alone, but
                                    // the copy holds the same ColumnConfig objects. The new
                                    // numbers set below therefore also show through the caller's
                                    // array.
                                    ColumnConfig[] newColumnConfigs = new ColumnConfig[columnConfigs.Length];
                                    columnConfigs.CopyTo(newColumnConfigs, 0);
                                    //1、对列集合重新排序
                                    SortConfigColumns(newColumnConfigs);
                                    //2、找到修改的那个列配置

                                    newColumnConfigs.FirstOrDefault(x => x.ID == columnID).SequenceNumber = sequenceNumber;

                                    //3、移动序列
                                    if (oldSequenceNumber > sequenceNumber)
                                    {
                                        // Moving left shifts the columns in between one place
                                        // right. Example: moving from 4 to 1 raises indices 1 to 3
                                        // to 2 to 4, and the moved column is now 1.
                                        for (int i = sequenceNumber; i < oldSequenceNumber; i++)
                                        {
                                            newColumnConfigs[i].SequenceNumber += 1;
                                        }
                                    }
                                    if (oldSequenceNumber < sequenceNumber)
                                    {
                                        // Moving right shifts the columns in between one place
                                        // left. Example: moving from 1 to 4 lowers indices 2 to 4
                                        // to 1 to 3, and the moved column is now 4.
                                        for (int i = oldSequenceNumber + 1; i < sequenceNumber + 1; i++)
                                        {
                                            newColumnConfigs[i].SequenceNumber -= 1;
                                        }
                                    }

                                    //4、更新列序号
                                    foreach (XmlElement columnNode in widgetConfigNode.SelectNodes(QueryDataGridConfigsXmlKeys.ColumnConfigNode))
                                    {
                                        // Columns are matched by the ID's string form; XML columns
                                        // with no config in the array keep their old numbers.
                                        if (newColumnConfigs.FirstOrDefault(x => x.ID.ToString() == columnNode.GetAttribute(QueryDataGridConfigsXmlKeys.ColumnIDAttribute)) != null)
                                        {
                                            var sequenceNumberNew = newColumnConfigs.FirstOrDefault(x => x.ID.ToString() == columnNode.GetAttribute(QueryDataGridConfigsXmlKeys.ColumnIDAttribute)).SequenceNumber;
                                            string newValue = sequenceNumberNew.ToString();
                                            columnNode.SetAttribute(QueryDataGridConfigsXmlKeys.ColumnSequenceNumberAttribute,
                                                                    newValue);
                                        }
                                    }
                                    // Only the first widget node with the key is updated.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not thrown, so the sequence numbers on the shared
                // objects may already have changed while the XML has not.
                LogHelper.Quote.LogError($"更新列序号，widgetConfigKey ={widgetConfigKey}，columnID={columnID.ToString()},错误：{ex.Message}，堆栈：{ex.StackTrace}");
            }

        }

        /// <summary>
        /// 更新列宽度配置属性
        /// </summary>
        /// <param name="widgetConfigKey"></param>
        public void UpdateColumnWidth(string widgetConfigKey = null)
        {
            // With a key, only that registered grid's widths are written to the in-memory
            // document. Without a key, every registered grid is written, the registrations are
            // cleared and the file is saved.
            try
            {
                lock (_objLock)
                {
                    foreach (var item in _widgetDataGridDictionary)
                    {
                        // A keyless call walks every registered grid.
                        if (string.IsNullOrEmpty(widgetConfigKey))
                        {
                            UpdateColumnWidthAttribute(item.Key, item.Value);
                        }
                        else
                        {
                            // Dictionary keys are unique, so the loop stops once the requested
                            // grid is written.
                            if (item.Key == widgetConfigKey)
                            {
                                UpdateColumnWidthAttribute(item.Key, item.Value);
                                break;
                            }
                        }
                    }
                    // Only the keyless form clears the registrations and writes the file; a keyed
                    // call leaves both in place.
                    if (string.IsNullOrEmpty(widgetConfigKey))
                    {
                        _widgetDataGridDictionary.Clear();
                        // After this save, widths are written again only for grids that register
                        // through AddDataGridInDictionary once more.
                        _xmlDoc.Save(_configFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors, including a failed save, are logged and not thrown.
                APMLogger.AddTradeExceptionAndLocal(ex, "QueryConfigsManager.UpdateColumnWidth", "更新交易表格宽度出错，错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// 移除所有自定义交易表格的配置节点
        /// </summary>
        public void RemoveAllDiyWidgetNodes()
        {
            // Removes every node whose key was registered as "diy-" during this session, then
            // saves the file.
            try
            {
                foreach (string key in DiyWidgtConfigKeys)
                {
                    // Passing false keeps RemoveWidgetNode from removing keys from
                    // DiyWidgtConfigKeys while this foreach walks it; changing the list mid-loop
                    // would throw.
                    RemoveWidgetNode(key, false);
                }

                // The list is cleared in one step after the loop instead.
                DiyWidgtConfigKeys.Clear();
                _xmlDoc.Save(_configFilePath);
            }
            catch (Exception ex)
            {
                // Errors are logged; if the save fails, the nodes are already gone from memory.
                APMLogger.AddTradeExceptionAndLocal(ex, "QueryConfigsManager.RemoveAllDiyWidgetNodes", "清空自定义交易表格配置出错，错误：" + ex.ToString());
            }
        }

        /// <summary>
        /// Removes the first widget node with the key from memory and drops its registered columns.
        /// needRemove also drops the key from the "diy-" list. Nothing is saved here.
        /// </summary>
        public void RemoveWidgetNode(string widgetConfigKey, bool needRemove)
        {
            try
            {
                lock (_objLock)
                {
                    XmlElement rootNode = _xmlDoc.DocumentElement;
                    if (rootNode == null)
                    {
                        // A missing root returns without building a new one.
                        return;
                    }
                    XmlNode removeNode = null;
                    foreach (XmlElement widgetConfigNode in rootNode.SelectNodes(QueryDataGridConfigsXmlKeys.WidgetConfigNode))
                    {
                        if (widgetConfigKey == widgetConfigNode.GetAttribute(QueryDataGridConfigsXmlKeys.WidgetConfigKeyAttribute))
                        {
                            removeNode = widgetConfigNode;
                            break;
                        }
                    }
                    // When no node has the key, neither the dictionary nor the "diy-" list is
                    // changed.
                    if (removeNode != null)
                    {
                        rootNode.RemoveChild(removeNode);
                        // Dropping the registration stops UpdateColumnWidth from writing widths
                        // for the removed grid.
                        if (_widgetDataGridDictionary.ContainsKey(widgetConfigKey))
                        {
                            _widgetDataGridDictionary.Remove(widgetConfigKey);
                        }
                        // Callers walking DiyWidgtConfigKeys pass false here, so the list is not
                        // changed while they iterate over it.
                        if (needRemove)
                        {
                            if (DiyWidgtConfigKeys.Contains(widgetConfigKey))
                                DiyWidgtConfigKeys.Remove(widgetConfigKey);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the key and not thrown.
                APMLogger.AddTradeExceptionAndLocal(ex, "QueryConfigsManager.RemoveWidgetNode", "移除单个交易表格节点出错，节点key：" + widgetConfigKey + "，错误：" + ex.ToString());
            }
        }
        #endregion
    }
}
