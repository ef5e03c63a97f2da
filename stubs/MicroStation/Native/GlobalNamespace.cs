// Stand-in for MicroStation's queries of the APM global namespace: the APM elements of the active model
// whose expressions (feature inputs, locator, local variables) name a global variable that no local
// variable of the element hides.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ustation;

namespace Bentley.Ustn.Relationship
{
    public static class GlobalNamespace
    {
        public static List<long> GetDependents(string name)
        {
            List<long> ids = new List<long>();
            foreach (DgnElement element in Session.Current.File.ActiveModel.AllElements().Where(e => null != e.Apm))
            {
                DgnApm apm = element.Apm;
                if (apm.Variables.Any(v => Same(v.Name, name)))
                    continue;
                IEnumerable<DgnValue> values = apm.Features.SelectMany(f => f.Parameters).Cast<DgnValue>().Concat(apm.Variables)
                    .Concat(new[] { apm.Locator.Origin, apm.Locator.Angle, apm.Locator.Scale });
                if (values.Any(v => !string.IsNullOrEmpty(v.Expression) && Regex.Matches(v.Expression, @"[A-Za-z_][A-Za-z_0-9]*").Cast<Match>().Any(m => Same(m.Value, name))))
                    ids.Add(element.Id);
            }
            return ids;
        }

        static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
