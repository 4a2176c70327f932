// Stand-in for the Welririx platform (not the real product): calls applet methods by name with the overload that fits the arguments.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Welririx.Core;

namespace Welririx.UI.Web
{
    internal static class MethodBinder
    {
        /// <summary>Finds the overload of name that fits args best (exact types first, params form last).</summary>
        public static MethodInfo Find(Type type, string name, object[] args, bool nonPublic, out object[] callArgs)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | (nonPublic ? BindingFlags.NonPublic : 0);
            MethodInfo best = null;
            object[] bestArgs = null;
            int bestScore = -1;
            args = args ?? new object[0];
            foreach (MethodInfo method in type.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition))
            {
                ParameterInfo[] ps = method.GetParameters();
                int depth = Depth(method.DeclaringType);
                int exact;
                if (ps.Length == args.Length && Fits(ps, args, ps.Length, out exact))
                {
                    Consider(method, args, 1000 + exact * 10 + depth, ref best, ref bestArgs, ref bestScore);
                }
                bool isParams = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
                if (isParams && args.Length >= ps.Length - 1 && Fits(ps, args, ps.Length - 1, out exact))
                {
                    Type elementType = ps[ps.Length - 1].ParameterType.GetElementType();
                    int rest = args.Length - (ps.Length - 1);
                    Array array = Array.CreateInstance(elementType, rest);
                    bool ok = true;
                    for (int i = 0; i < rest && ok; i++)
                    {
                        object value = args[ps.Length - 1 + i];
                        ok = Assignable(value, elementType);
                        if (ok)
                        {
                            array.SetValue(value, i);
                        }
                    }
                    if (ok)
                    {
                        object[] expanded = new object[ps.Length];
                        Array.Copy(args, expanded, ps.Length - 1);
                        expanded[ps.Length - 1] = array;
                        Consider(method, expanded, exact * 10 + depth, ref best, ref bestArgs, ref bestScore);
                    }
                }
            }
            callArgs = bestArgs;
            return best;
        }

        /// <summary>Invokes the method; its own exception is rethrown as is. A void method answers Success.</summary>
        public static Result Invoke(object target, MethodInfo method, object[] callArgs)
        {
            object value;
            try
            {
                value = method.Invoke(target, callArgs);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
            Result result = value as Result;
            return result ?? Result.Success;
        }

        private static void Consider(MethodInfo method, object[] args, int score, ref MethodInfo best, ref object[] bestArgs, ref int bestScore)
        {
            if (score > bestScore)
            {
                best = method;
                bestArgs = args;
                bestScore = score;
            }
        }

        internal static bool Fits(ParameterInfo[] ps, object[] args, int count, out int exact)
        {
            exact = 0;
            for (int i = 0; i < count; i++)
            {
                if (!Assignable(args[i], ps[i].ParameterType))
                {
                    return false;
                }
                if (args[i] != null && args[i].GetType() == ps[i].ParameterType)
                {
                    exact++;
                }
            }
            return true;
        }

        private static bool Assignable(object value, Type type)
        {
            if (type.IsByRef)
            {
                return false;
            }
            if (value == null)
            {
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }
            return type.IsInstanceOfType(value);
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (Type t = type; t != null; t = t.BaseType)
            {
                depth++;
            }
            return depth;
        }
    }
}
