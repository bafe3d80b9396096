/*
 * Counts the showings and clicks of each advertisement id, in total and for the current local day.
 * The counts sit in a dictionary that loads lazily from a per-account JSON file, and each
 * increment rewrites the whole file. IsFatigued checks the counts against the model's four limits.
 * IncrementCountFatigue first resets the day counts when the stored day is not today. One shared
 * instance guards the dictionary with one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Privotec.Interface.Rpc;
using Privotec.Util;

namespace Privotec.Sdk
{
    /// <summary>
    /// How often each advertisement was shown and clicked, in all and today, kept in
    /// users\&lt;account&gt;\AdOperationConfig.json; an advertisement whose fatigue switch is on is
    /// fatigued once a count reaches its limit (AdOperationModel.fatigue, 0 for none).
    /// </summary>
    public class AdOperationConfig
    {
        public static AdOperationConfig Instance { get; } = new AdOperationConfig();

        private readonly object _lock = new object();
        /// <summary>
        /// This stays null until the first Get. After that it holds every id seen, including ids
        /// that were only checked, and they are written out at the next increment.
        /// </summary>
        private Dictionary<int, AdCounts> _counts;

        private static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", InnerUser.GetUserAccount() ?? string.Empty, "AdOperationConfig.json");

        public bool IsFatigued(AdOperationModel model)
        {
            var limit = model?.fatigue;
            if (limit == null)
            {
                return false;
            }
            var counts = Get(model.id);
            // The day limits use the Today counts, which read 0 for a past day. For example, 5
            // showings yesterday against an everyDayShow of 3 is not fatigued today.
            return Reached(counts.Shows, limit.show) || Reached(counts.Clicks, limit.click)
                || Reached(counts.TodayShows(), limit.everyDayShow) || Reached(counts.TodayClicks(), limit.everyDayClick);
        }

        /// <summary>
        /// Counts one showing (a page or show kind) or one click (a click kind) of the advertisement.
        /// </summary>
        public void IncrementCountFatigue(int id, AdOperationType adType, AdFatigueType fatigueType)
        {
            lock (_lock)
            {
                var counts = Get(id);
                // The roll runs before counting, so a new day's counts start at 0 instead of
                // adding to yesterday's.
                counts.Roll();
                // Only the two click kinds count a click, and every other fatigue type counts a
                // showing.
                if (fatigueType == AdFatigueType.click || fatigueType == AdFatigueType.everyDayClick)
                {
                    counts.Clicks++;
                    counts.DayClicks++;
                }
                else
                {
                    counts.Shows++;
                    counts.DayShows++;
                }
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(_counts));
            }
        }

        /// <summary>
        /// A limit of 0 or below never applies. Otherwise, reaching the limit fatigues the
        /// advertisement: 3 showings against a show limit of 3 is fatigued.
        /// </summary>
        private static bool Reached(int count, int limit) => limit > 0 && count >= limit;

        private AdCounts Get(int id)
        {
            lock (_lock)
            {
                // The file loads once. A missing file, or one holding JSON null, leaves an empty
                // dictionary.
                if (_counts == null)
                {
                    var path = FilePath;
                    _counts = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<int, AdCounts>>(File.ReadAllText(path)) : null;
                    _counts = _counts ?? new Dictionary<int, AdCounts>();
                }
                // An unknown id gets zero counts stored under it, so later increments change that
                // same object.
                if (!_counts.TryGetValue(id, out var counts))
                {
                    counts = new AdCounts();
                    _counts[id] = counts;
                }
                return counts;
            }
        }

        /// <summary>One advertisement's counts; the day counts belong to Day.</summary>
        public class AdCounts
        {
            public int Shows { get; set; }
            public int Clicks { get; set; }
            public string Day { get; set; }
            public int DayShows { get; set; }
            public int DayClicks { get; set; }

            private static string Today => DateTime.Now.ToString("yyyyMMdd");

            public int TodayShows() => Day == Today ? DayShows : 0;

            public int TodayClicks() => Day == Today ? DayClicks : 0;

            public void Roll()
            {
                if (Day != Today)
                {
                    Day = Today;
                    DayShows = 0;
                    DayClicks = 0;
                }
            }
        }
    }
}
