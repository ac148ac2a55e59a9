/*
 * Picks the value a setting should switch to. With no current value, it chooses an initial value
 * from the type of the first candidate and from whether ValueProvider.InverseLogic lists the key
 * name. Otherwise it returns the first candidate that differs from the current value. It returns
 * null when the relevant type is neither string nor int.
 */
using System.Linq;
using PerformanceManager.Models;

namespace PerformanceManager.Helper
{
    public class SetValueHelper
    {
        public static object getToggleTargetValue(RegKeyItem item)
        {
            object ret = null;

            if (item.CurrentValue == null)
            {
                if (ValueProvider.InverseLogic.Contains(item.KeyName))
                {
                    if (item.Values[0].GetType() == typeof(string))
                    {
                        // Candidates {"Y","N"} give "Y"; any other string list gives "0", whether
                        // or not "0" is a candidate.
                        if (item.Values.Contains("Y") || item.Values.Contains("N"))
                        {
                            ret = "Y";
                        }
                        else
                        {
                            ret = "0";
                        }
                    }
                    else if (item.Values[0].GetType() == typeof(int))
                    {
                        ret = 0;
                    }
                }
                else
                {
                    if (item.Values[0].GetType() == typeof(string))
                    {
                        ret = "1";
                    }
                    else if (item.Values[0].GetType() == typeof(int))
                    {
                        ret = 1;
                    }
                }
            }
            else
            {
                if (item.CurrentValue.GetType() == typeof(string))
                {
                    // Compares by text, so int candidates {0,1} with current "0" return the boxed
                    // int 1. With {2,4,8} and current 4 it returns 2, not 8. First throws if every
                    // candidate equals the current value.
                    ret = item.Values.Where(o => !o.ToString().Equals((string)item.CurrentValue)).First();
                }
                else if (item.CurrentValue.GetType() == typeof(int))
                {
                    // Every candidate must be a boxed int, or the unboxing cast throws.
                    ret = item.Values.Where(o => (int)o != (int)item.CurrentValue).First();
                }
            }

            return ret;
        }
    }
}
