/*
 * xUnit tests for passing arguments through SerializersMap and for finding and invoking members by
 * reflection. They cover overload choice by runtime type, null passed to a nullable parameter,
 * property access, constructor lookup and static methods. The test types Wrapped and Sized provide
 * a self-serializing argument and a nullable parameter.
 */
using System.IO;
using System.Reflection;
using Dorlalix.P5.Utils;
using Xunit;

namespace Dorlalix.P5.WPF.Utils.Tests
{
    public class STATests
    {
        /// <summary>
        /// Acts as its own serializer: Save prefixes "saved:" and Load drops the first six
        /// characters, so "a" becomes "saved:a" and then "a" again.
        /// </summary>
        private sealed class Wrapped : ISTAWrapperObject, ISTAWraperObjectSerializer
        {
            public string Text;
            public ISTAWraperObjectSerializer Serializer { get { return this; } }
            public object Save(object value) { return "saved:" + ((Wrapped)value).Text; }
            public object Load(object value) { return new Wrapped { Text = ((string)value).Substring(6) }; }
        }

        private sealed class Sized
        {
            /// <summary>
            /// Nullable so that a null argument can satisfy the lookup for Resize.
            /// </summary>
            public double? Size;
            public void Resize(double? size) { Size = size; }
        }

        [Fact]
        public void SerializersMapSendsWrappedArgumentsThroughTheirSerializer()
        {
            var map = new SerializersMap();
            object[] args = { new Wrapped { Text = "a" }, 5, "plain" };

            // The array is changed in place: only the wrapped object is replaced, while 5 and
            // "plain" pass through unchanged.
            map.SerializeArgs(args);
            Assert.Equal(new object[] { "saved:a", 5, "plain" }, args);

            // Deserializing also works in place and restores a new Wrapped object carrying the
            // same text.
            map.DeserializeArgs(args);
            Assert.Equal("a", Assert.IsType<Wrapped>(args[0]).Text);
            Assert.Equal(5, args[1]);
            Assert.Equal("plain", args[2]);
        }

        [Fact]
        public void LookupChoosesTheOverloadByRuntimeArgumentType()
        {
            // Lookup picks the first overload whose parameter accepts the runtime type: a string
            // matches the string overload, and a MemoryStream is an instance of Stream.
            InfoHolder serializer = new InfoHolderMap().Get<Dorlalix.P5.WPF.Utils.Text.STAWpfFormattedTextSerializer>();

            var fromString = (MethodInfo)serializer.Lookup("Load", new object[] { "<TextBlock/>" }, true);
            var fromStream = (MethodInfo)serializer.Lookup("Load", new object[] { new MemoryStream() }, true);

            Assert.Equal(typeof(string), fromString.GetParameters()[0].ParameterType);
            Assert.Equal(typeof(Stream), fromStream.GetParameters()[0].ParameterType);
        }

        [Fact]
        public void LookupPassesNullToANullableValueParameter()
        {
            var sized = new Sized { Size = 1 };
            // A null argument is accepted because double? is a value type that has a nullable
            // underlying type.
            object[] args = { null };
            MemberInfo resize = new InfoHolderMap().Get<Sized>().Lookup("Resize", args, false);

            // Invoking Resize with null changes Size from 1 to null.
            ReflectionInvoker.InternalInvoke(resize, sized, args);

            Assert.Null(sized.Size);
        }

        [Fact]
        public void LookupReadsAndWritesAPropertyByName()
        {
            InfoHolder holder = new InfoHolderMap().Get<NamedItem>();
            var item = new NamedItem("old");

            // No public method is named "Name", so Lookup falls back to the property: the getter
            // for no arguments with a result, and the setter for a single argument.
            Assert.Equal("old", ReflectionInvoker.InternalInvoke<object>(holder.Lookup("Name", new object[0], true), item, new object[0]));
            object[] args = { "new" };
            ReflectionInvoker.InternalInvoke(holder.Lookup("Name", args, false), item, args);
            Assert.Equal("new", item.Name);
        }

        [Fact]
        public void LookupConstructorChoosesByArguments()
        {
            // The delegate is the only argument, so the constructor taking one parameter is
            // chosen.
            Cache<int, string>.ValueCreator creator = key => "v" + key;
            object[] args = { creator };
            MemberInfo constructor = new InfoHolderMap().Get<Cache<int, string>>().LookupConstructor(args);

            // Constructors ignore the target, so null is passed.
            var cache = ReflectionInvoker.InternalInvoke<Cache<int, string>>(constructor, null, args);

            Assert.Single(((ConstructorInfo)constructor).GetParameters());
            Assert.Equal("v7", cache.Get(7));
        }

        [Fact]
        public void StaticMethodIsInvokedThroughAnInstanceTarget()
        {
            object[] args = { "42" };
            // int.Parse is static; the target 5 is passed but plays no part in the call.
            MemberInfo parse = new InfoHolderMap().Get<int>().Lookup("Parse", args, true);

            Assert.Equal(42, ReflectionInvoker.InternalInvoke<int>(parse, 5, args));
        }
    }
}
