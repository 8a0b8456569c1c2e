/*
 * Reflection helpers behind the plugin scans: collecting the loadable types of assemblies, testing
 * whether a type derives from a class or implements an interface, including raw generic
 * definitions whose type arguments are handed back, mapping a type's fields by name, reading
 * attributes, and walking base types to find members. IsChildOf, Implements and
 * IsChildOfRawGeneric reject the contract type itself as a match. All methods are static and keep
 * no state, and several are extension methods on Type and FieldInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace FuseBox
{
    public static class ReflectionUtils
    {
        /// <summary>
        /// No assemblies means every assembly loaded in the current AppDomain at call time.
        /// SelectMany keeps the result lazy, so GetTypes runs per assembly as the sequence is
        /// enumerated, and again on each enumeration.
        /// </summary>
        public static IEnumerable<Type> GetAllLoadableTypes(params Assembly[] assemblies)
        {
            if (assemblies.Length == 0) assemblies = AppDomain.CurrentDomain.GetAssemblies();
            return assemblies.SelectMany(GetAssemblyTypes);
        }

        /// <summary>
        /// When some types fail to load, GetTypes throws ReflectionTypeLoadException, whose Types
        /// array holds null in place of each failed type; dropping the nulls leaves the types that
        /// did load.
        /// </summary>
        private static IEnumerable<Type> GetAssemblyTypes(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        #region HAS

        /// <summary>
        /// Branches on whether contract is an interface: interface contracts are tested with
        /// Implements, all other contracts with IsChildOf.
        /// </summary>
        public static bool HasContract(Type type, Type contract)
        {
            if (contract.IsInterface) return Implements(type, contract);
            return IsChildOf(type, contract);
        }

        /// <summary>
        /// Same branching as HasContract for raw generic contracts; genericArgs is null when the
        /// result is false.
        /// </summary>
        public static bool HasRawGenericContract(Type type, Type rawContract, out List<Type> genericArgs)
        {
            if (rawContract.IsInterface) return ImplementsRawGeneric(type, rawContract, out genericArgs);
            return IsChildOfRawGeneric(type, rawContract, out genericArgs);
        }

        #endregion

        #region INHERITANCE

        /// <summary>
        /// IsSubclassOf walks base classes only, so an interface parent never matches, and a type
        /// is never its own child.
        /// </summary>
        public static bool IsChildOf(Type type, Type parent)
        {
            if (type == parent) return false;
            return type.IsSubclassOf(parent);
        }

        /// <summary>
        /// Walks from type through its base classes, comparing each one's generic definition, or
        /// the type itself when not generic, with rawParent. For IntHandler : Handler&lt;int&gt;
        /// and Handler&lt;&gt;, the second step matches and genericArgs becomes [int]. The early
        /// exit keeps rawParent's own generic forms from counting as their own child.
        /// </summary>
        public static bool IsChildOfRawGeneric(Type type, Type rawParent, out List<Type> genericArgs)
        {
            genericArgs = null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == rawParent) return false;
            
            while (type != null && type != typeof(object))
            {
                Type cur = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
                if (rawParent == cur)
                {
                    genericArgs = type.GetGenericArguments()
                        .ToList();
                    return true;
                }

                type = type.BaseType;
            }

            return false;
        }

        public static bool Implements(Type type, Type @interface)
        {
            if (type == @interface) return false;
            return @interface.IsInterface && @interface.IsAssignableFrom(type);
        }

        /// <summary>
        /// Looks through the interfaces of type and then of each base class for a constructed form
        /// of rawInterface and returns the first one's type arguments: for Foo :
        /// IHandler&lt;string&gt;, genericArgs is [string].
        /// </summary>
        public static bool ImplementsRawGeneric(Type type, Type rawInterface, out List<Type> genericArgs)
        {
            genericArgs = null;
            while (type != null && type != typeof(object))
            {
                foreach (Type interType in type.GetInterfaces())
                {
                    if (!interType.IsGenericType || interType.GetGenericTypeDefinition() != rawInterface) continue;
                    genericArgs = interType.GetGenericArguments()
                        .ToList();
                    return true;
                }

                type = type.BaseType;
            }

            return false;
        }

        #endregion

        #region TYPE UTILS

        /// <summary>
        /// Chooses the field filter from the pattern: TypeMaps.UNITY goes through
        /// UnitySerializationFilter, any other value keeps every field.
        /// </summary>
        public static Dictionary<string, FieldInfo> BuildTypeMap(Type type, TypeMaps pattern)
        {
            switch (pattern)
            {
                case TypeMaps.UNITY:
                    return BuildTypeMap(type, UnitySerializationFilter);
                default:
                    return BuildTypeMap(type, _ => true);
            }
        }

        /// <summary>
        /// Keys are field names, values their FieldInfo. Instance and static fields of any
        /// visibility declared on type are read, plus inherited non-private instance fields;
        /// GetFields does not return private fields of base classes. Dictionary.Add throws if two
        /// returned fields share a name.
        /// </summary>
        public static Dictionary<string, FieldInfo> BuildTypeMap(Type type, Func<FieldInfo, bool> filter)
        {
            FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance |
                                                BindingFlags.Static);
            Dictionary<string, FieldInfo> map = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo field in fields)
            {
                if (filter(field))
                {
                    map.Add(field.Name, field);
                }
            }

            return map;
        }

        private static bool UnitySerializationFilter(FieldInfo fieldInfo)
        {
            if (fieldInfo.IsStatic || fieldInfo.IsInitOnly || fieldInfo.IsLiteral || fieldInfo.IsNotSerialized)
                return false;
            return fieldInfo.IsPublic || fieldInfo.IsDefined(typeof(UnityEngine.SerializeField), false);
        }

        #endregion

        // can or cannot make generic classes quickly.
        public static IList CreateGenericList(Type inner)
        {
            // Builds an empty List<inner> at runtime: inner typeof(int) gives a List<int> seen
            // through the non-generic IList.
            return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(inner));
        }

        public static IDictionary CreateGenericDict(Type innerKey, Type innerValue)
        {
            return (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(innerKey, innerValue));
        }

        #region ATTRIBUTES

        /// <summary>
        /// Reads only attributes declared directly on type (inherit false) and returns the first
        /// instance, or null when none is present.
        /// </summary>
        public static T GetAttribute<T>(this Type type) where T : Attribute
        {
            if (!type.IsDefined(typeof(T), false)) return null;
            return (T)type.GetCustomAttributes(typeof(T), false)[0];
        }

        public static bool HasAttribute<T>(this Type type) where T : Attribute
        {
            return type.IsDefined(typeof(T), false);
        }

        /// <summary>
        /// Field counterpart of the Type overload, with the same rules: declared attributes only,
        /// first instance or null.
        /// </summary>
        public static T GetAttribute<T>(this FieldInfo info) where T : Attribute
        {
            if (!info.IsDefined(typeof(T), false)) return null;
            return (T)info.GetCustomAttributes(typeof(T), false)[0];
        }

        public static bool HasAttribute<T>(this FieldInfo info) where T : Attribute
        {
            return info.IsDefined(typeof(T), false);
        }

        /// <summary>
        /// Unlike IsChildOfRawGeneric, subject itself counts, so a constructed Handler&lt;int&gt;
        /// matches Handler&lt;&gt;.
        /// </summary>
        public static bool IsSubclassOfRaw(this Type subject, Type rawGeneric)
        {
            return subject.CastToRaw(rawGeneric) != null;
        }

        /// <summary>
        /// Returns the first type in subject's base chain whose generic definition is rawGeneric,
        /// as that closed type: IntHandler : Handler&lt;int&gt; with Handler&lt;&gt; gives
        /// Handler&lt;int&gt;. Interfaces are not searched, and null means nothing matched before
        /// object.
        /// </summary>
        public static Type CastToRaw(this Type subject, Type rawGeneric)
        {
            while (subject != null && subject != typeof(object))
            {
                Type cur = subject.IsGenericType ? subject.GetGenericTypeDefinition() : subject;
                if (rawGeneric == cur)
                {
                    return subject;
                }

                subject = subject.BaseType;
            }

            return null;
        }


        /// <summary>
        /// dissect a type till it reaches a given raw type, and return a type argument at certain index
        /// </summary>
        /// <remarks>
        /// let's assume we have {public class MaxValueReaction&lt;MaxValueObserver, long&gt; : Reaction&lt;long&gt;},
        /// and we call {typeof(MaxValueReaction&lt;,&gt;).GetRawArg(typeof(Reaction&lt;&gt;), 0)}, this will return long. 
        /// </remarks>
        /// <param name="subject">leaf class we are looking enquiring about</param>
        /// <param name="rawGeneric">raw generic that we are searching for</param>
        /// <param name="index">type argument index that should be collected</param>
        public static Type GetRawArg(this Type subject, Type rawGeneric, int index)
        {
            Type raw = subject.CastToRaw(rawGeneric);

            if (raw == null) return null;

            // Indexing past the matched type's argument count throws IndexOutOfRangeException.
            return raw.GenericTypeArguments[index];
        }

        /// <summary>
        /// GetMember on a type does not return private members declared on its base classes, so the
        /// lookup is repeated on each base type in turn; the match nearest the starting type wins,
        /// and null means no type in the chain declared it.
        /// </summary>
        public static MemberInfo GetMemberRecurse(this Type type, string fieldName, MemberTypes types,
            BindingFlags bindingFlags)
        {
            while (type != null)
            {
                MemberInfo member = type.GetMember(fieldName, types, bindingFlags)
                    .FirstOrDefault();

                if (member != null) return member;

                type = type.BaseType;
            }

            return null;
        }

        #endregion
    }
}
