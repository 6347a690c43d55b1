/*
 * Reads peer-to-peer data back into objects, and leaves the wire format of single values to
 * subclasses through DeserialiseAsUint, DeserialiseAsPrimitive and the byte-reading methods.
 * DeserialiseObjectOfType picks a strategy for each type. Enums arrive as a uint, arrays as a
 * count followed by their elements, and interfaces and abstract classes as a uint type id mapped
 * to a concrete class. IPeerToPeerDeserialisation types are built through a constructor that takes
 * this deserialiser, and anything else is read as a primitive. The reflection methods read the
 * selected fields first and then the properties, one value per member, so the stream must have
 * been written in that same order.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using Lanvivia.Extensions;
using Lanvivia.Helper;
using Lanvivia.Reflection;


namespace Lanvivia.Networking.PeerToPeer
{
    public abstract class BasePeerToPeerDeserialiser : IPeerToPeerDeserialiser
    {
        #region Abstract Methods
        protected abstract uint DeserialiseAsUint();

        protected abstract object DeserialiseAsPrimitive(Type type);
        #endregion

        #region Private Methods - Deserialisation, Alignment And Reordering
        public abstract byte[] DeserialiseBytesWithCount();
        public abstract byte[] DeserialiseSpecifiedNumberOfBytes(int numBytes);

        /// <summary>
        /// Looks for a constructor, public or not, whose single argument is this deserialiser, so
        /// the new object reads its own data from the current stream position. Any exception thrown
        /// while finding or running that constructor is rethrown as an ArgumentException naming the
        /// type.
        /// </summary>
        private object InvokeDeserialisationConstructor(Type type)
        {
            object newObject;
            try
            {
                object[] arguments = new object[] { this };
                newObject = TypeHelper.InvokeConstructor(type, arguments, BindingFlags.CreateInstance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            }
            catch
            {
                throw new ArgumentException("Cannot find deserialiser for type " + type);
            }

            return newObject;
        }

        private object DeserialiseObjectAsEnum(Type enumType)
        {
            // Enum.ToObject maps the index to the enum member with that underlying value. For
            // example, 2 becomes the member whose value is 2, or an unnamed value if none has it.
            uint enumIndex = DeserialiseAsUint();
            return Enum.ToObject(enumType, enumIndex);
        }

        private object DeserialiseObjectAsArray(Type arrayType)
        {
            Type elementType = arrayType.GetElementType();
            // The count is read first, then each element through DeserialiseObjectOfType, so
            // nested arrays and interface elements also work. For example, a count of 3 gives a
            // length-3 array, and a count of 0 gives an empty array.
            uint numElements = DeserialiseAsUint();

            List<object> elements = new List<object>();
            for (uint ctr = 0; ctr < numElements; ++ctr)
            {
                var deserialisedObject = DeserialiseObjectOfType(elementType);
                elements.Add(deserialisedObject);
            }

            // Array.CreateInstance gives an array of the runtime element type rather than
            // object[], so the result can be assigned to a field of that array type.
            Array newArray = Array.CreateInstance(elementType, elements.Count);
            for (int ctr = 0; ctr < elements.Count; ++ctr)
            {
                newArray.SetValue(elements[ctr], ctr);
            }

            return newArray;
        }

        private object DeserialiseObjectAsInterface(Type interfaceType)
        {
            // The type id is read before anything else. The handler then maps it to the concrete
            // class registered for this interface, and that class is built through its
            // deserialisation constructor.
            uint typeId = DeserialiseAsUint();
            TypeImplementationHandler handler = TypeHelper.AcquireConcreteClassHandler(interfaceType);
            Type implementationType = handler.GetType(typeId);

            return InvokeDeserialisationConstructor(implementationType);
        }
        #endregion
        #region Private Methods - Object Reflection
        private void Deserialise(object objectToDeserialise, IEnumerable<FieldInfo> fields)
        {
            // Members are read in the order the query enumerated them.
            foreach (FieldInfo field in fields)
            {
                Type fieldType = field.FieldType;
                var deserialisedObject = DeserialiseObjectOfType(fieldType);

                field.SetValue(objectToDeserialise, deserialisedObject);
            }

            return;
        }

        private void Deserialise(object objectToDeserialise, IEnumerable<PropertyInfo> properties)
        {
            foreach (PropertyInfo property in properties)
            {
                Type propertyType = property.PropertyType;
                var deserialisedObject = DeserialiseObjectOfType(propertyType);

                // Passing null as the index reads into a non-indexed property.
                property.SetValue(objectToDeserialise, deserialisedObject, null);
            }

            return;
        }
        #endregion

        #region IPeerToPeerDeserialiser Implementation
        #region Primitives
        public void Deserialise<TPrimitive>(out TPrimitive primitiveToDeserialise)
        {
            Type primitiveType = typeof(TPrimitive);
            // Enums skip DeserialiseAsPrimitive and are read as a uint index. For other types, the
            // cast throws InvalidCastException if the subclass returns a different type.
            if (primitiveType.IsEnum)
            {
                uint enumIndex = DeserialiseAsUint();
                primitiveToDeserialise = (TPrimitive)Enum.ToObject(primitiveType, enumIndex);
            }
            else
            {
                var deserialisedObject = DeserialiseAsPrimitive(primitiveType);
                primitiveToDeserialise = (TPrimitive)deserialisedObject;
            }

            return;
        }

        public TPrimitive Deserialise<TPrimitive>()
        {
            TPrimitive primitive;
            Deserialise(out primitive);
            return primitive;
        }

        public void Deserialise<TPrimitive>(out TPrimitive[] arrayToDeserialise)
        {
            uint numElements = Deserialise<uint>();
            List<TPrimitive> elements = new List<TPrimitive>();

            for (uint ctr = 0; ctr < numElements; ++ctr)
            {
                TPrimitive element;
                // Each element is read like a single value, so an enum element type is read as a
                // uint index.
                Deserialise(out element);
                elements.Add(element);
            }

            arrayToDeserialise = elements.ToArray();

            return;
        }
        #endregion
        #region Interfaces
        public void DeserialiseInterface<TInterface>(out TInterface interfaceToDeserialise) where TInterface : IPeerToPeerDeserialisation
        {
            Type interfaceType = typeof(TInterface);

            // Only interfaces and abstract types carry a type id. A concrete type throws
            // InvalidOperationException here.
            if (interfaceType.IsInterface || interfaceType.IsAbstract)
            {
                var deserialisedObject = DeserialiseObjectAsInterface(interfaceType);

                interfaceToDeserialise = (TInterface)deserialisedObject;
            }
            else
            {
                throw new InvalidOperationException("Cannot be called on a concrete type " + interfaceType);
            }

            return;
        }

        public TInterface DeserialiseInterface<TInterface>() where TInterface : IPeerToPeerDeserialisation
        {
            TInterface serialisableInterface;
            DeserialiseInterface(out serialisableInterface);
            return serialisableInterface;
        }

        public void DeserialiseInterface<TInterface>(out TInterface[] arrayToDeserialise)
            where TInterface : IPeerToPeerDeserialisation
        {
            uint numElements = Deserialise<uint>();
            List<TInterface> elements = new List<TInterface>();

            for (uint ctr = 0; ctr < numElements; ++ctr)
            {
                TInterface element;
                // Each element carries its own type id, so one array can hold different
                // implementations.
                DeserialiseInterface(out element);
                elements.Add(element);
            }

            arrayToDeserialise = elements.ToArray();

            return;
        }
        #endregion
        #region Object Reflection
        /// <summary>
        /// The checks run in order. An abstract class that implements IPeerToPeerDeserialisation
        /// takes the type-id branch, not the constructor branch. Only types that match no earlier
        /// check fall through to DeserialiseAsPrimitive.
        /// </summary>
        public object DeserialiseObjectOfType(Type serialisationType)
        {
            // Deserialise an enumerator.
            if (serialisationType.IsEnum)
            {
                return DeserialiseObjectAsEnum(serialisationType);
            }

            // Deserialise an array.
            if (serialisationType.IsArray)
            {
                return DeserialiseObjectAsArray(serialisationType);
            }

            // Deserialise the concrete implementation of the interface or abstract class
            if (serialisationType.IsInterface || serialisationType.IsAbstract)
            {
                return DeserialiseObjectAsInterface(serialisationType);
            }

            bool implementsPeerToPeerDeserialisation = serialisationType.ImplementsInterface<IPeerToPeerDeserialisation>();
            if (implementsPeerToPeerDeserialisation)
            {
                // Construct an object through its deserialisation constructor
                return InvokeDeserialisationConstructor(serialisationType);
            }

            // Otherwise, assume we are directly deserialising a primitive
            return DeserialiseAsPrimitive(serialisationType);
        }

        public void DeserialiseObjectAttributes<TAttribute>(object objectToDeserialise, BindingFlags bindingFlags)
            where TAttribute : Attribute
        {
            // Uses the runtime type, not TObject, so members that a subclass marks with TAttribute
            // are included.
            Type objectType = objectToDeserialise.GetType();
            IReflectionTypeQuery query = AttributeBindingTypeQuery.Create<TAttribute>(objectType, bindingFlags);
            IReflectionTypeResult result = query.GetReflectionTypeResult();
            IEnumerable<FieldInfo> fields = result.fields;
            IEnumerable<PropertyInfo> properties = result.properties;

            // Fields are read before properties, and the writer must keep the same order.
            Deserialise(objectToDeserialise, fields);
            Deserialise(objectToDeserialise, properties);

            return;
        }

        public void DeserialiseObjectSerialisableAttributes<TObject>(TObject objectToDeserialise)
            where TObject : IPeerToPeerDeserialisation
        {
            Type objectType = objectToDeserialise.GetType();
            // SerialisableTypeQuery chooses the members to read, and fields are read before
            // properties.
            IReflectionTypeQuery query = new SerialisableTypeQuery(objectType);
            IReflectionTypeResult result = query.GetReflectionTypeResult();
            IEnumerable<FieldInfo> fields = result.fields;
            IEnumerable<PropertyInfo> properties = result.properties;

            Deserialise(objectToDeserialise, fields);
            Deserialise(objectToDeserialise, properties);

            return;
        }
        #endregion
        #endregion
    }
}
