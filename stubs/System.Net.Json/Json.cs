// Stands in for the System.Net.Json library, which no package registry serves: only the members
// that Prilelix/Network/Protocol.cs calls. Parsing and writing are handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Net.Json
{
    public abstract class JsonObject
    {
        protected JsonObject(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public abstract object GetValue();

        internal abstract JToken ToToken();
    }

    public class JsonStringValue : JsonObject
    {
        string value;

        public JsonStringValue(string name, string value) : base(name)
        {
            this.value = value;
        }

        public override object GetValue()
        {
            return value;
        }

        internal override JToken ToToken()
        {
            return new JValue(value);
        }
    }

    public class JsonNumericValue : JsonObject
    {
        public JsonNumericValue(string name, double value) : base(name)
        {
            Value = value;
        }

        public double Value { get; private set; }

        public override object GetValue()
        {
            return Value;
        }

        // Whole numbers are written without a fraction ("type":1).
        internal override JToken ToToken()
        {
            return Value == Math.Floor(Value) ? new JValue((long)Value) : new JValue(Value);
        }
    }

    public class JsonBooleanValue : JsonObject
    {
        public JsonBooleanValue(string name, bool? value) : base(name)
        {
            Value = value;
        }

        public bool? Value { get; private set; }

        public override object GetValue()
        {
            return Value;
        }

        internal override JToken ToToken()
        {
            return new JValue((object)Value);
        }
    }

    public class JsonObjectCollection : JsonObject
    {
        List<JsonObject> members = new List<JsonObject>();

        public JsonObjectCollection() : base(null)
        {
        }

        public void Add(JsonObject item)
        {
            members.Add(item);
        }

        public JsonObject this[string name]
        {
            get { return members.Find(m => m.Name == name); }
        }

        public override object GetValue()
        {
            return members;
        }

        internal override JToken ToToken()
        {
            JObject result = new JObject();
            foreach (JsonObject member in members)
                result.Add(member.Name, member.ToToken());
            return result;
        }

        public override string ToString()
        {
            return ToToken().ToString(Formatting.None);
        }
    }

    public class JsonTextParser
    {
        // Gives a JsonObjectCollection for a JSON object of strings, numbers, booleans and nulls.
        public JsonObject Parse(string text)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(text));
            reader.DateParseHandling = DateParseHandling.None;
            JsonObjectCollection result = new JsonObjectCollection();
            foreach (JProperty property in JObject.Load(reader).Properties())
            {
                JToken token = property.Value;
                if (token.Type == JTokenType.Boolean)
                    result.Add(new JsonBooleanValue(property.Name, (bool)token));
                else if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
                    result.Add(new JsonNumericValue(property.Name, (double)token));
                else
                    result.Add(new JsonStringValue(property.Name, (string)token));
            }
            return result;
        }
    }
}
