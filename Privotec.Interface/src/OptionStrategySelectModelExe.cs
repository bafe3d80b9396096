/*
 * Decides whether a candidate option leg, tempModel, fits a strategy being built from legs already
 * chosen. CanMeetOptionStrategyLeg first tries to add the candidate as a new leg. It finds which
 * template positions match each model's call/put and buy/sell flags, enumerates distinct position
 * assignments with GetCombinations, and accepts one whose execute prices rise in position order.
 * When the strategy is already full, or no assignment fits, it falls back to
 * CanReplaceOptionStrategyLeg, which looks for an existing same-side leg to swap out. Both methods
 * report through BuildLegResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.Interface
{
    public static class OptionStrategySelectModelExe
    {
        /// <summary>
        /// optionLegsFormDic must be non-empty, because the leg total is read from the count of its
        /// first list. Example: take the template OptionKind [true, true] and TradeDirection [true,
        /// false]. A chosen buy call at 10 gets position {0}, and a candidate sell call at 12 gets
        /// {1}. The assignment [0, 1] orders the prices 10, 12, so the candidate is added. A sell
        /// call at 8 would order them 10, 8 and fail; replacement then finds no chosen sell call
        /// and fails too.
        /// </summary>
        public static BuildLegResult CanMeetOptionStrategyLeg(this OptionStrategySelectModel tempModel, Dictionary<OptionLegsFormType, List<Object>> optionLegsFormDic, List<OptionStrategySelectModel> models, OptionStrategy strategy)
        {
            BuildLegResult res = new BuildLegResult();
            if (models.Count < optionLegsFormDic.FirstOrDefault().Value.Count())
            {
                List<OptionStrategySelectModel> allModels = new List<OptionStrategySelectModel>(models);
                allModels.Add(tempModel);
                // Maps each model to the template positions it could fill.
                // CheckCombinationsForAscendingPrices reads combination entry i as the position of
                // allModels[i], so these value lists have to come out in the same order as
                // allModels.
                Dictionary<OptionStrategySelectModel, List<int>> grouPlist = new Dictionary<OptionStrategySelectModel, List<int>>();
                foreach (var model in allModels)
                {
                    List<List<int>> combinedIndex = new List<List<int>>();
                    foreach (var legForm in optionLegsFormDic)
                    {
                        OptionLegsFormType formType = legForm.Key;
                        List<int>? indexs;
                        switch (formType)
                        {
                            case OptionLegsFormType.OptionKind:
                                // FindAll keeps only bool entries before indexing, so an index
                                // counts positions among the bools. The result lists the positions
                                // whose value equals the model's IsCall.
                                indexs = legForm.Value.FindAll(x => x is bool)
                                                          .Cast<bool>()
                                                          .ToList()
                                                          .Select((isCall, index) => new { isCall, index })
                                                          .ToDictionary(x => x.index, x => x.isCall)
                                                          .Where(x => x.Value == model.IsCall)
                                                          .Select(x => x.Key).ToList();
                                if (indexs == null || indexs.Count == 0)
                                {
                                    // A model that matches no position ends the whole check as a
                                    // failure straight away, without trying replacement.
                                    return res;
                                }
                                combinedIndex.Add(indexs);
                                break;
                            case OptionLegsFormType.TradeDirection:
                                indexs = legForm.Value.FindAll(x => x is bool)
                                                          .Cast<bool>()
                                                          .ToList()
                                                          .Select((isBuy, index) => new { isBuy, index })
                                                          .ToDictionary(x => x.index, x => x.isBuy)
                                                          .Where(x => x.Value == model.IsBuy)
                                                          .Select(x => x.Key).ToList();
                                if (indexs == null || indexs.Count == 0)
                                {
                                    return res;
                                }
                                combinedIndex.Add(indexs);
                                break;
                        }
                    }

                    // Form types other than OptionKind and TradeDirection add no list. A model
                    // must satisfy every list present, so the lists are intersected; for example,
                    // {0, 1} with {1} leaves {1}.
                    if (combinedIndex.Any())
                    {
                        IEnumerable<int>? intersection = combinedIndex.First().AsEnumerable();
                        // 求出每一轮公共元素
                        foreach (var list in combinedIndex.Skip(1))
                        {
                            intersection = intersection.Intersect(list);
                        }
                        if (intersection != null && intersection.Count() > 0)
                        {
                            grouPlist[model] = intersection.ToList();
                        }
                        else
                        {
                            return res;
                        }

                    }
                }


                var combinations = GetCombinations(grouPlist.Values.ToList());
                List<int>? matchIndexs;
                if (CheckCombinationsForAscendingPrices(allModels, combinations, strategy, out matchIndexs))
                {
                    // Success with ReplaceModel left null means the candidate is added, not
                    // swapped in.
                    res.IsSuccess = true;
                    return res;
                }
                else
                {
                    return CanReplaceOptionStrategyLeg(tempModel, optionLegsFormDic, models, strategy);
                }
            }
            else
            {
                return CanReplaceOptionStrategyLeg(tempModel, optionLegsFormDic, models, strategy);
            }
        }

        /// <summary>
        /// Looks for an existing leg with the same IsBuy and IsCall as the candidate, to swap it
        /// out. For straddles, a single such leg at a different execute price is replaced at once.
        /// Otherwise, with one chosen leg, that leg is replaced whatever its price. With more legs,
        /// the first same-side leg is taken whose price differs from the candidate's and whose
        /// neighbours' prices strictly bracket the candidate's. The first leg checks only the next
        /// price and the last leg only the previous one. Example: with prices [10, 12, 14] and the
        /// same-side leg at 12, a candidate at 13 replaces it, but a candidate at 15 does not.
        /// </summary>
        public static BuildLegResult CanReplaceOptionStrategyLeg(this OptionStrategySelectModel tempModel, Dictionary<OptionLegsFormType, List<Object>> optionLegsFormDic, List<OptionStrategySelectModel> models, OptionStrategy strategy)
        {
            //方向一样替换价格
            BuildLegResult res = new BuildLegResult();
            int index = 0;
            var sameSideData = models.Where(model => model.IsBuy == tempModel.IsBuy && model.IsCall == tempModel.IsCall);

            if (strategy.StrategyType == OptionStrategyType.BuyStraddle || strategy.StrategyType == OptionStrategyType.SellStraddle)
            {
                if (sameSideData.Count() == 1)
                {
                    var exePrice = sameSideData.FirstOrDefault()?.ExecutePrice;
                    if (exePrice != tempModel.ExecutePrice)
                    {
                        res.IsSuccess = true;
                        res.ReplaceModel = sameSideData.FirstOrDefault();
                        return res;
                    }
                }
            }

            // If no chosen leg is on the candidate's side, which includes an empty models list,
            // nothing can be replaced.
            if (!sameSideData.Any())
            {
                return res;
            }

            if (models.Count == 1)
            {
                res.IsSuccess = true;
                res.ReplaceModel = models[0];
                return res;
            }


            foreach (var model in sameSideData)
            {
                index = models.IndexOf(model);
                if (index == 0)
                {
                    var nextModel = models[index + 1];
                    if (tempModel.ExecutePrice < nextModel.ExecutePrice && tempModel.ExecutePrice != model.ExecutePrice)
                    {
                        res.IsSuccess = true;
                        res.ReplaceModel = model;
                        break;
                    }
                }
                else if (index == models.Count - 1)
                {
                    var previousModel = models[index - 1];
                    if (tempModel.ExecutePrice > previousModel.ExecutePrice && tempModel.ExecutePrice != model.ExecutePrice)
                    {
                        res.IsSuccess = true;
                        res.ReplaceModel = model;
                        break;
                    }
                }
                else
                {
                    var beforeModel = models[index - 1];
                    var front = models[index + 1];

                    if (tempModel.ExecutePrice > beforeModel.ExecutePrice && tempModel.ExecutePrice < front.ExecutePrice && tempModel.ExecutePrice != model.ExecutePrice)
                    {
                        res.IsSuccess = true;
                        res.ReplaceModel = model;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Backtracking over the lists: it picks one slot from each list in turn and skips a slot
        /// already in currentCombination. After each recursive call it removes the slot again, so
        /// sibling branches start from the same set. Example: [[0, 1], [0, 1]] yields two
        /// combinations, [[0], [0]] yields none, and an empty outer list yields one empty
        /// combination.
        /// </summary>
        private static List<List<int>> GetCombinations(List<List<int>> lists, int index = 0, HashSet<int>? currentCombination = null)
        {
            if (currentCombination == null)
            {
                currentCombination = new HashSet<int>();
            }

            if (index == lists.Count)
            {
                return new List<List<int>> { currentCombination.ToList() };
            }

            List<List<int>> combinations = new List<List<int>>();
            foreach (var slot in lists[index])
            {
                if (currentCombination.Add(slot))
                {
                    List<List<int>> subCombinations = GetCombinations(lists, index + 1, currentCombination);
                    combinations.AddRange(subCombinations);
                    currentCombination.Remove(slot);
                }
            }
            return combinations;
        }


        /// <summary>
        /// Tries each assignment in turn: the models are sorted by their assigned positions and
        /// passed to IsAscending. The first assignment that passes is returned in matchIndexs,
        /// which is null when none passes.
        /// </summary>
        private static bool CheckCombinationsForAscendingPrices(List<OptionStrategySelectModel> models, List<List<int>> groupLists, OptionStrategy strategy, out List<int> matchIndexs)
        {
            foreach (List<int> groupList in groupLists)
            {
                // 创建新的模型顺序列表
                var newModels = models.Select((model, index) => new { Model = model, Index = groupList[index] })
                                      .Where(x => groupList.Contains(x.Index))
                                          .OrderBy(x => x.Index)
                                          .Select(x => x.Model)
                                          .ToList();

                // 检查该顺序下的执行价格是否递增
                if (IsAscending(newModels, strategy))
                {
                    matchIndexs = groupList;
                    return true;
                }
            }
            matchIndexs = null;
            return false;
        }

        // 辅助函数，用于检查列表是否递增
        private static bool IsAscending(List<OptionStrategySelectModel> models, OptionStrategy strategy)
        {
            // CollarStrategy needs strictly rising prices, while other strategies accept equal
            // neighbouring prices, so 10, 10 passes for them but fails for a collar. Zero or one
            // model passes.
            for (int i = 1; i < models.Count; i++)
            {
                if (strategy.StrategyType != OptionStrategyType.CollarStrategy)
                {
                    if (models[i].ExecutePrice < models[i - 1].ExecutePrice)
                    {
                        return false;
                    }
                }
                else
                {
                    if (models[i].ExecutePrice <= models[i - 1].ExecutePrice)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// IsSuccess false is the default failure. On success, a null ReplaceModel means the candidate
    /// is added, and a set one names the chosen leg it replaces.
    /// </summary>
    public class BuildLegResult
    {
        public bool IsSuccess = false;

        public OptionStrategySelectModel ReplaceModel = null;
    }
}
