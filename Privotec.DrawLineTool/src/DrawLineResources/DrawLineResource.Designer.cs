namespace Privotec.DrawLineTool.DrawLineResources
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DrawLineResource
    {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DrawLineResource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Privotec.DrawLineTool.DrawLineResources.DrawLineResource", typeof(DrawLineResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static byte[] Ellipse
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("Ellipse", resourceCulture)));
            }
        }

        internal static byte[] eraser
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("eraser", resourceCulture)));
            }
        }

        internal static byte[] eraser_hit
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("eraser_hit", resourceCulture)));
            }
        }

        internal static byte[] hand
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("hand", resourceCulture)));
            }
        }

        internal static byte[] handgrab
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("handgrab", resourceCulture)));
            }
        }

        internal static byte[] Line
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("Line", resourceCulture)));
            }
        }

        internal static byte[] pen
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("pen", resourceCulture)));
            }
        }

        internal static byte[] Pencil
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("Pencil", resourceCulture)));
            }
        }

        internal static byte[] PolyHandle
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("PolyHandle", resourceCulture)));
            }
        }

        internal static byte[] Rectangle
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("Rectangle", resourceCulture)));
            }
        }

        internal static byte[] Ruler_Black
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("Ruler_Black", resourceCulture)));
            }
        }

        internal static byte[] Ruler_White
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("Ruler_White", resourceCulture)));
            }
        }

        internal static byte[] Text
        {
            get
            {
                return ((byte[])(ResourceManager.GetObject("Text", resourceCulture)));
            }
        }
    }
}
