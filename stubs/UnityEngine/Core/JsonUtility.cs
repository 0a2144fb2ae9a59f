// Stand-in for Unity's JsonUtility, handed on to Newtonsoft.Json with Unity's rules: public and [SerializeField]
// fields of [Serializable] classes (no properties, no dictionaries), lists, arrays, nested objects; objects are
// made with their parameterless constructor, or without a constructor where they have none; null lists, arrays, strings and nested objects are written as empty ones;
// malformed JSON throws ArgumentException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			FloatParseHandling = FloatParseHandling.Double,
			Culture = System.Globalization.CultureInfo.InvariantCulture,
		};

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			var target = Create(type);
			Populate(json, target);
			return target;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			Populate(json, objectToOverwrite);
		}

		/// <summary>Malformed JSON throws ArgumentException, as the engine's parser does.</summary>
		static void Populate(string json, object target)
		{
			try { JsonConvert.PopulateObject(json, target, settings); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		static object Create(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		static bool Supported(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			// Fields that hold engine objects are left out of the JSON here, unlike Unity, which
			// writes them as an instance id.
			if (typeof(Object).IsAssignableFrom(t)) return false;
			if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine";
		}
		static bool Element(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Supported(t);

		class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var fields = new List<MemberInfo>();
				for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
					fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => Object.UnitySerialized(f) && Supported(f.FieldType)));
				return fields;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				var type = ((FieldInfo)member).FieldType;
				if (type == typeof(string)) p.ValueProvider = new EmptyWhenNull(p.ValueProvider, () => "");
				else if (type.IsArray) p.ValueProvider = new EmptyWhenNull(p.ValueProvider, () => Array.CreateInstance(type.GetElementType(), 0));
				else if (!type.IsValueType) p.ValueProvider = new EmptyWhenNull(p.ValueProvider, () => type.IsGenericType ? Activator.CreateInstance(type) : Create(type));
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				if (!objectType.IsValueType) c.DefaultCreator = () => Create(objectType);
				c.MemberSerialization = MemberSerialization.Fields;
				return c;
			}
		}

		class EmptyWhenNull : IValueProvider
		{
			readonly IValueProvider inner; readonly Func<object> empty;
			public EmptyWhenNull(IValueProvider inner, Func<object> empty) { this.inner = inner; this.empty = empty; }
			public object GetValue(object target) => inner.GetValue(target) ?? empty();
			public void SetValue(object target, object value) => inner.SetValue(target, value);
		}
	}
}
