/*
 * Turns arbitrary objects into readable one-line strings by reflecting over their members, creates
 * instances through Activator from a Type or a type name, invokes methods by name, and caches
 * TypeImplementationHandler lookups per type. GetStringForSerialisableData chooses a format from
 * the value's runtime shape: strings are quoted, dictionaries and other enumerables become
 * bracketed lists, and anything else is gathered by CreateParameterValuesByName and then formatted
 * by CreateStringForParameters. GetDebugString only takes that path when serialisableDebugString
 * is set. The two handler caches are static and filled on first request.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

using Lanvivia.Collections.Generic;

namespace Lanvivia.Helper
{
	public static class TypeHelper
	{
		public static bool serialisableDebugString = false;

		/// <summary>
		/// The method is looked up on the runtime type of target, so target must not be null, and
		/// the default binder chooses an overload from the runtime types of arguments. When nothing
		/// matches, InvokeMember throws MissingMethodException, which HierarchyHelper catches to
		/// fall back to another overload. An exception thrown inside the invoked method arrives
		/// wrapped in TargetInvocationException.
		/// </summary>
		public static void InvokeMethod(
			object target,
			string methodName,
			object[] arguments)
		{
			Type type = target.GetType();
			BindingFlags bindingFlags = BindingFlags.InvokeMethod;
			Binder binder = null;

			type.InvokeMember(methodName, bindingFlags, binder, target, arguments);
		}

		/// <summary>
		/// Each entry waits in lastValue and is only written once the next entry arrives, so the
		/// separator goes between entries and never after the last. Entries a→1 then b→2 give "[a:
		/// 1, b: 2]", and an empty dictionary gives "[]".
		/// </summary>
		private static void AppendDictionary(StringBuilder builder, IDictionary dictionary)
		{
			string lastValue = null;

			builder.Append("[");

			foreach (var keyValuePairAsObject in dictionary)
			{
				var keyValuePair = (DictionaryEntry)keyValuePairAsObject;

				if (lastValue != null)
				{
					builder.Append(lastValue);
					builder.Append(", ");
				}

				lastValue = keyValuePair.Key.ToString() + ": " + keyValuePair.Value.ToString();
			}

			if (lastValue != null)
			{
				builder.Append(lastValue);
			}

			builder.Append("]");
		}

		/// <summary>
		/// Uses the same deferred-separator scheme, with null elements printed as "null". Elements
		/// are formatted by ToString only, not recursively, so {1, null, 3} gives "[1, null, 3]".
		/// </summary>
		private static void AppendEnumerable(StringBuilder builder, IEnumerable enumerable)
		{
			string lastValue = null;

			builder.Append("[");

			foreach (var value in enumerable)
			{
				if (lastValue != null)
				{
					builder.Append(lastValue);
					builder.Append(", ");
				}

				lastValue = (value == null ? "null" : value.ToString());
			}

			if (lastValue != null)
			{
				builder.Append(lastValue);
			}

			builder.Append("]");
		}

		/// <summary>
		/// The string test comes first because string is itself IEnumerable and would otherwise be
		/// listed as characters. IDictionary is tested before IEnumerable so that dictionaries keep
		/// their key: value pairs. A null value reaches StringBuilder.Append(object), which appends
		/// nothing, so the result is "name=".
		/// </summary>
		private static void AppendParameterNameAndValue(StringBuilder builder, string parameterName, object value)
		{
			var stringValue = value as string;

			builder.Append(parameterName);
			builder.Append("=");

			if (stringValue == null)
			{
				var dictionary = value as IDictionary;

				if (dictionary == null)
				{
					var enumerable = value as IEnumerable;

					if (enumerable == null)
					{
						builder.Append(value);
					}
					else
					{
						AppendEnumerable(builder, enumerable);
					}
				}
				else
				{
					AppendDictionary(builder, dictionary);
				}
			}
			else
			{
				builder.Append("'" + stringValue + "'");
			}
		}

		/// <summary>
		/// Gives "[Foo: a=1, b='x']", or just "[Foo]" when there are no entries. index starts at
		/// the entry count and drops after each entry, so ", " is written only while entries
		/// remain: with two entries it goes 2→1 and a separator is written, then 1→0 and none is.
		/// </summary>
		private static string CreateStringForParameters(Type type, Dictionary<string,object> parameterValuesByName)
		{
			var builder = new StringBuilder("[");

			var parameterNames = parameterValuesByName.Keys;
			int index = parameterValuesByName.Count;

			var typeName = type.Name;

			builder.Append(typeName);

			if (index > 0)
			{
				builder.Append(": ");

				foreach (string parameterName in parameterNames)
				{
					var value = parameterValuesByName[parameterName];

					AppendParameterNameAndValue(builder, parameterName, value);

					--index;

					if (index > 0)
					{
						builder.Append(", ");
					}
				}
			}

			builder.Append("]");

			return builder.ToString();
		}

		/// <summary>
		/// A getter that throws is recorded as the string "???", which later prints quoted as
		/// '???'. Fields are stored after properties, so a field that shares a name with a property
		/// replaces the property's entry.
		/// </summary>
		private static Dictionary<string,object> CreateParameterValuesByName(
			Type type,
			object data,
			BindingFlags extraBindingFlags)
		{
			var properties = type.GetSerialisableProperties(extraBindingFlags);
			var fields = type.GetSerialisableFields(extraBindingFlags);

			var parameterValuesByName = new Dictionary<string,object>();

			foreach(var property in properties)
			{
				var name = property.Name;
				object value;

				try
				{
					value = property.GetValue(data, null);
				}
				catch
				{
					value = "???";
				}

				parameterValuesByName[name] = value;
			}

			foreach(var field in fields)
			{
				var name = field.Name;
				object value;

				try
				{
					value = field.GetValue(data);
				}
				catch
				{
					value = "???";
				}

				parameterValuesByName[name] = value;
			}

			return parameterValuesByName;
		}

		/// <summary>
		/// value must not be null, since GetType is called before any check. Only values that are
		/// not a string, dictionary or enumerable are broken down into members, so a collection's
		/// own properties never appear.
		/// </summary>
		public static string GetStringForSerialisableData(
			object value,
			BindingFlags extraBindingFlags)
		{
			var type = value.GetType();

			var stringValue = value as string;

			if (stringValue != null)
			{
				return "'" + stringValue + "'";
			}

			var dictionary = value as IDictionary;

			if (dictionary != null)
			{
				var builder = new StringBuilder();
				AppendDictionary(builder, dictionary);
				return builder.ToString();
			}

			var enumerable = value as IEnumerable;

			if (enumerable == null)
			{
				var parameterValuesByName = CreateParameterValuesByName(type, value, extraBindingFlags);
				return CreateStringForParameters(type, parameterValuesByName);
			}

			var enumerableBuilder = new StringBuilder();
			AppendEnumerable(enumerableBuilder, enumerable);
			return enumerableBuilder.ToString();
		}

		public static string GetStringForSerialisableData(object value)
		{
			return GetStringForSerialisableData(value, BindingFlags.Default);
		}

		/// <summary>
		/// Returns "[TypeName]" whenever the flag is off or a debugger is attached.
		/// </summary>
		public static string GetDebugString(object value)
		{
			if (serialisableDebugString && !System.Diagnostics.Debugger.IsAttached)
			{
				return GetStringForSerialisableData(value);
			}

			var type = value.GetType();

			var typeName = type.Name;

			return "[" + typeName + "]";
		}

		public static class BindingFlagConstants
		{
			private const BindingFlags constructor = BindingFlags.InvokeMethod |
													BindingFlags.CreateInstance |
													BindingFlags.Instance;

			public const BindingFlags publicConstructor = constructor | BindingFlags.Public;
			public const BindingFlags nonPublicConstructor = constructor | BindingFlags.NonPublic;
			public const BindingFlags allConstructors = publicConstructor | BindingFlags.NonPublic;
		}

		/// <summary>
		/// A handler scans the loaded assemblies only when it is built, so types from assemblies
		/// loaded after the first request are missing from it.
		/// </summary>
		private static Dictionary<Type, TypeImplementationHandler> concreteTypeImplementationHandlersByType = new Dictionary<Type, TypeImplementationHandler>();

		public static TypeImplementationHandler AcquireConcreteClassHandler(Type typeToImplement)
		{
			TypeImplementationHandler handler;
			var foundHandler = concreteTypeImplementationHandlersByType.TryGetValue(typeToImplement, out handler);

			if (foundHandler)
			{
				return handler;
			}

			handler = TypeImplementationHandler.CreateForConcreteImplementations(typeToImplement, false);
			concreteTypeImplementationHandlersByType.Add(typeToImplement, handler);

			return handler;
		}

		public static TypeImplementationHandler AcquireConcreteClassHandler<TImplement>()
		{
			Type typeToImplement = typeof(TImplement);
			return AcquireConcreteClassHandler(typeToImplement);
		}

		#region NPC Class Creation

		public static TData InvokeConstructor<TData>()
		{
			try
			{
				return Activator.CreateInstance<TData>();
			}
			catch (TargetInvocationException targetInvocationException)
			{
#pragma warning disable CS0168 // The variable 'exception' is declared but never used
				Exception exception = targetInvocationException.InnerException;
#pragma warning restore CS0168 // The variable 'exception' is declared but never used

				throw targetInvocationException;
			}
		}

		/// <summary>
		/// With arguments left null, Activator uses the parameterless constructor. Otherwise it
		/// matches a constructor by the runtime argument types, limited by bindingFlags, which
		/// default to public instance constructors.
		/// </summary>
		public static object InvokeConstructor(Type dataType,
												object[] arguments = null,
												BindingFlags bindingFlags = BindingFlagConstants.publicConstructor)
		{
			try
			{
				Binder binder = null;
				CultureInfo culture = null;
				return Activator.CreateInstance(dataType, bindingFlags, binder, arguments, culture);
			}
			catch (TargetInvocationException targetInvocationException)
			{
#pragma warning disable CS0168 // The variable 'exception' is declared but never used
				Exception exception = targetInvocationException.InnerException;
#pragma warning restore CS0168 // The variable 'exception' is declared but never used

				throw targetInvocationException;
			}
		}

		/// <summary>
		/// Type.GetType returns null for a name it cannot resolve, and Activator then throws
		/// ArgumentNullException.
		/// </summary>
		public static object InvokeConstructor(string classNameWithNamespace)
		{
			Type dataType = Type.GetType(classNameWithNamespace);
			return InvokeConstructor(dataType);
		}

		public static object InvokeConstructor(string classNameWithNamespace, object[] arguments)
		{
			Type dataType = Type.GetType(classNameWithNamespace);
			return InvokeConstructor(dataType, arguments);
		}

		public static TData InvokeConstructor<TData>(string classNameWithNamespace)
		{
			Type dataType = Type.GetType(classNameWithNamespace);
			return (TData)InvokeConstructor(dataType);
		}

		public static TData InvokeConstructor<TData>(string classNameWithNamespace, object[] arguments)
		{
			Type dataType = Type.GetType(classNameWithNamespace);
			return (TData)InvokeConstructor(dataType, arguments);
		}

		public static TData InvokeConstructor<TData>(object[] arguments)
		{
			Type dataType = typeof(TData);
			BindingFlags bindingFlags = BindingFlagConstants.publicConstructor;
			return (TData)InvokeConstructor(dataType, arguments, bindingFlags);
		}

		#endregion NPC Class Creation

		#region Attributes

		private static Dictionary<Type, TypeImplementationHandler> customAttributeTypeImplementationHandlersByType = new Dictionary<Type, TypeImplementationHandler>();

		public static TypeImplementationHandler AcquireCustomAttributeClassHandler(Type customAttributeType)
		{
			TypeImplementationHandler handler;
			var foundHandler = customAttributeTypeImplementationHandlersByType.TryGetValue(customAttributeType, out handler);

			if (foundHandler)
			{
				return handler;
			}

			handler = TypeImplementationHandler.CreateForCustomAttribute(customAttributeType);
			customAttributeTypeImplementationHandlersByType.Add(customAttributeType, handler);

			return handler;
		}

		public static TypeImplementationHandler AcquireCustomAttributeClassHandler<TImplement>()
		{
			Type typeToImplement = typeof(TImplement);
			return AcquireCustomAttributeClassHandler(typeToImplement);
		}
		#endregion Attributes
	}
}
