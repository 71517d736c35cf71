// Stand-in for DevExpress WinForms (not the real library): utility types on plain WinForms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum ToolTipType { Default, Standard, SuperTip, Flyout }

    public class ToolTipItem
    {
        public string Text { get; set; }
        public int LeftIndent { get; set; }
    }

    public class ToolTipTitleItem : ToolTipItem { }

    public class SuperToolTip
    {
        public List<ToolTipItem> Items { get; } = new List<ToolTipItem>();

        public override string ToString() => string.Join(Environment.NewLine, Items.ConvertAll(i => i.Text));
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }

    public class AppearanceObject
    {
        public Font Font { get; set; }
        public FontStyle FontStyleDelta { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    /// <summary>A collection's images in one strip: a resource converts to it from the strip's PNG bytes.</summary>
    [TypeConverter(typeof(ImageCollectionStreamerConverter))]
    public class ImageCollectionStreamer
    {
        public List<Image> Images { get; } = new List<Image>();
    }

    public class ImageCollectionStreamerConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof(byte[]) || base.CanConvertFrom(context, sourceType);

        /// <summary>Cuts a strip of square images (each as high as the strip) into its images.</summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is byte[] bytes)) return base.ConvertFrom(context, culture, value);
            var streamer = new ImageCollectionStreamer();
            using (var strip = new Bitmap(new System.IO.MemoryStream(bytes)))
            {
                int size = strip.Height;
                for (int x = 0; x + size <= strip.Width; x += size)
                    streamer.Images.Add(strip.Clone(new Rectangle(x, 0, size, size), strip.PixelFormat));
            }
            return streamer;
        }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection() { }
        public ImageCollection(IContainer container) { container?.Add(this); }

        /// <summary>
        /// Images returns the plain WinForms ImageList collection in this stub, while DevExpress
        /// ImageCollection exposes its own Images collection type, so only the members the two
        /// types share work the same. ImageStream's setter sets that list's ImageSize from the
        /// first image.
        /// </summary>
        public ImageList.ImageCollection Images => imageList.Images;
        private readonly ImageList imageList = new ImageList();

        public ImageCollectionStreamer ImageStream
        {
            get
            {
                var streamer = new ImageCollectionStreamer();
                foreach (Image image in imageList.Images) streamer.Images.Add(image);
                return streamer;
            }
            set
            {
                imageList.Images.Clear();
                if (value == null) return;
                if (value.Images.Count > 0) imageList.ImageSize = value.Images[0].Size;
                foreach (var image in value.Images) imageList.Images.Add(image);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        public object Object { get; }
        public string Text { get; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point position)
        {
            SelectedControl = control;
            ControlMousePosition = position;
        }
        public Control SelectedControl { get; }
        public Point ControlMousePosition { get; }
        public ToolTipControlInfo Info { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);
}

namespace DevExpress.Utils.Controls
{
    /// <summary>
    /// This class is empty in this stub, while the DevExpress SnapOptions carries snapping
    /// settings. The behavior-source classes below likewise have no members here, so setting any
    /// option on them will not compile against this stub.
    /// </summary>
    public class SnapOptions { }
}

namespace DevExpress.Utils.BehaviorSource
{
    public class SnapWindowBehaviorSourceForForm { }
    public class PersistenceBehaviorSourceForForm { }
}

namespace DevExpress.XtraBars.Docking.BehaviorSource
{
    public class PersistenceBehaviorSourceForDockManager { }
}

namespace DevExpress.XtraBars.Behaviors
{
    public class ClockBehaviorSourceForBarStaticItem { }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel(null);

        public UserLookAndFeel(object owner) { Owner = owner; }
        private string skinName = "DevExpress Style";

        public object Owner { get; }

        public string SkinName
        {
            get => skinName;
            set
            {
                if (value == skinName) return;
                skinName = value;
                StyleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler StyleChanged;
    }

    public class DefaultLookAndFeel : System.ComponentModel.Component
    {
        public DefaultLookAndFeel() { }
        public DefaultLookAndFeel(System.ComponentModel.IContainer container) { container?.Add(this); }
        public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
    }
}
