// Part of the MicroStation stand-in: deep copies of design-file data (native structs and edit handles hold
// copies), and the element monikers of APM data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Ustation
{
    public static class Copies
    {
        public static T Clone<T>(T value) where T : class
        {
            if (null == value)
                return null;
            XmlSerializer serializer = new XmlSerializer(typeof(T), new XmlRootAttribute("Copy"));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, value);
            T copy = (T)serializer.Deserialize(new StringReader(writer.ToString()));
            DgnElement element = value as DgnElement;
            if (null != element)
                (copy as DgnElement).Attach(element.Model, element.Parent);
            return copy;
        }

        // the ids of the elements that the element monikers of the APM data name
        public static List<long> ElementMonikers(DgnApm apm)
        {
            List<long> ids = new List<long>();
            foreach (DgnFeature feature in apm.Features)
                foreach (DgnParameter parameter in feature.Parameters)
                {
                    long id;
                    if ("Element" == parameter.Moniker && long.TryParse(parameter.Value, out id))
                        ids.Add(id);
                }
            return ids;
        }
    }
}
