using AdjustmentsManager.Model.Interface;
using Microsoft.Win32;

namespace AdjustmentsManager.Models.ActionItems
{
    /// <summary>
    /// One bit of the user preferences mask (HKCU\Control Panel\Desktop, UserPreferencesMask), a
    /// little-endian bit field of visual effects: bit 11, for example, animates tool tips.
    /// </summary>
    public class RegistryMaskItem : IRegistryItem
    {
        private const string DesktopKey = @"Control Panel\Desktop";
        private const string MaskValue = "UserPreferencesMask";

        public RegistryMaskItem(int bit)
        {
            Bit = bit;
        }

        public int Bit { get; }

        /// <summary>
        /// Whether the bit is set; false when the mask is missing.
        /// </summary>
        public bool getValue()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(DesktopKey))
            {
                byte[] mask = key?.GetValue(MaskValue) as byte[];
                return mask != null && mask.Length > Bit / 8 && (mask[Bit / 8] & (1 << (Bit % 8))) != 0;
            }
        }

        /// <summary>
        /// Sets or clears the bit and leaves the others as they are.
        /// </summary>
        public void setValue(bool value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DesktopKey))
            {
                byte[] mask = key.GetValue(MaskValue) as byte[] ?? new byte[8];
                if (mask.Length <= Bit / 8)
                {
                    System.Array.Resize(ref mask, Bit / 8 + 1);
                }
                if (value)
                {
                    mask[Bit / 8] |= (byte)(1 << (Bit % 8));
                }
                else
                {
                    mask[Bit / 8] &= (byte)~(1 << (Bit % 8));
                }
                key.SetValue(MaskValue, mask, RegistryValueKind.Binary);
            }
        }

        public bool isActivated()
        {
            return getValue();
        }
    }
}
