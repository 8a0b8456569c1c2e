/*
 * Searches the types of the given assemblies, or of every assembly loaded in the current AppDomain
 * when none are passed, for types that meet a contract: a base class, an interface, a raw generic
 * base or interface, or an attribute. Each search comes in two forms, one pushing matches into a
 * callback while it scans and one returning a lazy sequence, and the generic overloads only
 * forward typeof of their argument. ByContract picks the class or interface search from the
 * filter. All scanning goes through ReflectionUtils.GetAllLoadableTypes and its match predicates,
 * so assemblies that partly fail to load still yield their readable types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FuseBox
{
    // a tool for scanning plugins, or plugin-like behaviours.
    // plugins are user defined scripts that inherit from abstract parents, or implement an interface.
    // both abstract parents and interfaces are considered "contracts", terminology like filter is used for
    // convinience
    public static class Plugins
    {
        #region CONTRACTS

        /// <summary>
        /// Dispatches on the filter: an interface goes to ByInterface, any other type to ByParent.
        /// The callback runs synchronously once per match before this returns.
        /// </summary>
        public static void ByContract(
            Type filter,
            Action<Type> callback,
            params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (filter.IsInterface)
                ByInterface(filter, callback, assemblies);
            else
                ByParent(filter, callback, assemblies);
        }

        /// <summary>
        /// This method is not an iterator itself, so a null filter throws at the call, while the
        /// sequence it returns is still evaluated lazily.
        /// </summary>
        public static IEnumerable<Type> ByContract(Type filter, params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));

            return filter.IsInterface ? ByInterface(filter, assemblies) : ByParent(filter, assemblies);
        }

        public static void ByContract<TParent>(Action<Type> callback, params Assembly[] assemblies)
        {
            ByContract(typeof(TParent), callback, assemblies);
        }

        public static IEnumerable<Type> ByContract<TParent>(params Assembly[] assemblies)
        {
            return ByContract(typeof(TParent), assemblies);
        }

        #endregion

        #region PARENT

        /// <summary>
        /// Reports each non-abstract class that derives from filter at any depth, leaving out
        /// filter itself. Abstract intermediates are skipped, but their concrete children still
        /// match: with filter Base, abstract Mid : Base and Leaf : Mid, only Leaf is reported.
        /// </summary>
        public static void ByParent(Type filter, Action<Type> callback, params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (filter.IsInterface)
                throw new ArgumentException("Not a class", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                // IsSubclassOf follows base classes only, so a type related to filter only through
                // an interface never passes here.
                if (!ReflectionUtils.IsChildOf(candidate, filter) || candidate.IsAbstract) continue;
                callback(candidate);
            }
        }

        /// <summary>
        /// Because the method uses yield, the argument checks run only when enumeration starts, not
        /// at the call, and each enumeration scans the assemblies again.
        /// </summary>
        public static IEnumerable<Type> ByParent(Type filter, params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (filter.IsInterface)
                throw new ArgumentException("Not a class", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                if (!ReflectionUtils.IsChildOf(candidate, filter) || candidate.IsAbstract) continue;
                yield return candidate;
            }
        }

        public static void ByParent<TParent>(Action<Type> callback, params Assembly[] assemblies)
        {
            ByParent(typeof(TParent), callback, assemblies);
        }

        public static IEnumerable<Type> ByParent<TParent>(params Assembly[] assemblies)
        {
            return ByParent(typeof(TParent), assemblies);
        }

        /// <summary>
        /// Matches classes whose base chain holds a constructed form of the raw generic definition
        /// filter, such as typeof(Handler&lt;&gt;), and passes the candidate with that base's first
        /// three type arguments, null where absent. With IntHandler : Handler&lt;int&gt; the
        /// callback gets (IntHandler, int, null, null). Arguments past the third are dropped, and
        /// the definition filter itself is not reported.
        /// </summary>
        public static void ByGenericParent(
            Type filter,
            Action<Type, Type, Type, Type> callback,
            params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (filter.IsInterface)
                throw new ArgumentException("Not a class", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                if (!ReflectionUtils.IsChildOfRawGeneric(candidate, filter, out var genericArgs) || candidate.IsAbstract)
                    continue;
                callback(candidate,
                    genericArgs[0],
                    genericArgs.Count > 1 ? genericArgs[1] : null,
                    genericArgs.Count > 2 ? genericArgs[2] : null);
            }
        }

        /// <summary>
        /// Tuple form of the scan above, yielding (candidate, arg0, arg1, arg2); the argument
        /// checks again wait for the first MoveNext.
        /// </summary>
        public static IEnumerable<(Type, Type, Type, Type)> ByGenericParent(Type filter,
            params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (filter.IsInterface)
                throw new ArgumentException("Not a class", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                if (!ReflectionUtils.IsChildOfRawGeneric(candidate, filter, out var genericArgs) || candidate.IsAbstract)
                    continue;
                yield return (candidate,
                    genericArgs[0],
                    genericArgs.Count > 1 ? genericArgs[1] : null,
                    genericArgs.Count > 2 ? genericArgs[2] : null);
            }
        }

        #endregion

        #region INTERFACE

        /// <summary>
        /// Reports every type assignable to the interface filter except filter itself. Unlike the
        /// parent search it keeps abstract classes, and interfaces that extend filter are reported
        /// too, because IsAssignableFrom accepts them.
        /// </summary>
        public static void ByInterface(Type filter, Action<Type> callback, params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (!filter.IsInterface)
                throw new ArgumentException("Not an interface", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                if (!ReflectionUtils.Implements(candidate, filter))
                    continue;
                callback(candidate);
            }
        }

        /// <summary>
        /// Iterator form; its argument checks are deferred to the first MoveNext, as in the other
        /// yield overloads.
        /// </summary>
        public static IEnumerable<Type> ByInterface(Type filter, params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (!filter.IsInterface)
                throw new ArgumentException("Not an interface", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                if (!ReflectionUtils.Implements(candidate, filter))
                    continue;
                yield return candidate;
            }
        }

        public static void ByInterface<TInterface>(Action<Type> callback, params Assembly[] assemblies)
        {
            ByInterface(typeof(TInterface), callback, assemblies);
        }

        public static IEnumerable<Type> ByInterface<TInterface>(params Assembly[] assemblies)
        {
            return ByInterface(typeof(TInterface), assemblies);
        }

        /// <summary>
        /// Matches types implementing a constructed form of the raw generic interface filter, such
        /// as typeof(IHandler&lt;&gt;), and passes that interface's first three type arguments,
        /// null where absent. When a type implements the interface with several argument sets, only
        /// the first one found is reported. Abstract classes and derived interfaces are not
        /// filtered out.
        /// </summary>
        public static void ByGenericInterface(
            Type filter,
            Action<Type, Type, Type, Type> callback,
            params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (!filter.IsInterface)
                throw new ArgumentException("Not an interface", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                if (!ReflectionUtils.ImplementsRawGeneric(candidate, filter, out var genericArgs))
                    continue;
                callback(candidate,
                    genericArgs[0],
                    genericArgs.Count > 1 ? genericArgs[1] : null,
                    genericArgs.Count > 2 ? genericArgs[2] : null);
            }
        }

        /// <summary>
        /// Tuple form of the scan above; argument checks run lazily on the first enumeration.
        /// </summary>
        public static IEnumerable<(Type, Type, Type, Type)> ByGenericInterface(Type filter,
            params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (!filter.IsInterface)
                throw new ArgumentException("Not an interface", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                if (!ReflectionUtils.ImplementsRawGeneric(candidate, filter, out var genericArgs))
                    continue;
                yield return (candidate,
                    genericArgs[0],
                    genericArgs.Count > 1 ? genericArgs[1] : null,
                    genericArgs.Count > 2 ? genericArgs[2] : null);
            }
        }

        #endregion

        #region ATTRIBUTE

        /// <summary>
        /// Reports non-abstract types carrying an attribute of type filter and hands over the first
        /// instance found. The lookup passes inherit true, so with A marked [MyTag] and B : A, both
        /// A and B are reported, provided MyTag's AttributeUsage allows inheritance.
        /// </summary>
        public static void ByAttribute(
            Type filter,
            Action<Type, Attribute> callback,
            params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (!typeof(Attribute).IsAssignableFrom(filter))
                throw new ArgumentException("Not an attribute", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                if (candidate.GetCustomAttributes(filter, true).FirstOrDefault() == null || candidate.IsAbstract) continue;
                callback(candidate, (Attribute) candidate.GetCustomAttributes(filter, true).FirstOrDefault());
            }
        }

        /// <summary>
        /// Iterator form; as in the other yield overloads, the filter checks run only once
        /// enumeration begins.
        /// </summary>
        public static IEnumerable<(Type, Attribute)> ByAttribute(
            Type filter,
            params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));
            if (!filter.IsSubclassOf(typeof(Attribute)))
                throw new ArgumentException("Not an attribute", nameof(filter));

            foreach (Type candidate in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                if (candidate.GetCustomAttributes(filter, true).FirstOrDefault() == null || candidate.IsAbstract) continue;
                yield return (candidate, (Attribute) candidate.GetCustomAttributes(filter, true).FirstOrDefault());
            }
        }

        /// <summary>
        /// Wraps the callback so it receives the attribute already cast to TAttribute; the scan
        /// only finds attributes of that type, so the as cast gets a TAttribute.
        /// </summary>
        public static void ByAttribute<TAttribute>(Action<Type, TAttribute> callback, params Assembly[] assemblies)
            where TAttribute : Attribute
        {
            ByAttribute(typeof(TAttribute), (t, a) => callback(t, a as TAttribute), assemblies);
        }

        /// <summary>
        /// Returns untyped pairs, so callers cast the Attribute themselves.
        /// </summary>
        public static IEnumerable<(Type, Attribute)> ByAttribute<TAttribute>(params Assembly[] assemblies)
            where TAttribute : Attribute
        {
            return ByAttribute(typeof(TAttribute), assemblies);
        }

        #endregion
    }
}
