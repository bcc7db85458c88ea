// Stand-in for the engine's WWW, WWWForm and JsonUtility (not the engine): real HTTP through one HttpClient
// (which honours http_proxy), and JSON of serialized fields through System.Text.Json.Nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient();
        private volatile bool m_Done;
        private string m_Text = string.Empty;
        private string m_Error;

        public WWW(string url)
            : this(url, null)
        {
        }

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

        public void Dispose()
        {
        }
    }

    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj is null)
            {
                return string.Empty;
            }
            JsonObject json = WriteObject(obj, 0);
            return json.ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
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
            if (!(node is JsonObject obj))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            object result = SerializedFields.NewInstance(type);
            ReadFields(obj, result, 0);
            return result;
        }

        private static Type StopAt(Type t) =>
            typeof(MonoBehaviour).IsAssignableFrom(t) ? typeof(MonoBehaviour)
            : typeof(ScriptableObject).IsAssignableFrom(t) ? typeof(ScriptableObject) : typeof(Object);

        private static JsonObject WriteObject(object obj, int depth)
        {
            var json = new JsonObject();
            foreach (FieldInfo f in SerializedFields.Of(obj.GetType(), StopAt(obj.GetType())))
            {
                json[f.Name] = Write(f.GetValue(obj), f.FieldType, depth + 1);
            }
            return json;
        }

        private static JsonNode Write(object value, Type type, int depth)
        {
            switch (value)
            {
                case Object o:
                    return new JsonObject { ["instanceID"] = Object.IsAlive(o) ? o.GetInstanceID() : 0 };
                case string s:
                    return JsonValue.Create(s);
                case bool b:
                    return JsonValue.Create(b);
                case Enum e:
                    return JsonValue.Create(Convert.ToInt64(e, CultureInfo.InvariantCulture));
                case float f:
                    return JsonValue.Create(f);
                case double d:
                    return JsonValue.Create(d);
                case IList list:
                    var array = new JsonArray();
                    foreach (object item in list)
                    {
                        array.Add(Write(item, SerializedFields.ElementType(type), depth + 1));
                    }
                    return array;
            }
            if (value is not null && type.IsPrimitive)
            {
                return JsonValue.Create(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
            }
            if (value is null)
            {
                if (type == typeof(string))
                {
                    return JsonValue.Create(string.Empty);
                }
                if (type.IsArray || typeof(IList).IsAssignableFrom(type))
                {
                    return new JsonArray();
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    return new JsonObject { ["instanceID"] = 0 };
                }
                if (depth >= MaxDepth)
                {
                    return new JsonObject();
                }
                value = SerializedFields.NewInstance(type);
            }
            return depth >= MaxDepth ? new JsonObject() : WriteObject(value, depth);
        }

        private static void ReadFields(JsonObject json, object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(target.GetType(), StopAt(target.GetType())))
            {
                if (!json.TryGetPropertyValue(f.Name, out JsonNode node))
                {
                    bool found = false;
                    foreach (FormerlySerializedAsAttribute old in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                    {
                        if (json.TryGetPropertyValue(old.oldName, out node))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        continue;
                    }
                }
                if (!typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(target, Read(node, f.FieldType, depth + 1));
                }
            }
        }

        private static object Read(JsonNode node, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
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
                if (kind != JsonValueKind.Number)
                {
                    if (type.IsEnum && kind == JsonValueKind.String && Enum.TryParse(type, node.GetValue<string>(), true, out object named))
                    {
                        return named;
                    }
                    return Activator.CreateInstance(type);
                }
                if (type.IsEnum)
                {
                    return Enum.ToObject(type, (long)node.GetValue<double>());
                }
                if (type == typeof(float) || type == typeof(double))
                {
                    return Convert.ChangeType(node.GetValue<double>(), type, CultureInfo.InvariantCulture);
                }
                return Convert.ChangeType(node.AsValue().TryGetValue(out long whole) ? whole : (long)node.GetValue<double>(), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                var items = node as JsonArray ?? new JsonArray();
                IList list = SerializedFields.NewList(type, items.Count, out bool isArray);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = Read(items[i], SerializedFields.ElementType(type), depth + 1);
                    if (isArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            object result = SerializedFields.NewInstance(type);
            if (node is JsonObject obj && depth < MaxDepth)
            {
                ReadFields(obj, result, depth);
            }
            return result;
        }
    }
}
