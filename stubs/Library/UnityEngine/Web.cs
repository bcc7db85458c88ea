// Stand-in for the engine's WWW, WWWForm and JsonUtility (not the engine): real HTTP through one HttpClient
// (which honours http_proxy), and JSON of serialized fields through System.Text.Json.Nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Sends only URL-encoded text fields; Unity's WWWForm also has AddBinaryData, which switches
    /// the form to multipart data, and headers and data properties that this stub leaves out.
    /// </summary>
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Exposes only url, isDone, text, error and keepWaiting; Unity's WWW also gives bytes,
    /// progress, responseHeaders and other results.
    /// </summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient();
        private volatile bool m_Done;
        private string m_Text = string.Empty;
        private string m_Error;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpContent content = form is null ? null : new FormUrlEncodedContent(form.m_Fields);
            Task.Run(() => Send(content));
        }

        private async Task Send(HttpContent content)
        {
            try
            {
                using HttpResponseMessage response = content is null
                    ? await s_Client.GetAsync(url).ConfigureAwait(false)
                    : await s_Client.PostAsync(url, content).ConfigureAwait(false);
                m_Text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        public string url { get; }
        public bool isDone => m_Done;
        public string text => m_Done ? m_Text : string.Empty;
        public string error => m_Done ? m_Error : null;
        public override bool keepWaiting => !m_Done;

        public void Dispose() { }
    }

    // Serializes public and [SerializeField] instance fields (not properties): numbers, bools, strings, enums as ints,
    // nested [Serializable] classes, arrays and List<T>. Object references are written as {"instanceID":n} and not read back.
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) => obj is null ? string.Empty
            : WriteObject(obj, 0).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default;
            }
            if (typeof(Object).IsAssignableFrom(typeof(T)))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + "'.");
            }
            JsonNode node;
            try
            {
                node = JsonNode.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            return node is JsonObject obj ? (T)Read(obj, typeof(T), 0) : throw new ArgumentException("JSON must represent an object type.");
        }

        private static Type StopAt(Type t) =>
            typeof(MonoBehaviour).IsAssignableFrom(t) ? typeof(MonoBehaviour) : typeof(ScriptableObject).IsAssignableFrom(t) ? typeof(ScriptableObject) : typeof(Object);

        private static JsonObject WriteObject(object obj, int depth)
        {
            var json = new JsonObject();
            if (depth < MaxDepth)
            {
                foreach (FieldInfo f in SerializedFields.Of(obj.GetType(), StopAt(obj.GetType())))
                {
                    json[f.Name] = Write(f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            return json;
        }

        private static JsonNode Write(object value, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return new JsonObject { ["instanceID"] = value is Object o && Object.IsAlive(o) ? o.GetInstanceID() : 0 };
            }
            switch (value)
            {
                case null when type == typeof(string):
                    return JsonValue.Create(string.Empty);
                case null when type.IsArray || typeof(IList).IsAssignableFrom(type):
                    return new JsonArray();
                case null:
                    return WriteObject(SerializedFields.NewInstance(type), depth);
                case string s:
                    return JsonValue.Create(s);
                case bool b:
                    return JsonValue.Create(b);
                case float f:
                    return JsonValue.Create(f);
                case double d:
                    return JsonValue.Create(d);
                case Enum e:
                    return JsonValue.Create(Convert.ToInt64(e, CultureInfo.InvariantCulture));
                case IList list:
                    var array = new JsonArray();
                    foreach (object item in list)
                    {
                        array.Add(Write(item, SerializedFields.ElementType(type), depth + 1));
                    }
                    return array;
            }
            return type.IsPrimitive ? JsonValue.Create(Convert.ToDecimal(value, CultureInfo.InvariantCulture)) : WriteObject(value, depth);
        }

        // Missing keys keep the defaults; unreadable values read as the type's default.
        private static object Read(JsonNode node, Type type, int depth)
        {
            JsonValueKind kind = node is null ? JsonValueKind.Null : node.GetValueKind();
            if (type == typeof(string))
            {
                return kind == JsonValueKind.String ? node.GetValue<string>() : kind == JsonValueKind.Null ? string.Empty : node.ToJsonString();
            }
            if (type == typeof(bool))
            {
                return kind == JsonValueKind.True || (kind == JsonValueKind.Number && node.GetValue<double>() != 0);
            }
            if (type.IsEnum || type.IsPrimitive)
            {
                double number = kind == JsonValueKind.Number ? node.GetValue<double>() : 0;
                return type.IsEnum ? Enum.ToObject(type, (long)number)
                    : Convert.ChangeType(type == typeof(float) || type == typeof(double) ? number : Math.Truncate(number), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                var items = new List<object>();
                foreach (JsonNode item in node as JsonArray ?? new JsonArray())
                {
                    items.Add(Read(item, SerializedFields.ElementType(type), depth + 1));
                }
                return SerializedFields.NewList(type, items);
            }
            object result = SerializedFields.NewInstance(type);
            if (node is JsonObject obj && depth < MaxDepth)
            {
                foreach (FieldInfo f in SerializedFields.Of(type, StopAt(type)))
                {
                    if (obj.TryGetPropertyValue(f.Name, out JsonNode value) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(result, Read(value, f.FieldType, depth + 1));
                    }
                }
            }
            return result;
        }
    }
}
