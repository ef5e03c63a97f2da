// Replacement of Bentley.APModeling.Controls.ComboStringCollectionEditor's helpers: a list of strings kept
// as one text, its items separated.
using System;

namespace Bentley.APModeling.Controls
{
    public static class ComboStringCollectionEditor
    {
        // the items of the text, split at any of the separator characters; empty items are dropped
        public static string[] GetItemsFromValueList(string valueList, string separatorChars)
        {
            return (valueList ?? string.Empty).Split(separatorChars.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        public static string SetItemsToValueList(string[] items, string separator)
        {
            return string.Join(separator, items);
        }
    }
}
