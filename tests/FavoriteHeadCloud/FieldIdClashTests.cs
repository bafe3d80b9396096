using Google.Protobuf;
using Jalsavan.Sdk;
using Privotec.Api.Web.JalsavanCloud;
using Xunit;

namespace Tests.FavoriteHeadCloud
{
    /// <summary>
    /// A downloaded layout whose custom field comes under an id that a different local field holds:
    /// both fields are kept, and the downloaded columns follow the remote field to its new id.
    /// </summary>
    public class FieldIdClashTests
    {
        [Fact]
        public void ClashingRemoteFieldGetsANewIdAndItsColumnsFollowIt()
        {
            const int fieldId = 33619968;
            var cloud = new FavoriteTableHeadCloud();
            cloud.AddIwencaiInfo(fieldId, "l", 1, "local", 0, "", "L", "", "1");

            string remote = fieldId + ":0:80|5:1:60|0Main!|extend:"
                + "{\"IwcData\":{\"" + fieldId + "\":{\"Chunk\":\"r\",\"ChunkIndex\":2,\"Name\":\"remote\",\"Option\":0,"
                + "\"Scheme\":\"\",\"ShowName\":\"R\",\"IndexShowName\":\"\",\"TimeStamp\":\"2\"}}}|";
            var file = new EntityFile
            {
                Id = ByteString.CopyFromUtf8("hq,392,0"),
                Value = ByteString.CopyFromUtf8(remote),
            };

            cloud.handle_download_tables(file, 0);

            Assert.Equal("local", cloud.GetWencaiInfo(fieldId).Name);
            TableScheme main = cloud.Get_Scheme(0);
            Assert.Equal("Main", main._name);
            Assert.Equal(2, main._items.Count);
            long movedId = main._items[0].id;
            Assert.NotEqual(fieldId, movedId);
            Assert.Equal("remote", cloud.GetWencaiInfo((int)movedId).Name);
            Assert.Equal(80, main._items[0].Width);
            Assert.Equal(5, main._items[1].real_id);
        }

        /// <summary>
        /// The first scheme as the upload writes it, widths with four decimals, reads back with
        /// its widths.
        /// </summary>
        [Fact]
        public void UploadedColumnWidthsReadBack()
        {
            var cloud = new FavoriteTableHeadCloud();
            var file = new EntityFile
            {
                Id = ByteString.CopyFromUtf8("hq,392,0"),
                Value = ByteString.CopyFromUtf8("7:0:80.0000|9:1:60.0000|0Main!|extend:{\"IwcData\":null}|"),
            };

            cloud.handle_download_tables(file, 0);

            Assert.Equal(new[] { 80, 60 }, cloud.Get_Scheme(0)._items.Select(i => i.Width));
        }
    }
}
