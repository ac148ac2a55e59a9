using System;
using System.Collections.Generic;
using AbLog;
using AdjustmentsManager.Model.Entries;
using AdjustmentsManager.Models.ActionItems;
using Microsoft.Win32;
using Xunit;

namespace AdjustmentsManager.Tests
{
    public class RegistryItemTests
    {
        [Fact]
        public void EntriesReadAndChangeTheirRegistryValues()
        {
            string path = @"Software\AdjustmentsManagerTest" + Guid.NewGuid().ToString("N");
            try
            {
                // A checkmark over a string value, activated by its second state.
                var simple = new AdjustmentSimpleEntry
                {
                    RegistryItem = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.String, path, "SwapMouseButtons", new List<object> { 0, 1 }, Log.Instance)
                };
                Assert.False(simple.IsActive);
                simple.change(1);
                Assert.True(simple.IsActive);
                Assert.Equal("1", Registry.CurrentUser.OpenSubKey(path).GetValue("SwapMouseButtons"));

                // One switch over several values, and a free number written to all of them.
                var multi = new AdjustmentMultiEntry();
                var first = new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, path, "First", new List<object> { 0, 1 }, Log.Instance);
                ((MultiRegistryItem)multi.RegistryItem).addEntry(first);
                ((MultiRegistryItem)multi.RegistryItem).addEntry(new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.DWord, path, "Second", new List<object> { 0, 1 }, Log.Instance));
                multi.change(true);
                Assert.True(multi.IsActive);
                multi.change("10");
                Assert.Equal(10, Registry.CurrentUser.OpenSubKey(path).GetValue("Second"));
                Assert.False(multi.IsActive);

                // A combined entry is on while its first value is.
                var combined = new AdjustmentCombinedEntry();
                var items = ((CombinedRegistryItem)combined.RegistryItem).Items;
                items.Add(0, new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.String, path, "legalnoticecaption", new List<object>(), Log.Instance));
                items.Add(1, new SimpleRegistryItem(RegistryHive.CurrentUser, RegistryValueKind.String, path, "legalnoticetext", new List<object>(), Log.Instance));
                items[1].CurrentValue = "text";
                Assert.False(combined.IsActive);
                items[0].CurrentValue = "caption";
                Assert.True(combined.IsActive);
                items[0].Delete();
                Assert.Null(items[0].CurrentValue);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }

        [Fact]
        public void MaskEntrySwitchesOnlyItsBit()
        {
            const string desktop = @"Control Panel\Desktop";
            object saved = Registry.CurrentUser.OpenSubKey(desktop)?.GetValue("UserPreferencesMask");
            try
            {
                Registry.CurrentUser.CreateSubKey(desktop).SetValue("UserPreferencesMask", new byte[] { 0x9E, 0x1E, 0x07, 0x80, 0x12, 0, 0, 0 }, RegistryValueKind.Binary);
                var entry = new AdjustmentSimpleEntry { RegistryItem = new RegistryMaskItem(11) };
                Assert.True(entry.IsActive);
                entry.change(false);
                Assert.False(entry.IsActive);
                Assert.Equal(new byte[] { 0x9E, 0x16, 0x07, 0x80, 0x12, 0, 0, 0 }, Registry.CurrentUser.OpenSubKey(desktop).GetValue("UserPreferencesMask"));
            }
            finally
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey(desktop);
                if (saved == null) key.DeleteValue("UserPreferencesMask", false);
                else key.SetValue("UserPreferencesMask", saved, RegistryValueKind.Binary);
            }
        }
    }
}
