// Stand-in for DevExpress WinForms (not the real library): behaviours are plain holders, but for the clock.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Utils.Behaviors.Common;

namespace DevExpress.Utils.Behaviors
{
    public abstract class Behavior
    {
        /// <summary>Starts the behaviour's work on its target; most behaviours here only hold their settings.</summary>
        internal virtual void Attach(object target, IContainer container) { }
    }

    public class BehaviorManager : Component, ISupportInitialize
    {
        private readonly Dictionary<object, Behavior[]> behaviors = new Dictionary<object, Behavior[]>();
        private readonly IContainer container;

        public BehaviorManager() { }
        public BehaviorManager(IContainer container) { this.container = container; container?.Add(this); }

        public void SetBehaviors(object target, Behavior[] behaviors)
        {
            this.behaviors[target] = behaviors;
            foreach (var behavior in behaviors) behavior.Attach(target, container);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.Utils.Behaviors.Common
{
    public enum Storage { Registry, IniFile, Xml }
    public enum DateTimeShowMode { Always, Date, Time }

    public class TimeFormatOptions
    {
        public int FontSizeDelta { get; set; }
    }

    public class DateFormatOptions { }

    /// <summary>Shows the current date and time as the caption of a static bar item, once a second.</summary>
    public class ClockBehavior : Behavior
    {
        private TimeSpan offset;

        /// <summary>
        /// Only offset is kept. The time, date and show-mode options are ignored, and every caption
        /// uses the general "g" format; the DevExpress clock follows those options.
        /// </summary>
        public static Behavior Create(Type source, TimeFormatOptions time, DateFormatOptions date, TimeSpan offset, DateTimeShowMode mode)
            => new ClockBehavior { offset = offset };

        internal override void Attach(object target, IContainer container)
        {
            var item = target as DevExpress.XtraBars.BarStaticItem;
            if (item == null) return;
            var timer = new System.Windows.Forms.Timer { Interval = 1000 };
            container?.Add(timer);
            timer.Tick += (s, e) => item.Caption = (DateTime.Now + offset).ToString("g");
            item.Caption = (DateTime.Now + offset).ToString("g");
            timer.Start();
        }
    }

    public class PersistenceBehavior : Behavior
    {
        /// <summary>
        /// This stub stores no settings and does nothing, unlike the DevExpress persistence and
        /// snap behaviours.
        /// </summary>
        public static Behavior Create(Type source, string key, Storage storage, DefaultBoolean option) => new PersistenceBehavior();
    }

    public class SnapWindowBehavior : Behavior
    {
        public static Behavior Create(Type source, DevExpress.Utils.Controls.SnapOptions options) => new SnapWindowBehavior();
    }
}
