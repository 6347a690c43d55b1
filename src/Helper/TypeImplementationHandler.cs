/*
 * Finds every type in the currently loaded assemblies that matches a predicate and numbers them,
 * giving a two-way mapping between types and uint ids. The two static factories supply the
 * predicate: concrete implementations of a type, or types that carry a custom attribute. Both maps
 * are filled once in the constructor and are not changed afterwards.
 */
using System;

using Lanvivia.Collections.Generic;
using Lanvivia.Linq;

namespace Lanvivia.Helper
{
	public class TypeImplementationHandler
	{
		public readonly Type type;

		private readonly Dictionary<uint, Type> typesById;
		private readonly Dictionary<Type, uint> idsByType;

		/// <summary>
		/// Ids run from 0 in discovery order, assembly by assembly, so an id only means the same
		/// type under the same loaded assemblies in the same order.
		/// </summary>
		private TypeImplementationHandler(Type typeToImplement, Predicate<Type> predicate)
		{
			var classTypes = GetClassTypes(predicate);

			uint id = 0;

			type = typeToImplement;
			typesById = new Dictionary<uint, Type>();
			idsByType = new Dictionary<Type, uint>();

			foreach(var classType in classTypes)
			{
				typesById.Add(id, classType);
				idsByType.Add(classType, id);
				++id;
			}
		}

		private static int CompareTypesByName(Type type1, Type type2)
		{
			var name1 = type1.Name;
			var name2 = type2.Name;

			return name1.CompareTo(name2);
		}

		private static IEnumerable<Type> GetClassTypes(Predicate<Type> predicate)
		{
			var currentDomain = AppDomain.CurrentDomain;
			var assemblies = currentDomain.GetAssemblies();

			var allClassTypes = new List<Type>();

			foreach(var assembly in assemblies)
			{
				var types = assembly.GetTypes();

				foreach(var type in types)
				{
					var hasMatch = predicate(type);

					if (hasMatch)
					{
						allClassTypes.Add(type);
					}
				}
			}

			return allClassTypes;
		}

		public IEnumerable<Type> allTypes
		{
			get
			{
				return typesById.Values;
			}
		}

		public IEnumerable<Type> allTypesSortedByName
		{
			get
			{
				// Sorts a copy by short Name, so id order in the maps is left untouched.
				var allTypes = new List<Type>(this.allTypes);

				allTypes.Sort(CompareTypesByName);

				return allTypes;
			}
		}

		public Type GetType(uint id)
		{
			return typesById[id];
		}

		public uint GetId(Type type)
		{
			return idsByType[type];
		}

		public IEnumerable<Type> FilterTypes(Func<Type,bool> predicate)
		{
			return allTypes.Where(predicate);
		}

		public static TypeImplementationHandler CreateForConcreteImplementations(Type typeToImplement, bool includeGenerics)
		{
			Predicate<Type> predicate = delegate(Type currentType)
			{
				return currentType.IsConcreteImplementation(typeToImplement, includeGenerics);
			};

			return new TypeImplementationHandler(typeToImplement, predicate);
		}

		public static TypeImplementationHandler CreateForCustomAttribute(Type attributeType)
		{
			Predicate<Type> predicate = delegate(Type currentType)
			{
				// inherit is true, so types whose base classes carry the attribute also match.
				var attributes = currentType.GetCustomAttributes(attributeType, true);
				return attributes.Length > 0;
			};

			return new TypeImplementationHandler(attributeType, predicate);
		}
	}
}
