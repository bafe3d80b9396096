/*
 * Checks that actions sent through CbasControl are held in a cache and reach OnPushCbas
 * subscribers only on PushAll or when the cache fills to PrivotecCbas.CacheMaxCount. A recording
 * handler joins the static event after the cache is pushed once. A PushAll with nothing cached
 * raises no event. The handler leaves the event in finally so later tests do not receive batches.
 */
using Privotec.Cbas;
using Xunit;

namespace Tests.Sdk
{
    [Collection("Sdk")]
    public class CbasTests
    {
        [Fact]
        public void EventsAreBatchedAndHandedOnOnlyWhenThereAreSome()
        {
            var batches = new List<(string Batch, bool IsRightNow)>();
            Action<string, bool> handler = (batch, isRightNow) => batches.Add((batch, isRightNow));
            PrivotecCbas.Current.PushCacheData();
            CbasData.OnPushCbas += handler;
            try
            {
                PrivotecCbas.Current.PushAll();
                Assert.Empty(batches);

                CbasControl.SendActionAnywhere(25023, "QuotationPage", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, CbasBurying.Normal, null, "以结算价计算", "选择");
                CbasControl.SendActionInPage(25044, new CbasKeyInput { Alt_press = true, Key_value = 112 }, CbasMouseInput.NoneMouse, "画线下单");
                CbasControl.SendActionOnce(24834, "LoginBox", "Exposure", CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Exposure, "picture");
                // The repeated SendActionOnce call adds no second event, so the batch below holds
                // three lines for four calls.
                CbasControl.SendActionOnce(24834, "LoginBox", "Exposure", CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, CbasBurying.Exposure, "picture");
                Assert.Empty(batches);

                PrivotecCbas.Current.PushAll();

                // A manual PushAll hands over one batch flagged as immediate, with events in
                // sending order and joined by CRLF.
                var (sent, rightNow) = Assert.Single(batches);
                Assert.True(rightNow);
                var lines = sent.Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.Equal(3, lines.Length);
                Assert.Contains("\"id\":25023", lines[0]);
                Assert.Contains("以结算价计算", lines[0]);
                Assert.Contains("\"Alt_press\":true", lines[1]);
                Assert.Contains("\"page\":\"LoginBox\"", lines[2]);

                // Reaching the cache limit pushes by itself, flagged not immediate, with exactly
                // CacheMaxCount lines.
                for (int i = 0; i < PrivotecCbas.CacheMaxCount; i++)
                {
                    CbasControl.SendActionInPage(25122, CbasBurying.Pv, "page view");
                }
                Assert.Equal(2, batches.Count);
                Assert.False(batches[1].IsRightNow);
                Assert.Equal(PrivotecCbas.CacheMaxCount, batches[1].Batch.Split(new[] { "\r\n" }, StringSplitOptions.None).Length);
            }
            finally
            {
                CbasData.OnPushCbas -= handler;
            }
        }
    }
}
