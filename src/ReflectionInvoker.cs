using System.Reflection;

namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Вызов найденного члена типа
    /// </summary>
    internal static class ReflectionInvoker
    {
        /// <summary>
        /// Конструктор создаёт объект из args; метод вызывается на target
        /// (для статического метода target не используется)
        /// </summary>
        public static T InternalInvoke<T>(MemberInfo info, object target, object[] args)
        {
            // For a constructor, target is ignored and args go to the new object.
            ConstructorInfo constructor = info as ConstructorInfo;
            if (constructor != null)
                return (T)constructor.Invoke(args);
            // Any other member must be a MethodInfo. Exceptions thrown by the member arrive
            // wrapped in TargetInvocationException.
            return (T)((MethodInfo)info).Invoke(target, args);
        }

        public static void InternalInvoke(MemberInfo info, object target, object[] args)
        {
            InternalInvoke<object>(info, target, args);
        }
    }
}
