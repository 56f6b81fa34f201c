// Stand-in for Unity's UnityEngine (JsonUtility): System.Text.Json over the fields Unity serializes (public or [SerializeField]); enums as numbers, Object references as {"instanceID":n} read back as null.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || t.IsEnum || obj is string || SceneFields.ElementType(t) != null || t.IsArray) return "{}";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            object obj = Cloner.New(type);
            ReadInto(obj, Parse(json));
            return obj;
        }

        static JsonElement Parse(string json)
        {
            try
            {
                using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return doc.RootElement.Clone();
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static bool Supported(Type t) =>
            (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)) || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || SceneFields.ElementType(t) != null || SceneFields.IsSerializableClass(t) || IsStruct(t);

        static bool IsStruct(Type t) => t.IsValueType && !t.IsPrimitive && !t.IsEnum && (SceneFields.HasSerializable(t) || t.Namespace == "UnityEngine");

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (var f in SceneFields.Serialized(obj.GetType()))
            {
                if (!Supported(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                else if (t == typeof(float)) w.WriteNumberValue((float)v);
                else w.WriteNumberValue(d);
            }
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", Object.IsNull((Object)v) ? 0 : ((Object)v).GetInstanceID());
                w.WriteEndObject();
            }
            else if (SceneFields.ElementType(t) is Type et)
            {
                w.WriteStartArray();
                if (v != null) foreach (var e in (IList)v) WriteValue(w, et, e, depth);
                w.WriteEndArray();
            }
            else if (depth >= MaxDepth) { w.WriteStartObject(); w.WriteEndObject(); }
            else WriteObject(w, v ?? Cloner.New(t), depth + 1);
        }

        static void ReadInto(object obj, JsonElement e)
        {
            foreach (var f in SceneFields.Serialized(obj.GetType()))
                if (Supported(f.FieldType) && e.TryGetProperty(f.Name, out JsonElement v))
                    f.SetValue(obj, ReadValue(f.FieldType, v, f.GetValue(obj)));
        }

        static object ReadValue(Type t, JsonElement v, object existing)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? "" : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, v.TryGetInt64(out long l) ? l : (long)v.GetDouble());
                return v.ValueKind == JsonValueKind.String && Enum.TryParse(t, v.GetString(), true, out object r) ? r : existing;
            }
            if (t.IsPrimitive)
            {
                double d = v.ValueKind == JsonValueKind.Number ? v.GetDouble()
                    : v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double s) ? s
                    : v.ValueKind == JsonValueKind.True ? 1 : 0;
                if (t == typeof(float)) return (float)d;
                if (t == typeof(double)) return d;
                if (t == typeof(char)) return (char)(long)d;
                if (v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out long n)) return Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
                return Convert.ChangeType((long)d, t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t)) return null;
            if (SceneFields.ElementType(t) is Type et)
            {
                int n = v.ValueKind == JsonValueKind.Array ? v.GetArrayLength() : 0;
                IList list = t.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(t);
                int i = 0;
                if (n > 0)
                    foreach (var item in v.EnumerateArray())
                    {
                        object x = ReadValue(et, item, null);
                        if (t.IsArray) list[i++] = x; else list.Add(x);
                    }
                return list;
            }
            object target = existing ?? Cloner.New(t);
            if (v.ValueKind == JsonValueKind.Object) ReadInto(target, v);
            return target;
        }
    }
}
