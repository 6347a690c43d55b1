/*
 * Writes values to a peer-to-peer stream by choosing a path from each value's type, and leaves the
 * actual encoding of uints, primitives and byte buffers to a derived class. Enums become uints.
 * Arrays become a count followed by each element. A value whose declared type is an interface or
 * abstract class is prefixed with an id for its concrete type, looked up through TypeHelper's
 * handler for the declared type. Objects implementing IPeerToPeerSerialisation write themselves by
 * calling back into this serialiser, and the reflection entry points send every field and property
 * through SerialiseObjectOfType, so nested members recurse through the same dispatch. The sequence
 * of writes is the wire format, so a reader must consume values in exactly the same order.
 */
using System;
using System.Reflection;
using Lanvivia.Collections.Generic;
using Lanvivia.Helper;
using Lanvivia.Networking.PeerToPeer.Serialisation;
using Lanvivia.Reflection;

namespace Lanvivia.Networking.PeerToPeer {
    public abstract class BasePeerToPeerSerialiser : IPeerToPeerSerialiser {

        /// <summary>
        /// Convert.ToUInt32 yields the enum's underlying value as a uint, throwing
        /// OverflowException if that value is negative or above uint.MaxValue; the call then binds
        /// to the uint overload, which the derived class implements.
        /// </summary>
        void SerialiseObjectAsEnum(object enumToSerialise) {
            var enumValue = Convert.ToUInt32(enumToSerialise);
            Serialise(enumValue);
        }

        /// <summary>
        /// Writes the element count as a uint before the elements, then sends each element through
        /// SerialiseObjectOfType with the declared element type, so arrays of arrays recurse; for
        /// example an int[] {4, 5} writes uint 2, then 4 and 5 through SerialiseAsPrimitiveType.
        /// </summary>
        void SerialiseObjectAsArray(Type arrayType, object arrayToSerialise) {
            var array = (Array)arrayToSerialise;

            var length = (uint)array.Length;
            var itemType = arrayType.GetElementType();

            Serialise(length);
            foreach (var item in array) {
                SerialiseObjectOfType(itemType, item);
            }
        }

        /// <summary>
        /// The id comes from the handler for the declared interface or abstract type, so a concrete
        /// class is written with whatever id that type's handler gives it, and the id always goes
        /// out before the object's own data.
        /// </summary>
        void SerialiseObjectAsInterface(Type interfaceType, IPeerToPeerSerialisation interfaceToSerialise) {
            // Get the concrete type of interfaceToSerialise
            var concreteType = interfaceToSerialise.GetType();

            // Look up the id of the concrete type.
            var handler = TypeHelper.AcquireConcreteClassHandler(interfaceType);
            var id = handler.GetId(concreteType);

            // Serialise it as a primitive type.
            Serialise(id);

            // Finally serialise the object's data.
            interfaceToSerialise.Serialise(this);
        }

        /// <summary>
        /// Dispatch uses each field's declared type, not its value's runtime type, so a field
        /// declared as an interface gets a type id even when it holds a concrete class.
        /// </summary>
        void Serialise(object objectToSerialise, IEnumerable<FieldInfo> fields) {
            foreach (var currentField in fields) {
                var fieldType = currentField.FieldType;

                var data = currentField.GetValue(objectToSerialise);
                SerialiseObjectOfType(fieldType, data);
            }
        }

        /// <summary>
        /// Same as the field overload but for properties; GetValue is called with no index
        /// arguments, so an indexed property here would throw TargetParameterCountException.
        /// </summary>
        void Serialise(object objectToSerialise, IEnumerable<PropertyInfo> properties) {
            foreach (var currentProperty in properties) {
                var propertyType = currentProperty.PropertyType;

                var data = currentProperty.GetValue(objectToSerialise, null);
                SerialiseObjectOfType(propertyType, data);
            }
        }

        #region IPeerToPeerSerialiser

        /// <summary>
        /// Dispatch uses the compile-time type TPrimitive, so an enum passed as object is not
        /// recognised as an enum here and goes to SerialiseAsPrimitiveType.
        /// </summary>
        public void Serialise<TPrimitive>(TPrimitive primitiveToSerialise) {
            var primitiveType = typeof(TPrimitive);

            // Enums have to be cast as uint otherwise they will be silently casted as their
            // underlying value and we just wont be able to get the correct derserialised value.
            if (primitiveType.IsEnum) {
                var enumValue = Convert.ToUInt32(primitiveToSerialise);
                Serialise(enumValue);
            }
            else {
                SerialiseAsPrimitiveType(primitiveToSerialise);
            }
        }

        /// <summary>
        /// numItems is an int, so the count goes through this generic overload to
        /// SerialiseAsPrimitiveType rather than the uint overload used for reflected arrays; each
        /// element then takes the generic path, where enum elements become uints.
        /// </summary>
        public void Serialise<TPrimitive>(TPrimitive[] arrayToSerialise) {
            var numItems = arrayToSerialise.Length;
            Serialise(numItems);
            foreach (var item in arrayToSerialise) {
                Serialise(item);
            }
        }

