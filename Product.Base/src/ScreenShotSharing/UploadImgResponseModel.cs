namespace Product.Base.ScreenShotSharing
{
    /// <summary>
    /// The community server's answer to an image upload: data.url is where the image now lives.
    /// </summary>
    public class UploadImgResponseModel
    {
        public int code;
        public string msg;
        public UploadImgData data;

        public class UploadImgData
        {
            public string url;
        }
    }
}
