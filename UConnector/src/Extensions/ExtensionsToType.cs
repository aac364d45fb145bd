/*
 * Reflection helpers on types that judge whether a type is a list, which element type it holds,
 * and how it can be constructed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UConnector.Framework;

namespace UConnector.Extensions
{
    static class ExtensionsToType
    {

        public static bool ImplementsInterface(this Type input, Type @interface)
        {
          
            return input.GetInterfaces().Any(a => a == @interface);
        }

        public static bool ContainsDefaultConstructor(this Type input)
        {

            return input.GetConstructor(Type.EmptyTypes) != null;
        }


        public static bool UseDefaultConstructor(this Type input)
        {
            // This is also true for a type with no public constructors at all, such as an
            // interface, because Any over an empty set is false.
            return !input.GetConstructors().Any(a => a.GetParameters().Length > 0);
        }


        public static bool IsList(this Type input)
        {
            if (input.IsArray) return true;

            // String implements IEnumerable, so a string type counts as a list here.
            if (input.ImplementsInterface(typeof(IEnumerable))) return true;

            return false;
        }

        public static Type GetListType(this Type input)
        {
            //its an array
            if (input.IsArray)
                return input.GetElementType();

            // its polymorph
            if (input.IsInterface)
                return GetFirstGenericArgument(input);


            // A class is read through its IEnumerable<> interface: List<int> gives
            // IEnumerable<int> and so int. The first such interface that GetInterfaces lists is
            // the one used.
            if (GetGenericListType(input) != null)
            {
       
                return GetFirstGenericArgument(GetGenericListType(input));
            }

            // A class with no IEnumerable<> interface, such as ArrayList, ends here.
            throw new NotImplementedException(string.Format("Not supported for: {0}", input.FullName));

        }

        /// <summary>
        /// Only a type with exactly one generic argument passes: IEnumerable&lt;int&gt; gives int,
        /// while a type with zero or two arguments throws.
        /// </summary>
        private static Type GetFirstGenericArgument(Type input)
        {
            var count = input.GetGenericArguments().Count();

            if (count == 1)
            {
                return input.GetGenericArguments().Single();
            }

            throw new Exception(string.Format("Type: {0} contains more than 1 generic arguments which is not allowed.", input.FullName));
        }

        private static Type GetGenericListType(Type inputType)
        {

            return inputType.GetInterfaces().FirstOrDefault(a => a.IsGenericType && a.GetGenericTypeDefinition() == typeof(IEnumerable<>));

        }

    }

   
}