        /// <summary>
        /// A concrete TInterface throws InvalidOperationException before anything is written,
        /// because the type id can only come from an interface or abstract type's handler.
        /// </summary>
        public void SerialiseInterface<TInterface>(TInterface interfaceToSerialise) where TInterface : IPeerToPeerSerialisation {
            var interfaceType = typeof(TInterface);

            if (interfaceType.IsInterface || interfaceType.IsAbstract) {
                var serialisationInterface = (IPeerToPeerSerialisation)interfaceToSerialise;

                SerialiseObjectAsInterface(interfaceType, serialisationInterface);
            }
            else {
                throw new InvalidOperationException($"Cannot be called on a concrete type {interfaceType}");
            }
        }

        /// <summary>
        /// Writes an int count, then each element with its id prefix; TInterface is the same for
        /// every element, so a concrete TInterface throws on the first element after the count is
        /// already written, and an empty array writes only the count.
        /// </summary>
        public void SerialiseInterface<TInterface>(TInterface[] arrayToSerialise) where TInterface : IPeerToPeerSerialisation {
            var numItems = arrayToSerialise.Length;
            Serialise(numItems);
            foreach (var item in arrayToSerialise) {
                SerialiseInterface(item);
            }
        }

        /// <summary>
        /// Checks run in a fixed order: declared enum, declared array, declared interface or abstract
        /// class, then the runtime type. The first match wins.
        /// </summary>
        public void SerialiseObjectOfType(Type serialisationType, object objectToSerialise) {
            if (serialisationType.IsEnum) {
                SerialiseObjectAsEnum(objectToSerialise);
            }
            else if (serialisationType.IsArray) {
                SerialiseObjectAsArray(serialisationType, objectToSerialise);
            }
            else if (serialisationType.IsInterface || serialisationType.IsAbstract) {
                // A null value with an interface or abstract declared type fails when
                // SerialiseObjectAsInterface calls GetType on it.
                var interfaceToSerialise = (IPeerToPeerSerialisation)objectToSerialise;
                SerialiseObjectAsInterface(serialisationType, interfaceToSerialise);
            }
            else {
                // The declared type is concrete here, so no type id is written: objects
                // implementing IPeerToPeerSerialisation write their own data, and anything else
                // goes to the derived class's primitive writer.
                var interfaceToSerialise = objectToSerialise as IPeerToPeerSerialisation;
                if (interfaceToSerialise == null) {
                    SerialiseAsPrimitiveType(objectToSerialise);
                }
                else {
                    interfaceToSerialise.Serialise(this);
                }
            }
        }

        /// <summary>
        /// Members are found from the runtime type of the object, filtered by TAttribute and the
        /// binding flags; all fields are written before any property, so a reader must take them in
        /// that order.
        /// </summary>
        public void SerialiseObjectAttributes<TAttribute>(object objectToSerialise, BindingFlags bindingFlags) where TAttribute : Attribute {
            var objectTypeToSerialise = objectToSerialise.GetType();

            var reflectionTypeQuery = AttributeBindingTypeQuery.Create<TAttribute>(objectTypeToSerialise, bindingFlags);
            var reflectionTypeResult = AttributeHelper.GetReflectionTypeResult(reflectionTypeQuery);

            var fields = reflectionTypeResult.fields;
            var properties = reflectionTypeResult.properties;

            Serialise(objectToSerialise, fields);
            Serialise(objectToSerialise, properties);
        }

        /// <summary>
        /// Works like SerialiseObjectAttributes, but the member set comes from
        /// SerialisableTypeQuery on the runtime type rather than on TObject.
        /// </summary>
        public void SerialiseObjectSerialisableAttributes<TObject>(TObject objectToSerialise) where TObject : IPeerToPeerSerialisation {
            var objectTypeToSerialise = objectToSerialise.GetType();

            var reflectionTypeQuery = new SerialisableTypeQuery(objectTypeToSerialise);
            var reflectionTypeResult = AttributeHelper.GetReflectionTypeResult(reflectionTypeQuery);

            var fields = reflectionTypeResult.fields;
            var properties = reflectionTypeResult.properties;

            Serialise(objectToSerialise, fields);
            Serialise(objectToSerialise, properties);
        }

        #endregion IPeerToPeerSerialiser

        public abstract void SerialiseBytesWithCount(byte[] bytes);

        public abstract void SerialiseSpecifiedNumberOfBytes(byte[] bytes, int numBytes);

        /// <summary>
        /// Enum values and reflected array lengths both arrive at this uint overload.
        /// </summary>
        protected abstract void Serialise(uint objectToSerialise);

        /// <summary>
        /// Receives every value the dispatch above does not handle itself, including the int counts
        /// written by the generic array overloads.
        /// </summary>
        protected abstract void SerialiseAsPrimitiveType(object objectToSerialise);
    }
}
