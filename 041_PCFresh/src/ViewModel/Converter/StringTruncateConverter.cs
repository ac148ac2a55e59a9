using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace PCFresh.ViewModel.Converter
{
    /// <summary>
    /// Shortens a path to at most about "parameter" chars by replacing middle folders with "...".
    /// The parameter must parse as an int.
    /// </summary>
    class StringTruncateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var sb = new StringBuilder();           // holds the actual string
            bool hasBeenCut = false;
            var input = (string)value;              // holds the string that is to be formatted/truncated

            var limit = int.Parse(parameter.ToString());    // holds the max number of chars to be shown

            // diff >= 0 means the input is at least as long as the limit, so a length exactly
            // equal to the limit is still shortened.
            var diff = input.Length - limit;  // is the actual length smaller than the limit?

            // if yes, return it as is.
            if (diff >= 0)      // not smaller than the limit
            {
                var paths = input.Split('\\');

                if (paths.Length < 3)
                {
                    // With fewer than 3 segments the middle characters are cut, e.g. length 20,
                    // limit 14: diff 6 removes 6 chars starting at index 7, then "..." is put in
                    // the middle.
                    var half = input.Length / 2;

                    var temp = input.Remove(half - diff / 2, diff);

                    sb.Append(temp.Substring(0, temp.Length / 2)).Append("...")
                        .Append(temp.Substring(temp.Length / 2));

                        hasBeenCut = true;
                }
                else
                {
                    // calculate the length of each element
                    // sort them, and use the largest to
                    // fit the string.

                    int[] pathLengths = new int[paths.Length];
                    // Only middle segments are measured; first and last stay 0 and are kept.
                    for (int i = 1; i < paths.Length - 1; i++)
                    {
                        pathLengths[i] = paths[i].Length;
                    }

                    int[] order = Enumerable.Range(0, paths.Length).ToArray();
                    Array.Sort(pathLengths, order);

                    var list = new List<int>();

                    // After sorting, order maps sorted positions back to path segment indices,
                    // which are what list holds.
                    for (int a = pathLengths.Length - 1; a >= 0; a--)
                    {
                        diff -= pathLengths[a];
                        list.Add(order[a]);
                        if (diff <= 0)
                            break;
                    }

                    sb.Append(paths[0]).Append("\\");

                    for (int i = 1; i < paths.Length - 1; i++)
                    {
                        if (!list.Contains(i))
                        {
                            sb.Append(paths[i]).Append("\\");
                        }
                        else if (!hasBeenCut)
                        {
                            hasBeenCut = true;
                            sb.Append("...\\");
                        }


                    }
                    sb.Append(paths[paths.Length - 1]);
                }
            }

            // Input shorter than the limit, or nothing cut, comes back unchanged.
            if (!hasBeenCut) { return (string)value; }


            // else, return it formatted.

            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
