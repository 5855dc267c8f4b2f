// Stands in for the Parse .NET SDK: ParseQuery, an immutable query run by GET /classes/<class>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly JsonObject where;
        readonly string order;
        readonly int? limit;

        public ParseQuery(string className) : this(className, new JsonObject(), null, null)
        {
        }

        ParseQuery(string className, JsonObject where, string order, int? limit)
        {
            this.className = className;
            this.where = where;
            this.order = order;
            this.limit = limit;
        }

        ParseQuery<T> With(JsonObject where = null, string order = null, int? limit = null)
        {
            return new ParseQuery<T>(className, where ?? (JsonObject)this.where.DeepClone(), order ?? this.order, limit ?? this.limit);
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            var query = With();
            query.where[key] = ParseObject.Encode(value);
            return query;
        }

        public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            var array = new JsonArray();
            foreach (var value in values)
                array.Add(ParseObject.Encode(value));
            return WithCondition(key, "$in", array);
        }

        // The text is matched literally: it is quoted between \Q and \E.
        public ParseQuery<T> WhereContains(string key, string substring)
        {
            return WithCondition(key, "$regex", "\\Q" + substring.Replace("\\E", "\\E\\\\E\\Q") + "\\E");
        }

        public ParseQuery<T> OrderByDescending(string key)
        {
            return With(order: "-" + key);
        }

        public ParseQuery<T> Limit(int count)
        {
            return With(limit: count);
        }

        public static ParseQuery<T> Or(IEnumerable<ParseQuery<T>> queries)
        {
            var list = queries.ToList();
            if (list.Count == 0 || list.Any(q => q.className != list[0].className))
                throw new ArgumentException("All of the queries in an or query must be on the same class.");
            var or = new JsonArray();
            foreach (var query in list)
                or.Add(query.where.DeepClone());
            return new ParseQuery<T>(list[0].className, new JsonObject { ["$or"] = or }, null, null);
        }

        ParseQuery<T> WithCondition(string key, string op, JsonNode value)
        {
            var query = With();
            var condition = query.where[key] as JsonObject;
            if (condition == null || condition.ContainsKey("__type"))
                query.where[key] = condition = new JsonObject();
            condition[op] = value;
            return query;
        }

        public async Task<IEnumerable<T>> FindAsync()
        {
            string path = ParseObject.Endpoint(className) + "?where=" + Uri.EscapeDataString(where.ToJsonString());
            if (order != null)
                path += "&order=" + Uri.EscapeDataString(order);
            if (limit != null)
                path += "&limit=" + limit.Value;
            JsonObject answer = await ParseClient.RequestAsync(HttpMethod.Get, path, (JsonObject)null);
            var results = new List<T>();
            foreach (JsonObject item in answer["results"].AsArray())
            {
                var obj = ParseObject.Create(className);
                obj.Merge(item);
                // For a ParseQuery<ParseInstallation> this cast throws InvalidCastException,
                // because Create gives a plain ParseObject; the SDK's queries on _Installation
                // return ParseInstallation.
                results.Add((T)obj);
            }
            return results;
        }

        public async Task<T> FirstAsync()
        {
            var first = (await Limit(1).FindAsync()).FirstOrDefault();
            if (first == null)
                throw new ParseException(ParseException.ObjectNotFound, "No results matched the query.");
            return first;
        }
    }
}
