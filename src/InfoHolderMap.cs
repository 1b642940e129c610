using System;
using System.Linq;
using System.Reflection;
using Dorlalix.P5.Utils;

namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Поиск членов типа по имени и аргументам вызова
    /// </summary>
    internal sealed class InfoHolder
    {
        private Type type;

        public InfoHolder(Type type)
        {
            this.type = type;
        }

        /// <summary>
        /// Открытый конструктор, принимающий аргументы
        /// </summary>
        public MemberInfo LookupConstructor(object[] args)
        {
            // Takes the first public constructor that fits, in GetConstructors order, which
            // reflection does not guarantee. There is no overload ranking.
            return type.GetConstructors().FirstOrDefault(c => Accepts(c.GetParameters(), args));
        }

        /// <summary>
        /// Открытый метод с именем name, принимающий аргументы; если такого нет -
        /// метод доступа свойства с именем name (чтение без аргументов, иначе запись)
        /// </summary>
        public MemberInfo Lookup(string name, object[] args, bool withResult)
        {
            // Methods win over properties; a property accessor is tried only when no method of
            // that name fits.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == name && Accepts(m.GetParameters(), args));
            if (method != null)
                return method;

            // GetProperty throws AmbiguousMatchException when several public properties share the
            // name.
            PropertyInfo property = type.GetProperty(name);
            if (property == null)
                return null;
            // Returns a getter only when a result is wanted and there are no arguments, a setter
            // for one argument, and null otherwise. A non-public accessor also gives null.
            if (withResult && args.Length == 0)
                return property.GetGetMethod();
            return args.Length == 1 ? property.GetSetMethod() : null;
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] args)
        {
            // Counts must match exactly, so optional and params parameters are not expanded.
            if (parameters.Length != args.Length)
                return false;
            for (int ind = 0; ind < args.Length; ind++)
            {
                Type parameterType = parameters[ind].ParameterType;
                // A null argument fits a reference type or Nullable<T> but not a plain value type.
                // A non-null argument must already be an instance of the parameter type, so an int
                // argument does not match a double parameter.
                if (args[ind] == null ? parameterType.IsValueType && Nullable.GetUnderlyingType(parameterType) == null : !parameterType.IsInstanceOfType(args[ind]))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Поисковики членов, по одному на тип
    /// </summary>
    internal sealed class InfoHolderMap : Cache<Type, InfoHolder>
    {
        /// <summary>
        /// One InfoHolder is kept per Type for the life of the map.
        /// </summary>
        public InfoHolderMap()
            : base(type => new InfoHolder(type))
        {
        }

        public InfoHolder Get<T>()
        {
            return Get(typeof(T));
        }
    }
}
