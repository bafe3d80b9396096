/*
 * Round-trips the keyboard trading configuration through KeyBoardTradeManager.Save and Load in a
 * per-instance temporary folder, which Dispose deletes with its contents. Each of the three key
 * lists keeps its entry type and fields. FindByKey searches all of them and gives null for an
 * unassigned key. A malformed file loads as defaults instead of throwing.
 */
using System.IO;
using Privotec.Interface;
using Privotec.Sdk;
using Xunit;

namespace Tests.Sdk
{
    public class KeyBoardTradeTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder per test instance keeps runs apart. The first test never creates it,
        /// so Save has to create the folder itself.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "sdk-keyboard-" + Guid.NewGuid().ToString("N"), "KeyBoradTrade.xml");

        public void Dispose()
        {
            if (Directory.Exists(Path.GetDirectoryName(_file)))
            {
                Directory.Delete(Path.GetDirectoryName(_file), true);
            }
        }

        [Fact]
        public void KeyboardOrderKeysAreSavedAndFoundByTheirKeyAfterReading()
        {
            var keys = new KeyBoardOrderKeysConfig { IsAutoCancel = true, IsShowKeyboardTips = false };
            keys.Purchaselimits.Add(new Purchaselimit { Key = "J", OpenOrCloseEnum = OpenOrClose.Open, OrderTypeEnum = KeyBoardOrderType.CPT });
            keys.HandPlusOrReduces.Add(new HandPlusOrReduce { Key = "8", Hands = 3, HandPlusOrReduceEnum = HandPlusOrReduceType.Reduce });
            keys.OtherTradeBoardKeys.Add(new OtherTradeBoardKey { Key = "Q", KeyBoardOrderEnum = KeyBoardOrder.CancelAllOrders });

            KeyBoardTradeManager.Save(keys, _file);
            var read = KeyBoardTradeManager.Load(_file);

            Assert.True(read.IsAutoCancel);
            Assert.False(read.IsShowKeyboardTips);
            var buy = Assert.IsType<Purchaselimit>(read.FindByKey("J"));
            Assert.Equal(OpenOrClose.Open, buy.OpenOrCloseEnum);
            Assert.Equal(KeyBoardOrderType.CPT, buy.OrderTypeEnum);
            var hands = Assert.IsType<HandPlusOrReduce>(read.FindByKey("8"));
            Assert.Equal(3, hands.Hands);
            Assert.Equal(HandPlusOrReduceType.Reduce, hands.HandPlusOrReduceEnum);
            Assert.Equal(KeyBoardOrder.CancelAllOrders, Assert.IsType<OtherTradeBoardKey>(read.FindByKey("Q")).KeyBoardOrderEnum);
            Assert.Null(read.FindByKey("K"));
        }

        [Fact]
        public void AnUnreadableFileGivesTheDefaults()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            // Truncated XML with unclosed elements, so Load must fall back to a default
            // configuration.
            File.WriteAllText(_file, "<KeyBoardOrder><TradeKeys>");

            var read = KeyBoardTradeManager.Load(_file);

            // IsOpenKeyBoard can only be true here as a default, since the file sets nothing
            // readable.
            Assert.True(read.IsOpenKeyBoard);
            Assert.Empty(read.Purchaselimits);
        }
    }
}
