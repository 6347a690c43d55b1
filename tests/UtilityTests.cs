/*
 * Unit tests for the library's reflection helpers, concrete-type id mapping, attribute queries,
 * LINQ-style extensions, BitField and numeric helpers. Greeter is the shared fixture: it has a
 * public field, an attribute-excluded field, and a private field and a property carrying the sync
 * attribute. Each test builds its own data and shares no state with the others.
 */
using System;
using System.Reflection;
using Lanvivia;
using Lanvivia.Helper;
using Lanvivia.Linq;
using Lanvivia.Reflection;
using Lanvivia.StateManagement;
using Xunit;
using Enumerable = Lanvivia.Linq.Enumerable;

namespace Tests
{
    public class Greeter
    {
        public string greeting;
        [SerialiseIgnore] public int hidden = 3;
        [Lanvivia.Networking.PeerToPeer.StateSyncVar] private int synced;
        [Lanvivia.Networking.PeerToPeer.StateSyncVar] public string Label { get; set; }

        public Greeter(string greeting)
        {
            this.greeting = greeting;
        }

        public void Greet(string name)
        {
            greeting = greeting + " " + name;
        }
    }

    public class UtilityTests : HostTest
    {
        [Fact]
        public void TypeHelperConstructsInvokesAndDescribes()
        {
            var greeter = TypeHelper.InvokeConstructor<Greeter>(new object[] { "hello" });
            // The method is found by name and argument list, so the one string argument selects
            // Greet(string).
            TypeHelper.InvokeMethod(greeter, "Greet", new object[] { "you" });

            Assert.Equal("hello you", greeter.greeting);
            // Greeter declares no parameterless Greet, so the lookup with zero arguments is
            // expected to throw.
            Assert.Throws<MissingMethodException>(() => TypeHelper.InvokeMethod(greeter, "Greet", new object[0]));
            // The expected text omits hidden, which carries SerialiseIgnore, and the private
            // synced field. The null Label prints as empty.
            Assert.Equal("[Greeter: Label=, greeting='hello you']", TypeHelper.GetStringForSerialisableData(greeter));
            Assert.Equal("[Greeter]", TypeHelper.GetDebugString(greeter));
        }

        [Fact]
        public void TypeImplementationHandlerGivesIdsBothWays()
        {
            TypeImplementationHandler handler = TypeHelper.AcquireConcreteClassHandler<BaseState>();

            uint id = handler.GetId(typeof(RecordingState));

            Assert.Equal(typeof(RecordingState), handler.GetType(id));
            Assert.Contains(typeof(PingRelayState), handler.allTypes);
            // Only subclasses are listed, not the base type the handler was acquired for.
            Assert.DoesNotContain(typeof(BaseState), handler.allTypes);
            // The generic and Type overloads are expected to return the same cached handler.
            Assert.Same(handler, TypeHelper.AcquireConcreteClassHandler(typeof(BaseState)));
        }

        [Fact]
        public void AttributeQueryListsTheAttributedMembers()
        {
            IReflectionTypeResult result = AttributeBindingTypeQuery.Create<Lanvivia.Networking.PeerToPeer.StateSyncVarAttribute>(
                typeof(Greeter), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).result;

            // NonPublic is in the binding flags, so private synced is found; greeting and hidden
            // lack the attribute.
            Assert.Equal(new[] { "synced" }, Enumerable.ToArray(result.fields.Select(field => field.Name)));
            Assert.Equal(new[] { "Label" }, Enumerable.ToArray(result.properties.Select(property => property.Name)));
        }

        [Fact]
        public void UtilitiesGiveTheirResults()
        {
            Lanvivia.Collections.Generic.List<int> numbers = new Lanvivia.Collections.Generic.List<int> { 5, 1, 4 };

            // From 5, 1, 4 the filter keeps 5 and 4, which double to 10 and 8 in their original
            // order.
            Assert.Equal(new[] { 10, 8 }, Enumerable.ToArray(numbers.Where(number => number > 1).Select(number => number * 2)));
            Assert.Equal(1, numbers.Min());
            Assert.Equal(new[] { 1, 4, 5 }, Enumerable.ToArray(numbers.OrderBy(number => number)));
            Assert.Equal(new[] { "a", "b" }, Enumerable.ToArray(new object[] { "a", "b" }.Cast<string>()));

            var bits = BitField.FromInt(5);
            // 5 is binary 101; setting bit 1 gives 111, which is 7.
            bits[1] = true;
            Assert.Equal(7, bits.ToInt());
            Assert.True(bits == BitField.FromInt(7));
            // A one-element set requires equal hash codes as well as equality.
            Assert.Single(new System.Collections.Generic.HashSet<BitField> { bits, BitField.FromInt(7) });
            // Comparing with null on either side must return false rather than throw.
            Assert.True(bits != null && !(null == bits));

            Assert.True(3L.IsIntegerNumber());
            Assert.True(2.5m.IsRealNumber());
            Assert.False('c'.IsNumber());
            // 1 s divided by 4 s gives 0.25.
            Assert.Equal(0.25f, TimeSpan.FromSeconds(1).CalculateParametric(TimeSpan.FromSeconds(4)));
            Assert.Throws<DivideByZeroException>(() => TimeSpan.FromSeconds(1).CalculateParametric(TimeSpan.Zero));
        }
    }
}
