/*
 * Extension that switches bitmap caching of a DrawingVisual on or off. Turning it on creates a
 * BitmapCache at scale 1, snapped to device pixels, only when no cache mode is set, so an existing
 * one is kept. Turning it off removes any cache mode.
 */
using System.Windows.Media;


namespace Privotec.BusinessModule
{
    public static class DrawingVisualExten
    {
        /// <summary>
        /// 设置是否采用缓存模式
        /// </summary>
        /// <param name="visual"></param>
        /// <param name="useCacheMode"></param>
        public static void SetCacheMode(this DrawingVisual visual,bool useCacheMode)
        {
            if (useCacheMode && visual.CacheMode == null)
            {
                visual.CacheMode = new BitmapCache()
                {
                   
                    SnapsToDevicePixels = true,
                    RenderAtScale = 1
                };
            }
            else if (!useCacheMode && visual.CacheMode != null)
            {
                visual.CacheMode = null;
            }

        }
    }
}
