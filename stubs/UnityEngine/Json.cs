// Stand-in of Unity's JsonUtility, handed on to Newtonsoft.Json with Unity's serialization rules: public
// fields and [SerializeField] non-public fields (base classes first, in declaration order), never properties,
// nested custom types only when [Serializable], ISerializationCallbackReceiver honoured. The same rules
// serve Instantiate (which copies serialized fields) and AddComponent (which fills null serialized fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            if (obj is Object && !(obj is MonoBehaviour))
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            if (!UnitySerialization.IsObjectType(obj.GetType()))
            {
                return "{}";
            }
            var builder = new StringBuilder();
            using (var writer = new JsonTextWriter(new StringWriter(builder)))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                UnitySerialization.Serializer.Serialize(writer, obj);
            }
            return builder.ToString();
        }

        public static T FromJson<T>(string json)
        {
            var result = FromJson(json, typeof(T));
            return result == null ? default : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            }
            return Read(json, reader => UnitySerialization.Serializer.Deserialize(reader, type));
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            Read(json, reader =>
            {
                UnitySerialization.Serializer.Populate(reader, objectToOverwrite);
                return null;
            });
        }

        private static object Read(string json, Func<JsonReader, object> read)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }
                    var result = read(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            throw new ArgumentException("JSON parse error: The document root must not follow by other values.");
                        }
                    }
                    return result;
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            catch (InvalidCastException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }

    internal static class UnitySerialization
    {
        /// <summary>
        /// Default filling of nested [Serializable] objects stops at seven levels here, while
        /// Unity's serialization depth limit is ten.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        [ThreadStatic] private static int s_WriteDepth;

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            FloatFormatHandling = FloatFormatHandling.Symbol,
            TypeNameHandling = TypeNameHandling.None,
        });

        // A type written as an object of fields (the root of ToJson/FromJson, or a nested [Serializable] type).
        internal static bool IsObjectType(Type type)
        {
            return !type.IsPrimitive && !type.IsEnum && !type.IsArray && !type.IsPointer && type != typeof(string)
                && type != typeof(decimal) && !IsList(type) && !typeof(Delegate).IsAssignableFrom(type)
                && !type.IsInterface && !type.ContainsGenericParameters;
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            return IsList(type) ? type.GetGenericArguments()[0] : null;
        }

        private static bool IsSystemType(Type type)
        {
            return type.Assembly == typeof(object).Assembly || (type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        // Unity's rule for a field's type: primitives, strings, enums, engine object references, [Serializable]
        // custom classes and structs, and one-dimensional arrays / List<T> of those.
        internal static bool IsSerializableType(Type type, bool allowCollection = true)
        {
            if (type.IsPrimitive)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (type == typeof(string) || type.IsEnum || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            var element = ElementType(type);
            if (element != null || type.IsArray)
            {
                return allowCollection && element != null && IsSerializableType(element, false);
            }
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters || IsSystemType(type)
                || typeof(Delegate).IsAssignableFrom(type) || type.IsPointer)
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializeReference(FieldInfo field)
        {
            return field.IsDefined(typeof(SerializeReference), true);
        }

        // The serialized fields of a type, base classes first, each in declaration order.
        internal static FieldInfo[] GetSerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var cached))
                {
                    return cached;
                }
            }
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var fields = new List<FieldInfo>();
            var names = new HashSet<string>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(flags))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized || names.Contains(field.Name))
                    {
                        continue;
                    }
                    bool reference = IsSerializeReference(field);
                    if (!field.IsPublic && !reference && !field.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    bool ok = reference
                        ? !field.FieldType.IsValueType && !typeof(Object).IsAssignableFrom(field.FieldType)
                        : IsSerializableType(field.FieldType);
                    if (ok)
                    {
                        names.Add(field.Name);
                        fields.Add(field);
                    }
                }
            }
            var result = fields.ToArray();
            lock (s_Fields)
            {
                s_Fields[type] = result;
            }
            return result;
        }

        // Engine object references are not written by this stand-in's JsonUtility.
        private static bool IsEngineReference(Type type)
        {
            var element = ElementType(type) ?? type;
            return typeof(Object).IsAssignableFrom(element);
        }

        internal static object CreateInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
        }

        // The value Unity gives a null serialized field: "" for strings, an empty array or list, a new
        // instance of a [Serializable] class. SerializeReference fields and engine references stay null.
        private static object DefaultFor(FieldInfo field, int depth)
        {
            var type = field.FieldType;
            if (IsSerializeReference(field) || typeof(Object).IsAssignableFrom(type) || type.IsValueType)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (IsList(type))
            {
                return Activator.CreateInstance(type);
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            var instance = CreateInstance(type);
            FillDefaults(instance, depth + 1);
            return instance;
        }

        private static void FillDefaults(object target, int depth)
        {
            foreach (var field in GetSerializedFields(target.GetType()))
            {
                if (field.GetValue(target) == null)
                {
                    var value = DefaultFor(field, depth);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        internal static void FillSerializedDefaults(object target)
        {
            try
            {
                FillDefaults(target, 0);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Instantiate: serialized fields are copied, references into the cloned hierarchy point at the copies,
        // nested serializable data is copied deeply; the other fields keep what the constructor gave them.
        internal static void CopySerializedFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            foreach (var field in GetSerializedFields(source.GetType()))
            {
                try
                {
                    field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object reference:
                    return map.TryGetValue(reference, out var copy) ? copy : reference;
                case string _:
                    return value;
            }
            var type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            var element = ElementType(type);
            if (element != null && (typeof(Object).IsAssignableFrom(element) || element.IsPrimitive || element.IsEnum || element == typeof(string)))
            {
                var source = (IList)value;
                IList result = type.IsArray ? Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < source.Count; i++)
                {
                    var item = source[i] is Object o && map.TryGetValue(o, out var mapped) ? mapped : source[i];
                    if (type.IsArray)
                    {
                        result[i] = item;
                    }
                    else
                    {
                        result.Add(item);
                    }
                }
                return result;
            }
            try
            {
                // Other nested data goes through Newtonsoft JSON with these contracts, which leave
                // out engine references, so an engine reference inside it is not carried over and
                // the copy holds what its constructor gave, unlike Unity's Instantiate, which
                // keeps or remaps such references.
                return JToken.FromObject(value, Serializer).ToObject(type, Serializer);
            }
            catch (Exception)
            {
                // When the round trip throws, the clone shares the source's object instead of
                // holding a copy, unlike Unity's Instantiate.
                return value;
            }
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                if (IsObjectType(objectType) && Nullable.GetUnderlyingType(objectType) == null)
                {
                    return CreateObjectContract(objectType);
                }
                return base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                contract.OverrideCreator = null;
                contract.CreatorParameters.Clear();
                contract.DefaultCreator = () => CreateInstance(objectType);
                contract.DefaultCreatorNonPublic = false;
                contract.OnSerializingCallbacks.Add((o, context) => s_WriteDepth++);
                contract.OnSerializedCallbacks.Add((o, context) => s_WriteDepth--);
                contract.OnDeserializedCallbacks.Add((o, context) => FillDefaults(o, MaxDepth));
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                foreach (var field in GetSerializedFields(type))
                {
                    // Unity writes such a field as an object holding the referenced instance's ID;
                    // here it is left out of the JSON, so FromJsonOverwrite keeps the field's
                    // current value.
                    if (!IsSerializeReference(field) && IsEngineReference(field.FieldType))
                    {
                        continue;
                    }
                    var property = CreateProperty(field, memberSerialization);
                    property.PropertyName = field.Name;
                    property.UnderlyingName = field.Name;
                    property.PropertyType = field.FieldType;
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    property.HasMemberAttribute = true;
                    property.ValueProvider = new FieldValueProvider(field);
                    if (IsSerializeReference(field))
                    {
                        // Newtonsoft writes a $type name where the value's type differs from the
                        // field's, a layout Unity's JsonUtility does not use, so such JSON does
                        // not carry over between the two.
                        property.TypeNameHandling = TypeNameHandling.Auto;
                    }
                    properties.Add(property);
                }
                return properties;
            }
        }

        // Reads a field as Unity writes it: a null string, list or [Serializable] object is written as empty.
        private sealed class FieldValueProvider : IValueProvider
        {
            private readonly FieldInfo m_Field;

            public FieldValueProvider(FieldInfo field)
            {
                m_Field = field;
            }

            public object GetValue(object target)
            {
                return m_Field.GetValue(target) ?? DefaultFor(m_Field, s_WriteDepth);
            }

            public void SetValue(object target, object value)
            {
                m_Field.SetValue(target, value);
            }
        }
    }
}
