// Stand-in for Prime31's Json: real JSON handed on to System.Text.Json. decode gives JsonObject, JsonArray,
// string, double, bool or null (null also for text that is not JSON); decode<T> maps that onto T (default
// when it does not fit); encode writes dictionaries, lists, arrays, primitives and objects' public fields.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Prime31
{
    public static class Json
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly JsonDocumentOptions s_Read = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        static readonly JsonWriterOptions s_Write = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static object decode(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, s_Read)) return FromElement(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        public static object jsonDecode(string json) { return decode(json); }

        public static T decode<T>(string json)
        {
            try { return (T)To(decode(json), typeof(T)); }
            catch (System.Exception) { return default(T); }
        }

        public static string encode(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, s_Write))
                    Write(w, obj, new HashSet<object>(ReferenceEqualityComparer.Instance));
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static string jsonEncode(object obj) { return encode(obj); }

        // ------------------------------------------------------------------ reading
        static object FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject o = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = FromElement(p.Value);
                    return o;
                case JsonValueKind.Array:
                    JsonArray a = new JsonArray();
                    foreach (JsonElement item in e.EnumerateArray()) a.Add(FromElement(item));
                    return a;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetDouble(out double d) ? d : double.Parse(e.GetRawText(), Inv);
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary> Maps a decoded value onto type t; throws when it does not fit. </summary>
        static object To(object v, System.Type t)
        {
            System.Type under = System.Nullable.GetUnderlyingType(t);
            if (v == null) return t.IsValueType && under == null ? System.Activator.CreateInstance(t) : null;
            if (under != null) t = under;
            if (t.IsInstanceOfType(v)) return v;
            if (t == typeof(string))
                return v is double d ? d.ToString("R", Inv) : v is bool b ? (b ? "true" : "false") : v.ToString();
            if (t.IsEnum)
                return v is string s ? System.Enum.Parse(t, s, true) : System.Enum.ToObject(t, System.Convert.ToInt64(v, Inv));
            if (t.IsPrimitive || t == typeof(decimal) || t == typeof(System.DateTime))
                return System.Convert.ChangeType(v, t, Inv);
            if (t.IsArray && v is IList items)
            {
                System.Type et = t.GetElementType();
                System.Array arr = System.Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(To(items[i], et), i);
                return arr;
            }
            if (v is IDictionary<string, object> src && (typeof(IDictionary).IsAssignableFrom(t) || t.IsInterface && Generic(t, typeof(IDictionary<,>)) != null))
            {
                System.Type[] kv = Generic(t, typeof(IDictionary<,>))?.GetGenericArguments() ?? new[] { typeof(object), typeof(object) };
                IDictionary dst = (IDictionary)System.Activator.CreateInstance(t.IsInterface ? typeof(Dictionary<,>).MakeGenericType(kv) : t, true);
                foreach (KeyValuePair<string, object> p in src) dst[To(p.Key, kv[0])] = To(p.Value, kv[1]);
                return dst;
            }
            if (v is IList list)
            {
                System.Type et = t.IsInterface ? Generic(t, typeof(IEnumerable<>))?.GetGenericArguments()[0]
                    : typeof(IList).IsAssignableFrom(t) ? Generic(t, typeof(IList<>))?.GetGenericArguments()[0] ?? typeof(object) : null;
                if (et != null)
                {
                    IList dst = (IList)System.Activator.CreateInstance(t.IsInterface ? typeof(List<>).MakeGenericType(et) : t, true);
                    foreach (object item in list) dst.Add(To(item, et));
                    return dst;
                }
            }
            if (v is IDictionary<string, object> fields && !t.IsAbstract && !t.IsInterface)
            {
                object obj = System.Activator.CreateInstance(t, true);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (!f.IsInitOnly && fields.TryGetValue(f.Name, out object fv)) f.SetValue(obj, To(fv, f.FieldType));
                return obj;
            }
            throw new System.InvalidCastException("JSON " + v.GetType().Name + " does not fit " + t.Name);
        }

        /// <summary> The closed form of the generic interface def that t is or implements, or null. </summary>
        static System.Type Generic(System.Type t, System.Type def)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == def) return t;
            foreach (System.Type i in t.GetInterfaces()) if (i.IsGenericType && i.GetGenericTypeDefinition() == def) return i;
            return null;
        }

        // ------------------------------------------------------------------ writing
        static void Write(Utf8JsonWriter w, object v, HashSet<object> open)
        {
            if (v == null || (v is UnityEngine.Object uo && !uo)) { w.WriteNullValue(); return; }
            switch (v)
            {
                case string s: w.WriteStringValue(s); return;
                case char c: w.WriteStringValue(c.ToString()); return;
                case bool b: w.WriteBooleanValue(b); return;
                case double d: WriteReal(w, d, d.ToString("R", Inv)); return;
                case float f: WriteReal(w, f, f.ToString("R", Inv)); return;
                case decimal m: w.WriteNumberValue(m); return;
                case ulong ul: w.WriteNumberValue(ul); return;
                case System.Enum e: w.WriteNumberValue(System.Convert.ToInt64(e, Inv)); return;
                case System.DateTime dt: w.WriteStringValue(dt.ToString("o", Inv)); return;
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
                    w.WriteNumberValue(System.Convert.ToInt64(v, Inv)); return;
            }
            if (!open.Add(v)) { w.WriteNullValue(); return; }     // a loop back into an object being written
            try
            {
                if (v is IDictionary dict)
                {
                    w.WriteStartObject();
                    foreach (DictionaryEntry p in dict) { w.WritePropertyName(System.Convert.ToString(p.Key, Inv)); Write(w, p.Value, open); }
                    w.WriteEndObject();
                }
                else if (v is IEnumerable list)
                {
                    w.WriteStartArray();
                    foreach (object item in list) Write(w, item, open);
                    w.WriteEndArray();
                }
                else
                {
                    w.WriteStartObject();
                    foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), open); }
                    w.WriteEndObject();
                }
            }
            finally { open.Remove(v); }
        }

        static void WriteReal(Utf8JsonWriter w, double value, string text)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) w.WriteNullValue(); else w.WriteRawValue(text);
        }
    }
}
