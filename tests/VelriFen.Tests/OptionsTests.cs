/*
 * Covers the options dialog, the settings stored in the registry, and the recent-providers list.
 * Settings live as values under HKCU "VelriFen Ember+ Viewer". ClearStored deletes the values
 * named in names, and SetDefaults resets the static settings to the values the first assertions
 * expect, so each test starts from, and leaves behind, a known state.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using Microsoft.Win32;
using VelriFen.Ember;
using Xunit;

namespace VelriFen.Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// The registry values that ClearStored removes.
        /// </summary>
        private static readonly string[] names = { "Timeout", "BufferSize", "Slot", "DynamicLoading", "ShowDescription", "IgnoreMatrices", "SkinName", "1", "2" };


        private static void ClearStored()
        {
            // CreateSubKey opens the key when it already exists. DeleteValue with false ignores
            // values that are missing.
            using (var key = Registry.CurrentUser.CreateSubKey("VelriFen Ember+ Viewer"))
                foreach (var name in names) key.DeleteValue(name, false);
        }


        private static void SetDefaults()
        {
            EmberHelper.EmberTimeout = 15000; EmberHelper.BufferSize = 8192; EmberHelper.Slot = 0;
            EmberHelper.DynamicLoading = 1; EmberHelper.ShowDescription = false; EmberHelper.IgnoreMatrices = false;
            Lawo.EmberPlusSharp.Model.EmberOption.IgnoreMatrices = false;
        }

        [Fact]
        public void OptionsAreStoredAppliedAndReadAtTheNextStart()
        {
            ClearStored();
            Ui.Run(async () =>
            {
                try
                {
                    using (var form = Ui.StartMainForm())
                    {
                        var config = Ui.Field<BarButtonItem>(form, "iConfig");
                        Ui.OnNextModal(dlg =>
                        {
                            Ui.Field<NumericUpDown>(dlg, "numericTimeout").Value = 1234;
                            Ui.Field<Button>(dlg, "buttonCancel").PerformClick();
                        });
                        config.PerformClick();
                        // Cancel leaves the setting unchanged and writes nothing to the registry.
                        Assert.Equal(15000, EmberHelper.EmberTimeout);
                        Assert.Null(Registry.CurrentUser.OpenSubKey("VelriFen Ember+ Viewer").GetValue("Timeout"));

                        Ui.OnNextModal(dlg =>
                        {
                            Ui.Field<NumericUpDown>(dlg, "numericTimeout").Value = 4321;
                            Ui.Field<NumericUpDown>(dlg, "numericBufferSize").Value = 1024;
                            Ui.Field<NumericUpDown>(dlg, "numericSlot").Value = 7;
                            Ui.Field<NumericUpDown>(dlg, "numericDynamicLoading").Value = -1;
                            Ui.Field<CheckBox>(dlg, "checkShowDescription").Checked = true;
                            Ui.Field<CheckBox>(dlg, "checkIgnoreMatrices").Checked = true;
                            Ui.Field<Button>(dlg, "buttonOk").PerformClick();
                        });
                        config.PerformClick();
                        Assert.True(Lawo.EmberPlusSharp.Model.EmberOption.IgnoreMatrices);
                        // The checkbox is stored as the number 1.
                        Assert.Equal(1, MainForm.GetRegistry("IgnoreMatrices", null));
                    }

                    // SetDefaults resets the in-memory settings, so the next start can only get
                    // 4321 and the rest from the registry.
                    SetDefaults();
                    using (Ui.StartMainForm())
                    {
                        // Slot is read back as a byte.
                        Assert.Equal(new object[] { 4321, 1024, (byte)7, -1, true, true, true },
                            new object[] { EmberHelper.EmberTimeout, EmberHelper.BufferSize, EmberHelper.Slot, EmberHelper.DynamicLoading,
                                EmberHelper.ShowDescription, EmberHelper.IgnoreMatrices, Lawo.EmberPlusSharp.Model.EmberOption.IgnoreMatrices });
                    }

                    // A stored value of the wrong type keeps the current setting.
                    MainForm.SaveRegistry("Timeout", "fast");
                    // The stored string "fast" cannot be read as a timeout, so the value already
                    // in memory, 4321, remains.
                    using (Ui.StartMainForm()) Assert.Equal(4321, EmberHelper.EmberTimeout);
                }
                finally
                {
                    SetDefaults();
                    ClearStored();
                    Ui.RecentProviders.Clear();
                }
                await System.Threading.Tasks.Task.Yield();
            });
        }

        [Fact]
        public void RecentProvidersAreNewestFirstUniqueAndAtMostFifteen()
        {
            Ui.RecentProviders.Clear();
            // Of hosts 1 to 17, only the 15 newest survive (host3 to host17). Adding host5 again
            // then moves it to the front rather than adding a duplicate.
            for (int i = 1; i <= 17; i++) MainForm.AddMRUProvider("host" + i, 9000 + i, "p" + i);
            MainForm.AddMRUProvider("host5", 9005, "p5");

            Assert.Equal(15, Ui.RecentProviders.Count);
            Assert.Equal(new[] { "host5:9005/p5", "host17:9017/p17", "host16:9016/p16" }, Ui.RecentProviders.GetRange(0, 3));
            Assert.Single(Ui.RecentProviders, "host5:9005/p5");
            Assert.DoesNotContain("host2:9002/p2", Ui.RecentProviders);
            Ui.RecentProviders.Clear();

            // The text is split into host, port and the trailing name.
            Assert.Equal("Studio", MainForm.GetMRUProvider("10.0.0.1:9001/Studio", out var host, out var port));
            Assert.Equal(("10.0.0.1", 9001), (host, port));
            // An IPv6 host with more than one colon gives an empty name and an empty host, while
            // the last number is still read as the port, 9000.
            Assert.Equal("", MainForm.GetMRUProvider("fe80::1:9000/Studio", out host, out port));
            Assert.Equal(("", 9000), (host, port));
            MainForm.GetMRUProvider("host:nine/Studio", out host, out port);
            // A port that is not a number gives 0.
            Assert.Equal(("host", 0), (host, port));
        }

        [Fact]
        public void SkinAndRecentProvidersAreSavedAtCloseAndRestoredAtStart()
        {
            ClearStored();
            Ui.Run(async () =>
            {
                try
                {
                    Ui.RecentProviders.Clear();
                    using (var form = Ui.StartMainForm())
                    {
                        MainForm.AddMRUProvider("older", 9001, "A");
                        MainForm.AddMRUProvider("newer", 9002, "B");
                        UserLookAndFeel.Default.SkinName = "Office 2016 Dark";
                        // Closing the form saves the skin and the recent providers.
                        form.Close();
                    }

                    Ui.RecentProviders.Clear();
                    UserLookAndFeel.Default.SkinName = "Office 2016 Colorful";
                    // A new start restores both, with the newest provider still first.
                    using (Ui.StartMainForm())
                    {
                        Assert.Equal(new[] { "newer:9002/B", "older:9001/A" }, Ui.RecentProviders);
                        Assert.Equal("Office 2016 Dark", UserLookAndFeel.Default.SkinName);
                    }
                }
                finally
                {
                    ClearStored();
                    Ui.RecentProviders.Clear();
                }
                await System.Threading.Tasks.Task.Yield();
            });
        }
    }
}
