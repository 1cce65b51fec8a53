// Stand-in for the engine's JsonUtility: field-based JSON done by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

#pragma warning disable SYSLIB0050 // the serialization flags are read, not used for formatter serialization
namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            Formatting = Formatting.None,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            // Never fill a field's current value: NotNull would hand over a fresh empty one.
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        /// <summary>
        /// The engine's serializer rules: public or [SerializeField] instance fields (never
        /// properties) of serializable types; a null string, list or object is written empty rather
        /// than as null.
        /// </summary>
        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var members = new List<MemberInfo>();
                // Base class fields come first.
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    int at = 0;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                            members.Insert(at++, f);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.Ignored = false;
                if (!p.PropertyType.IsValueType)
                    p.ValueProvider = new NotNull(p.ValueProvider, p.PropertyType);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                JsonObjectContract c = base.CreateObjectContract(type);
                // As the engine does: a parameterless constructor runs if there is one; otherwise
                // no constructor (and no field initializer) runs at all.
                if (!type.IsValueType && !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null)
                {
                    c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type);
                    c.DefaultCreatorNonPublic = false;
                }
                return c;
            }

            static bool Serializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
                if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
                if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Element(t.GetGenericArguments()[0]);
                // Only types marked [Serializable] (a flag in the type's metadata).
                return (t.Attributes & TypeAttributes.Serializable) != 0;
            }

            // Lists and arrays of lists or arrays are not serialized.
            static bool Element(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(t);
        }

        class NotNull : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            public NotNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

            public object GetValue(object target) => inner.GetValue(target) ?? Empty();

            public void SetValue(object target, object value) => inner.SetValue(target, value);

            object Empty()
            {
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (type.IsGenericType) return Activator.CreateInstance(type);
                return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }
}
