using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PrileDor.Component.Restapi.BasicManage
{
    /// <summary>
    /// Dynamic view of JSON text: members and indexes give nested objects and arrays as DynamicJson,
    /// plain values as CLR values (numbers as double, strings, booleans, null).
    /// </summary>
    public class DynamicJson : DynamicObject, IEnumerable
    {
        private readonly JToken token;

        private DynamicJson(JToken token)
        {
            this.token = token;
        }

        public static dynamic Parse(string json)
        {
            return ToValue(JToken.Parse(json));
        }

        private static object ToValue(JToken item)
        {
            switch (item.Type)
            {
                case JTokenType.Object:
                case JTokenType.Array:
                    return new DynamicJson(item);
                case JTokenType.Integer:
                case JTokenType.Float:
                    return item.Value<double>();
                case JTokenType.Boolean:
                    return item.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return item.ToString();
            }
        }

        public bool IsDefined(string name)
        {
            return token is JObject obj && obj.ContainsKey(name);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;
            if (!IsDefined(binder.Name)) return false;
            result = ToValue(token[binder.Name]);
            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            var index = indexes[0];
            // An array takes its index as a number, also when it is given as text ("0").
            result = ToValue(token is JArray ? token[Convert.ToInt32(index)] : token[index]);
            return true;
        }

        /// <summary>
        /// A cast gives the JSON text as string, this object as one of its own types, or the JSON
        /// read into any other type, such as an array of a model class.
        /// </summary>
        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            result = binder.Type == typeof(string) ? ToString()
                : binder.Type.IsInstanceOfType(this) ? this : token.ToObject(binder.Type);
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            if (token is JObject obj)
                return obj.Properties().Select(p => new KeyValuePair<string, object>(p.Name, ToValue(p.Value))).GetEnumerator();
            return token.Children().Select(ToValue).GetEnumerator();
        }

        public override string ToString()
        {
            return token.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
