// Stand-in for BusinessConnector, the CRM client library, and for the CRM server behind it.
// Neither is on these machines. The server named NAME keeps its records in the file NAME.xml
// (in the current folder): one element a record, named after its entity, holding one element an
// attribute. An attribute's type is in its "type" attribute (String when absent); a lookup holds
// the id it points to and its display name in "name", a picklist its option value and its label
// in "name". Picklist options are kept as <picklist entity="E" attribute="A"><option value="V">Label</option>.
// The stand-in evaluates fetch queries, creates and updates records and notes, and writes every
// change back to the file. As CRM does, it stores a lookup, or a guid that is a record's id, as a
// lookup named after that record (its name, or its fullname), not with the caller's name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace BusinessConnector
{
    public enum BusinessAttributeDataType
    {
        Unknown,
        String,
        Text,
        Int32,
        Int64,
        Integer,
        Container,
        Double,
        Decimal,
        Date,
        DateTime,
        Guid,
        Picklist,
        Lookup
    }

    public class LookupType
    {
        public string Name;
        public string Value;
    }

    public class PicklistType
    {
        public string Name;
        public string Value;
    }

    public class Annotation
    {
        public string EntityName;
        public string EntityId;
        public string NoteText;
        public string Subject;
    }

    public class GenericBusinessAttribute
    {
        public string Attribute;
        public BusinessAttributeDataType Type;
        public object Value;

        public GenericBusinessAttribute(string attribute, LookupType value)
            : this(attribute, BusinessAttributeDataType.Lookup, value)
        {
        }

        public GenericBusinessAttribute(string attribute, BusinessAttributeDataType type, object value)
        {
            Attribute = attribute;
            Type = type;
            Value = value;
        }
    }

    public class GenericBusinessAttributeCollection : List<GenericBusinessAttribute>
    {
    }

    public class GenericBusinessEntity
    {
        public string Id;
        public GenericBusinessAttributeCollection collection;

        public GenericBusinessEntity(string id, GenericBusinessAttributeCollection attributes)
        {
            Id = id;
            collection = attributes;
        }
    }

    public class GenericBusinessEntityCollection : List<GenericBusinessEntity>
    {
    }

    public class GenericBusinessConnector : IDisposable
    {
        private string _file;
        private XDocument _records;

        // Connects to the server: its records file must exist.
        public void Initialize(string serverName)
        {
            _file = serverName + ".xml";
            if (serverName.Length == 0 || !File.Exists(_file))
                throw new InvalidOperationException("CRM server '" + serverName + "' cannot be reached");
            _records = XDocument.Load(_file);
        }

        public GenericBusinessEntityCollection RetrieveAllEntities(string entityName, string fetchXml)
        {
            return RetrieveAllEntities(entityName, fetchXml, int.MaxValue);
        }

        // Evaluates a fetch: its entity, its attributes in order, its "and" filter of eq and like
        // conditions, its order; at most count records.
        public GenericBusinessEntityCollection RetrieveAllEntities(string entityName, string fetchXml, int count)
        {
            XElement entity = XElement.Parse(fetchXml).DescendantsAndSelf("entity").First();
            string name = (string)entity.Attribute("name");
            IEnumerable<XElement> records = Records(name).Where(delegate(XElement record)
            {
                return entity.Descendants("condition").All(delegate(XElement condition)
                {
                    return Matches(record, condition);
                });
            });
            foreach (XElement order in entity.Elements("order"))
            {
                string attribute = (string)order.Attribute("attribute");
                if ((string)order.Attribute("descending") == "true")
                    records = records.OrderByDescending(delegate(XElement record) { return ConditionValue(record, attribute); }, StringComparer.Ordinal);
                else
                    records = records.OrderBy(delegate(XElement record) { return ConditionValue(record, attribute); }, StringComparer.Ordinal);
            }

            GenericBusinessEntityCollection result = new GenericBusinessEntityCollection();
            foreach (XElement record in records.Take(count))
            {
                GenericBusinessAttributeCollection attributes = new GenericBusinessAttributeCollection();
                foreach (XElement attribute in entity.Elements("attribute"))
                    attributes.Add(ToAttribute(name, record, (string)attribute.Attribute("name")));
                result.Add(new GenericBusinessEntity(record.Element(name + "id").Value, attributes));
            }
            return result;
        }

        // Stores a new record with a new id, createdon, and statecode Active unless given.
        public string CreateEntity(GenericBusinessEntity entity, string entityName)
        {
            string id = Guid.NewGuid().ToString();
            XElement record = new XElement(entityName, new XElement(entityName + "id", id));
            Store(record, entity);
            if (record.Element("createdon") == null)
                record.Add(new XElement("createdon", new XAttribute("type", "DateTime"), DateTime.Now.ToString("s")));
            if (record.Element("statecode") == null)
                record.Add(new XElement("statecode", new XAttribute("type", "Picklist"), new XAttribute("name", "Active"), "0"));
            _records.Root.Add(record);
            _records.Save(_file);
            return id;
        }

        // Changes the record with the entity's id.
        public void UpdateEntity(GenericBusinessEntity entity, string entityName)
        {
            XElement record = Records(entityName).FirstOrDefault(delegate(XElement candidate)
            {
                return SameId(candidate.Element(entityName + "id").Value, entity.Id);
            });
            if (record == null)
                throw new InvalidOperationException(entityName + " " + entity.Id + " does not exist");
            Store(record, entity);
            _records.Save(_file);
        }

        public ArrayList RetrievePicklistOptions(string entityName, string attributeName)
        {
            XElement picklist = Picklist(entityName, attributeName);
            if (picklist == null)
                throw new InvalidOperationException(entityName + "." + attributeName + " is not a picklist");
            ArrayList options = new ArrayList();
            foreach (XElement option in picklist.Elements("option"))
            {
                PicklistType item = new PicklistType();
                item.Value = (string)option.Attribute("value");
                item.Name = option.Value;
                options.Add(item);
            }
            return options;
        }

        // createNote stores an Annotation as a note on the record it names.
        public object CallMethod(object target, string method, object argument)
        {
            if (method != "createNote")
                throw new NotSupportedException(method);
            Annotation note = (Annotation)argument;
            LookupType regarding = new LookupType();
            regarding.Value = note.EntityId;
            GenericBusinessAttributeCollection attributes = new GenericBusinessAttributeCollection();
            attributes.Add(new GenericBusinessAttribute("objectid", regarding));
            attributes.Add(new GenericBusinessAttribute("objecttypecode", BusinessAttributeDataType.String, note.EntityName));
            attributes.Add(new GenericBusinessAttribute("subject", BusinessAttributeDataType.String, note.Subject));
            attributes.Add(new GenericBusinessAttribute("notetext", BusinessAttributeDataType.String, note.NoteText));
            return CreateEntity(new GenericBusinessEntity(null, attributes), "annotation");
        }

        public void Dispose()
        {
            _records = null;
        }

        private IEnumerable<XElement> Records(string entityName)
        {
            return _records.Root.Elements(entityName);
        }

        private XElement Picklist(string entityName, string attributeName)
        {
            return _records.Root.Elements("picklist").FirstOrDefault(delegate(XElement picklist)
            {
                return (string)picklist.Attribute("entity") == entityName && (string)picklist.Attribute("attribute") == attributeName;
            });
        }

        private static bool SameId(string id, string other)
        {
            return string.Equals(id.Trim('{', '}'), (other ?? string.Empty).Trim('{', '}'), StringComparison.OrdinalIgnoreCase);
        }

        private static string TypeOf(XElement attribute)
        {
            return (string)attribute.Attribute("type") ?? "String";
        }

        // What a condition compares: a lookup's id, a picklist's label, any other value's text.
        private static string ConditionValue(XElement record, string attributeName)
        {
            XElement attribute = record.Element(attributeName);
            if (attribute == null)
                return string.Empty;
            if (TypeOf(attribute) == "Picklist")
                return (string)attribute.Attribute("name");
            return attribute.Value;
        }

        private static bool Matches(XElement record, XElement condition)
        {
            string value = ConditionValue(record, (string)condition.Attribute("attribute"));
            string wanted = (string)condition.Attribute("value");
            switch ((string)condition.Attribute("operator"))
            {
                case "eq":
                    return SameId(value, wanted);
                case "like":
                    string pattern = "^" + Regex.Escape(wanted).Replace("%", ".*") + "$";
                    return Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase);
                default:
                    throw new NotSupportedException("operator " + (string)condition.Attribute("operator"));
            }
        }

        // An attribute of a record; one it lacks is an empty value of the type the entity gives it.
        private GenericBusinessAttribute ToAttribute(string entityName, XElement record, string attributeName)
        {
            XElement attribute = record.Element(attributeName);
            XElement typed = attribute ?? Records(entityName).Elements(attributeName).FirstOrDefault();
            BusinessAttributeDataType type = typed == null
                ? BusinessAttributeDataType.String
                : (BusinessAttributeDataType)Enum.Parse(typeof(BusinessAttributeDataType), TypeOf(typed));
            string value = attribute == null ? string.Empty : attribute.Value;
            string name = attribute == null ? string.Empty : (string)attribute.Attribute("name") ?? string.Empty;
            if (type == BusinessAttributeDataType.Lookup)
            {
                LookupType lookup = new LookupType();
                lookup.Value = value;
                lookup.Name = name;
                return new GenericBusinessAttribute(attributeName, lookup);
            }
            if (type == BusinessAttributeDataType.Picklist)
            {
                PicklistType picklist = new PicklistType();
                picklist.Value = value;
                picklist.Name = name;
                return new GenericBusinessAttribute(attributeName, type, picklist);
            }
            return new GenericBusinessAttribute(attributeName, type, value);
        }

        // Writes the entity's attributes into the record. A picklist given by its label gets the
        // option's value; a lookup, or a guid that is a record's id, is a lookup named after that
        // record, as CRM does; the connector's other names of a type are kept as their CRM type.
        private void Store(XElement record, GenericBusinessEntity entity)
        {
            foreach (GenericBusinessAttribute attribute in entity.collection)
            {
                XElement element = new XElement(attribute.Attribute);
                switch (attribute.Type)
                {
                    case BusinessAttributeDataType.Guid:
                    case BusinessAttributeDataType.Lookup:
                        LookupType lookup = attribute.Value as LookupType;
                        string id = lookup == null ? Convert.ToString(attribute.Value) : lookup.Value ?? string.Empty;
                        string name = NameOf(id);
                        if (lookup == null && name == null)
                            element.Add(new XAttribute("type", "Guid"), id);
                        else
                            element.Add(new XAttribute("type", "Lookup"), new XAttribute("name", name ?? lookup.Name ?? string.Empty), id);
                        break;
                    case BusinessAttributeDataType.Picklist:
                        PicklistType picklist = (PicklistType)attribute.Value;
                        string value = picklist.Value ?? string.Empty;
                        XElement options = Picklist(record.Name.LocalName, attribute.Attribute);
                        if (options != null)
                        {
                            foreach (XElement option in options.Elements("option"))
                            {
                                if (option.Value == picklist.Name)
                                    value = (string)option.Attribute("value");
                            }
                        }
                        element.Add(new XAttribute("type", "Picklist"), new XAttribute("name", picklist.Name ?? string.Empty), value);
                        break;
                    case BusinessAttributeDataType.String:
                    case BusinessAttributeDataType.Text:
                    case BusinessAttributeDataType.Unknown:
                        element.Add(Convert.ToString(attribute.Value));
                        break;
                    default:
                        element.Add(new XAttribute("type", CrmType(attribute.Type)), Convert.ToString(attribute.Value));
                        break;
                }
                XElement old = record.Element(attribute.Attribute);
                if (old != null)
                    old.ReplaceWith(element);
                else
                    record.Add(element);
            }
        }

        // The own name (its name, else its fullname) of the record with this id; null when none has it.
        private string NameOf(string id)
        {
            XElement record = _records.Root.Elements().FirstOrDefault(delegate(XElement candidate)
            {
                XElement key = candidate.Element(candidate.Name.LocalName + "id");
                return key != null && SameId(key.Value, id);
            });
            return record == null ? null : (string)record.Element("name") ?? (string)record.Element("fullname");
        }

        private static string CrmType(BusinessAttributeDataType type)
        {
            switch (type)
            {
                case BusinessAttributeDataType.Integer:
                    return "Int32";
                case BusinessAttributeDataType.Container:
                    return "Int64";
                case BusinessAttributeDataType.Decimal:
                    return "Double";
                default:
                    return type.ToString();
            }
        }
    }
}
