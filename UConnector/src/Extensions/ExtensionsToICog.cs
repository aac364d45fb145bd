/*
 * Copies metadata into and out of cogs that implement IMetadata, and works out a cog's input and
 * output types from the generic cog interfaces it implements. Each interface is classified by its
 * In, Out or InOut attribute, and a separate input-only and output-only pair is merged into one
 * combined entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UConnector.Attributes;
using UConnector.Framework;
using UConnector.Validatation;

namespace UConnector.Extensions
{
    static class ExtensionsToICog
    {
        /// <summary>
        /// Replaces any existing Meta with a fresh dictionary, so earlier entries are discarded; a
        /// cog without IMetadata is left unchanged.
        /// </summary>
        public static void SetMetadata(this ICog input, IDictionary<string, object> meta)
        {
            
            var instance = input as IMetadata;
            if (instance == null) return;

            instance.Meta = new Dictionary<string, object>();

            foreach (var item in meta)
            {
                
                instance.Meta.Add(item.Key, item.Value);
            }
            
        }

        /// <summary>
        /// Returns a new empty dictionary for cogs without IMetadata; for the others it hands back
        /// the cog's own Meta instance rather than a copy.
        /// </summary>
        public static IDictionary<string, object> GetMetadata(this ICog input)
        {
            var instance = input as IMetadata;
            if (instance == null) return new Dictionary<string, object>();
            return instance.Meta;
         
        }

        /// <summary>
        /// An In interface adds (In, null), an Out interface adds (null, Out), and an InOut
        /// interface adds (T, T) for one argument or (T1, T2) for two. A single entry is returned
        /// as is; two entries, one input-only and one output-only, merge so that In&lt;string&gt;
        /// with Out&lt;int&gt; gives (string, int); other counts of two or more return the set
        /// unchanged, and zero throws.
        /// </summary>
        public static IEnumerable<InputOutputInfo> GetInputOutputInfo(this ICog inputCog)
        {

            var instanceType = inputCog.GetType();

            var cogInterface = GetCogInterfaces(instanceType);

            HashSet<InputOutputInfo> info = new HashSet<InputOutputInfo>();

            foreach (var item in cogInterface)
            {

                var genericArgs = item.GetGenericArguments();

                if (genericArgs.Length == 0 || genericArgs.Length > 2)
                    throw new NotSupportedException("Cog interfaces must have one or two GenericArguments.");


                // Attributes are tested in the order InOut, In, Out, so an interface carrying both
                // InOut and In is treated as InOut, and one carrying none adds nothing.
                if (item.GetCustomAttributes(typeof(InOutAttribute), true).Length == 1)
                {
                    if (genericArgs.Length == 1)
                        info.Add(new InputOutputInfo(genericArgs[0], genericArgs[0]));
                    else if (genericArgs.Length == 2)
                        info.Add(new InputOutputInfo(genericArgs[0], genericArgs[1]));
                    else
                        throw new Exception("Since this Cog have an InOutAttribute there should be at least 1 or 2 arguments.");
                }
                else if (item.GetCustomAttributes(typeof(InAttribute), true).Length == 1)
                {
                    info.Add(new InputOutputInfo(genericArgs[0], null));

                }
                else if (item.GetCustomAttributes(typeof(OutAttribute), true).Length == 1)
                {
                    info.Add(new InputOutputInfo(null, genericArgs[0]));
                }

            }



            if (info.Count() == 1)
                return info.ToList();



            if (info.Count() == 2)
            {
                // genericOutArg is the input-only entry and genericInArg the output-only one; the
                // merge takes the In of the first and the Out of the second.
                var genericOutArg = info.SingleOrDefault(a => a.Out == null);
                var genericInArg = info.SingleOrDefault(a => a.In == null);
                if (genericOutArg != null && genericInArg != null)
                {
                    return new List<InputOutputInfo>() { new InputOutputInfo(genericOutArg.In, genericInArg.Out) };
                }
            }

            if (info.Count() > 1)
            {
                return info;
            }

            throw new NotImplementedException("In, Out or InOut attribute should be set on the cogs interface signal direction.");
        }

          private static IEnumerable<Type> GetCogInterfaces(this Type input)
        {
            // Keeps generic interfaces with at least one type argument that themselves extend an
            // interface whose simple name matches ICog, ignoring case, and throws when the type
            // implements none.
            List<Type> cogInterface = input.GetInterfaces().Where(x => x.IsGenericType && x.GetGenericArguments().Length >= 1 && x.GetInterface(typeof(ICog).Name, true) != null).ToList();
            if (cogInterface.Count == 0)
            {
                throw new Exception(string.Format("{0} does not implemnt a generic interface with a minimum arguments of 1", input.FullName));
            }

            return cogInterface;
        }

    }
}
