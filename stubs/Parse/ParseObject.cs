// Stands in for the Parse .NET SDK: ParseObject, a row of a Parse class saved through the REST API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> data = new Dictionary<string, object>();
        readonly HashSet<string> changed = new HashSet<string>();

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }
        public string ObjectId { get; set; }
        public DateTime? CreatedAt { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className);
        }

        // A missing key throws KeyNotFoundException, as in the SDK.
        public object this[string key]
        {
            get { return data[key]; }
            set
            {
                data[key] = value;
                changed.Add(key);
            }
        }

        public void Add(string key, object value)
        {
            this[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return data.ContainsKey(key);
        }

        // Parse Server leaves fields holding null out of its answers, so a missing key reads as null here.
        public T Get<T>(string key)
        {
            object value;
            if (!data.TryGetValue(key, out value) || value == null)
                return default(T);
            if (value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // New objects are created with all their keys, saved ones are updated with the keys set since.
        public virtual async Task SaveAsync()
        {
            if (ObjectId != null && changed.Count == 0)
                return;
            var body = new JsonObject();
            foreach (var key in ObjectId == null ? data.Keys.ToList() : changed.ToList())
                body[key] = Encode(data[key]);
            JsonObject answer = ObjectId == null
                ? await ParseClient.RequestAsync(HttpMethod.Post, Endpoint(ClassName), body)
                : await ParseClient.RequestAsync(HttpMethod.Put, Endpoint(ClassName) + "/" + ObjectId, body);
            changed.Clear();
            Merge(answer);
        }

        internal static string Endpoint(string className)
        {
            if (className == "_User")
                return "users";
            if (className == "_Installation")
                return "installations";
            return "classes/" + className;
        }

        internal static ParseObject Create(string className)
        {
            // Only _User maps to a subclass here, so _Installation rows come back as plain
            // ParseObject; the SDK creates the registered subclass for each built-in class.
            if (className == "_User")
                return new ParseUser();
            return new ParseObject(className);
        }

        // Takes in an answer from the server: the bookkeeping fields become properties, the rest data.
        internal virtual void Merge(JsonObject json)
        {
            foreach (var field in json)
            {
                switch (field.Key)
                {
                    case "objectId":
                        ObjectId = (string)field.Value;
                        break;
                    case "createdAt":
                        CreatedAt = ParseDate((string)field.Value);
                        break;
                    case "updatedAt":
                        UpdatedAt = ParseDate((string)field.Value);
                        break;
                    case "className":
                    case "__type":
                        break;
                    default:
                        data[field.Key] = Decode(field.Value);
                        break;
                }
            }
        }

        internal void Remove(string key)
        {
            data.Remove(key);
            changed.Remove(key);
        }

        internal JsonObject ToJson()
        {
            var json = new JsonObject();
            if (ObjectId != null)
                json["objectId"] = ObjectId;
            if (CreatedAt != null)
                json["createdAt"] = FormatDate(CreatedAt.Value);
            if (UpdatedAt != null)
                json["updatedAt"] = FormatDate(UpdatedAt.Value);
            foreach (var pair in data)
                json[pair.Key] = Encode(pair.Value);
            return json;
        }

        /// <summary>
        /// A ParseObject value is not written as a Pointer here, as the SDK writes it; because
        /// ParseObject is IEnumerable, it falls to the list case instead.
        /// </summary>
        internal static JsonNode Encode(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return JsonValue.Create(s);
                case bool b:
                    return JsonValue.Create(b);
                case int i:
                    return JsonValue.Create(i);
                case long l:
                    return JsonValue.Create(l);
                case double d:
                    return JsonValue.Create(d);
                case DateTime date:
                    return new JsonObject { ["__type"] = "Date", ["iso"] = FormatDate(date) };
                case ParseFile file:
                    return new JsonObject { ["__type"] = "File", ["name"] = file.Name, ["url"] = file.Url?.AbsoluteUri };
                case IDictionary<string, object> dictionary:
                    var obj = new JsonObject();
                    foreach (var pair in dictionary)
                        obj[pair.Key] = Encode(pair.Value);
                    return obj;
                case IEnumerable list:
                    var array = new JsonArray();
                    foreach (var item in list)
                        array.Add(Encode(item));
                    return array;
                default:
                    throw new ArgumentException("Parse cannot store a value of type " + value.GetType());
            }
        }

        internal static object Decode(JsonNode node)
        {
            if (node == null)
                return null;
            switch (node.GetValueKind())
            {
                case JsonValueKind.String:
                    return node.GetValue<string>();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    var number = node.AsValue();
                    if (number.TryGetValue(out int i))
                        return i;
                    if (number.TryGetValue(out long l))
                        return l;
                    return number.GetValue<double>();
                case JsonValueKind.Array:
                    return node.AsArray().Select(Decode).ToList();
                case JsonValueKind.Object:
                    var obj = node.AsObject();
                    string type = (string)obj["__type"];
                    // Only Date and File are turned into objects here. A Pointer or a GeoPoint
                    // stays a dictionary, whereas the SDK turns them into ParseObject and
                    // ParseGeoPoint.
                    if (type == "Date")
                        return ParseDate((string)obj["iso"]);
                    if (type == "File")
                        return new ParseFile((string)obj["name"], new Uri((string)obj["url"]));
                    return obj.ToDictionary(pair => pair.Key, pair => Decode(pair.Value));
                default:
                    return null;
            }
        }

        static DateTime ParseDate(string iso)
        {
            return DateTime.Parse(iso, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        static string FormatDate(DateTime date)
        {
            return date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }
    }
}
