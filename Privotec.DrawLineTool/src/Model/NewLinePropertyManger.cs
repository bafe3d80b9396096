/*
 * Keeps two sets of defaults for new drawings, both created in the static constructor: factory
 * values built in code, and the user's values read from a JSON file. Entries are found by
 * reflection: a tool id becomes its ToolType name, which is mapped through EntryNames where the
 * property name differs. SetNewLineProperty copies the drawing's public properties onto that
 * entry, matching same-named properties or the SourceNames mapping, and multi-scale entries also
 * refresh their level list from the drawing. Writing the result to disk is a separate call to
 * SaveNewLinePropertyFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// The properties new drawings start with. DrawlineDefaultProperty holds the factory values
    /// (the level lists of the multi-scale tools included); NewDrawlineDefaultProperty the user's,
    /// kept in NewLineDefaultProperty.json in the user's drawing folder. After a drawing's
    /// properties are edited with "apply to new lines" on, its values become its tool's default.
    /// </summary>
    public static class NewLinePropertyManger
    {
        /// <summary>ToolType names whose entry in NewDrawlineDefaultProperty is named otherwise.</summary>
        private static readonly Dictionary<string, string> EntryNames = new Dictionary<string, string>
        {
            { nameof(ToolType.Rectangle), nameof(Model.NewDrawlineDefaultProperty.RectangleLine) },
            { nameof(ToolType.RegressionTrend), nameof(Model.NewDrawlineDefaultProperty.RegressionLine) },
            { nameof(ToolType.Triangle), nameof(Model.NewDrawlineDefaultProperty.TriangleLine) },
            { nameof(ToolType.BullProfitLine), nameof(Model.NewDrawlineDefaultProperty.BullProfitLoss) },
            { nameof(ToolType.BearProfitLine), nameof(Model.NewDrawlineDefaultProperty.BearProfitLoss) },
            { nameof(ToolType.FlagChannelLine), nameof(Model.NewDrawlineDefaultProperty.FlagChannel) },
        };

        /// <summary>Entry properties filled from differently named drawing properties.</summary>
        private static readonly Dictionary<string, string> SourceNames = new Dictionary<string, string>
        {
            { "BorderBrushKey", nameof(GraphicsBase.LineBrushKey) },
            { "BorderOpacity", nameof(GraphicsBase.LineOpacity) },
            { "BorderThickness", nameof(GraphicsBase.LineThickness) },
            { "BorderDashType", nameof(GraphicsBase.DashLineType) },
        };

        /// <summary>
        /// The factory set is built first, but the load does not use it: its fallback is a fresh
        /// object passed through InitListConfigs.
        /// </summary>
        static NewLinePropertyManger()
        {
            DrawlineDefaultProperty = CreateFactoryDefault();
            NewDrawlineDefaultProperty = LoadNewLinePropertyFile();
        }

        /// <summary>The factory defaults.</summary>
        public static NewDrawlineDefaultProperty DrawlineDefaultProperty { get; private set; }

        /// <summary>The user's defaults for new drawings.</summary>
        public static NewDrawlineDefaultProperty NewDrawlineDefaultProperty { get; set; }

        /// <summary>
        /// Reads the user's defaults; a missing or unreadable file gives the factory values.
        /// </summary>
        public static NewDrawlineDefaultProperty LoadNewLinePropertyFile()
        {
            var path = DrawlineConfigSetting.NewDrawlineDefaultPropertyFilePath;
            try
            {
                if (File.Exists(path))
                {
                    // Json.NET returns null for text holding only null or whitespace, and that
                    // case also falls through to fresh defaults.
                    var loaded = JsonConvert.DeserializeObject<NewDrawlineDefaultProperty>(File.ReadAllText(path));
                    if (loaded != null)
                    {
                        return loaded;
                    }
                }
            }
            catch (Exception ex)
            {
                // A read or parse failure is logged and not rethrown, so the caller still gets
                // defaults.
                LogHelper.Quote.LogError("读取新画线默认属性失败：" + ex.Message);
            }

            var property = new NewDrawlineDefaultProperty();
            property.InitListConfigs();
            return property;
        }

        /// <summary>Writes the user's defaults.</summary>
        public static void SaveNewLinePropertyFile()
        {
            try
            {
                var path = DrawlineConfigSetting.NewDrawlineDefaultPropertyFilePath;
                // Creates the folder on the first save, since WriteAllText fails on a missing
                // directory.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(NewDrawlineDefaultProperty, Formatting.Indented));
            }
            catch (Exception ex)
            {
                // Write failures are only logged; callers get no signal that the save failed.
                LogHelper.Quote.LogError("保存新画线默认属性失败：" + ex.Message);
            }
        }

        /// <summary>Whether edits of a drawing of this tool type apply to new drawings.</summary>
        public static bool GetPropertyApplyNewLineValue(int id)
        {
            var entry = GetEntry(NewDrawlineDefaultProperty, id);
            var property = entry?.GetType().GetProperty("PropertyApplyNewLine");
            // An unknown tool, or an entry without PropertyApplyNewLine, gives true.
            return property == null || (bool)property.GetValue(entry);
        }

        /// <summary>
        /// Records whether edits apply to new drawings and, when they do, makes the drawing's
        /// properties its tool's defaults.
        /// </summary>
        public static void SetNewLineProperty(GraphicsBase graphic, bool propertyApplyNewLine)
        {
            var entry = GetEntry(NewDrawlineDefaultProperty, graphic.ID);
            if (entry == null)
            {
                return;
            }

            // The flag is set by reflection because entry types differ; entries without a writable
            // PropertyApplyNewLine are skipped without error.
            foreach (var property in entry.GetType().GetProperties())
            {
                if (property.Name == "PropertyApplyNewLine" && property.CanWrite)
                {
                    property.SetValue(entry, propertyApplyNewLine);
                }
            }

            // With the option off, only the flag is recorded and the entry's earlier values stay.
            if (!propertyApplyNewLine)
            {
                return;
            }

            foreach (var target in entry.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // The flag was set above, and levels are handled by UpdateLineConfigs below, so
                // neither is copied here.
                if (!target.CanWrite || target.Name == "PropertyApplyNewLine" || target.Name == nameof(MultiScaleLineBase.LinePropertyConfigs))
                {
                    continue;
                }

                // Example: the entry's BorderThickness is read from the drawing's LineThickness;
                // any other name is read from a drawing property of the same name.
                var source = graphic.GetType().GetProperty(SourceNames.TryGetValue(target.Name, out var other) ? other : target.Name);
                var value = source?.GetValue(graphic);
                // A property the drawing lacks, or a null value, leaves the entry's value
                // unchanged.
                if (value == null)
                {
                    continue;
                }

                // Mismatched types are skipped rather than left to SetValue, which would throw
                // ArgumentException.
                if (target.PropertyType.IsInstanceOfType(value))
                {
                    target.SetValue(entry, value);
                }
            }

            // Level lists are copied only when both the entry and the drawing are multi-scale.
            if (entry is MultiScaleLineBase levels && graphic is GraphicsMultiScaleLinesBase multi)
            {
                levels.UpdateLineConfigs(multi);
            }
        }

        /// <summary>The entry of the tool type with the id, or null.</summary>
        internal static object GetEntry(NewDrawlineDefaultProperty property, int id)
        {
            // Ids outside ToolType give null, which both callers treat as "no entry".
            if (!Enum.IsDefined(typeof(ToolType), id))
            {
                return null;
            }

            var name = ((ToolType)id).ToString();
            if (EntryNames.TryGetValue(name, out var entryName))
            {
                name = entryName;
            }

            // A ToolType with no matching property also gives null rather than an error.
            return typeof(NewDrawlineDefaultProperty).GetProperty(name)?.GetValue(property);
        }

        /// <summary>
        /// The factory defaults: each multi-scale tool gets its 20 level slots (the usual ratios
        /// shown, the rest hidden); the regression channel its centre and two bands each side; the
        /// profit/loss ranges their target and stop.
        /// </summary>
        private static NewDrawlineDefaultProperty CreateFactoryDefault()
        {
            var property = new NewDrawlineDefaultProperty();
            // Each Fill adds 20 levels with the listed scales checked. GoldenSectionLine gets 11
            // visible levels and 9 hidden ones at scale 0.
            Fill(property.GoldenSectionLine, 0, 0.236, 0.382, 0.5, 0.618, 0.786, 1, 1.382, 1.618, 2.618, 4.236);
            Fill(property.AndrewPichforkLine, 0.25, 0.382, 0.5, 0.618, 0.75, 1, 1.5, 1.75, 2);
            Fill(property.JiangEnAngleLine, 0.125, 0.25, 1.0 / 3, 0.5, 1, 2, 3, 4, 8);
            Fill(property.SpeedResistance, 1.0 / 3, 2.0 / 3, 1);
            Fill(property.ResistanceArchLine, 0.382, 0.5, 0.618, 1);
            Fill(property.TargetMeasureLine, 0.618, 1, 1.382, 1.618, 2, 2.618);
            Fill(property.WaveRuler, 0.382, 0.5, 0.618, 1, 1.382, 1.618, 2.618);
            Fill(property.PercentageLine, 0.25, 0.5, 0.75, 1);
            var regression = property.RegressionLine.LinePropertyConfigs;
            // Regression bands are numbered from 0, unlike Fill's levels, which start at 1. The
            // centre has opacity 0, the ±1 bands are shown and the ±2 bands are hidden.
            regression.Add(new LinePropertyConfig { Index = 0, IsChecked = true, Scale = 0, Brushkey = BrushKeys.Yellow6, Opacity = 0 });
            regression.Add(new LinePropertyConfig { Index = 1, IsChecked = true, Scale = 1, Brushkey = BrushKeys.Red5, Opacity = 0.15 });
            regression.Add(new LinePropertyConfig { Index = 2, IsChecked = true, Scale = -1, Brushkey = BrushKeys.Green5, Opacity = 0.15 });
            regression.Add(new LinePropertyConfig { Index = 3, IsChecked = false, Scale = 2, Brushkey = BrushKeys.Red3, Opacity = 0.1 });
            regression.Add(new LinePropertyConfig { Index = 4, IsChecked = false, Scale = -2, Brushkey = BrushKeys.Green3, Opacity = 0.1 });
            FillProfitLoss(property.BullProfitLoss);
            FillProfitLoss(property.BearProfitLoss);
            return property;
        }

        /// <summary>
        /// There are ten keys, so level colours repeat every ten levels; levels 1 and 11 both get
        /// Gray5.
        /// </summary>
        private static readonly string[] LevelBrushes =
        {
            BrushKeys.Gray5, BrushKeys.Red5, BrushKeys.Orange5, BrushKeys.Yellow5, BrushKeys.Green5,
            BrushKeys.Cyan5, BrushKeys.Blue5, BrushKeys.DarkBlue5, BrushKeys.Purple5, BrushKeys.Pink5,
        };

        private static void Fill(MultiScaleLineBase tool, params double[] scales)
        {
            // Scales past the twentieth are ignored; unused slots keep scale 0 and stay unchecked.
            for (int i = 0; i < 20; i++)
            {
                tool.LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = i + 1,
                    IsChecked = i < scales.Length,
                    Scale = i < scales.Length ? scales[i] : 0,
                    Brushkey = LevelBrushes[i % LevelBrushes.Length],
                    Opacity = 0.1,
                });
            }
        }

        private static void FillProfitLoss(MultiScaleLineBase tool)
        {
            // Two levels, scales 20 and 10, both shown, indexed from 1.
            tool.LinePropertyConfigs.Add(new LinePropertyConfig { Index = 1, IsChecked = true, Scale = 20, Brushkey = BrushKeys.Red5, Opacity = 0.2, Content = "止盈" });
            tool.LinePropertyConfigs.Add(new LinePropertyConfig { Index = 2, IsChecked = true, Scale = 10, Brushkey = BrushKeys.Green5, Opacity = 0.2, Content = "止损" });
        }
    }
}
