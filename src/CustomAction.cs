/*
 * Declares a delegate that acts on a holder's member, given serializers and extra arguments.
 */
using System.Reflection;

namespace Dorlalix.P5.WPF.Utils {
	public delegate object CustomAction<T> ( T holder, MemberInfo info, SerializersMap serializers, params object[] args );
}
