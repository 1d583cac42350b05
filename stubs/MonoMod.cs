// Replacement for MonoMod's hook manager (MonoMod.RuntimeDetour.HookGen), which no registry here
// serves: HookEndpointManager.Add, written from its caller, detouring through Lib.Harmony. Only
// void instance methods are hooked.
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour.HookGen");

        private static readonly Dictionary<MethodBase, (Delegate hook, Delegate orig)> hooks = new Dictionary<MethodBase, (Delegate hook, Delegate orig)>();

        [ThreadStatic]
        private static MethodBase runningOriginal;

        /// <summary>
        /// From now on every call of 'method' runs 'hook' with (orig, self, arguments...), where
        /// orig runs the original method. A second Add for the same method replaces its hook.
        /// </summary>
        public static void Add(MethodBase method, Delegate hook)
        {
            bool patched = hooks.ContainsKey(method);

            Type origType = hook.Method.GetParameters()[0].ParameterType;

            ParameterExpression[] parameters = origType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();

            Delegate orig = Expression.Lambda(origType, Expression.Call(typeof(HookEndpointManager).GetMethod(nameof(RunOriginal), BindingFlags.NonPublic | BindingFlags.Static),
                                                                        Expression.Constant(method, typeof(MethodBase)),
                                                                        Expression.Convert(parameters[0], typeof(object)),
                                                                        Expression.NewArrayInit(typeof(object), parameters.Skip(1).Select(p => Expression.Convert(p, typeof(object))))),
                                              parameters).Compile();

            hooks[method] = (hook, orig);

            if (!patched)
                harmony.Patch(method, prefix: new HarmonyMethod(typeof(HookEndpointManager).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
        }

        private static bool Prefix(object __instance, object[] __args, MethodBase __originalMethod)
        {
            // The call comes from orig: the original body runs.
            if (runningOriginal == __originalMethod)
            {
                runningOriginal = null;

                return true;
            }

            (Delegate hook, Delegate orig) = hooks[__originalMethod];

            hook.DynamicInvoke(new object[] { orig, __instance }.Concat(__args).ToArray());

            return false;
        }

        private static void RunOriginal(MethodBase method, object self, object[] args)
        {
            runningOriginal = method;

            method.Invoke(self, args);
        }
    }
}
