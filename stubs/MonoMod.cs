// Stand-in for MonoMod.RuntimeDetour's Hook: a working detour through Lib.Harmony. Several hooks on
// one method chain, the newest first; the last one's orig runs the original method.
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour");
        private static readonly Dictionary<MethodBase, List<Hook>> chains = new Dictionary<MethodBase, List<Hook>>();
        [ThreadStatic] private static bool runOriginal;

        private readonly MethodBase from;
        private readonly Delegate to;

        /// <summary>
        /// MonoMod's Hook constructor applies the detour at once by default, but this stub only
        /// stores both, and nothing is detoured until Apply is called.
        /// </summary>
        public Hook(MethodBase from, Delegate to)
        {
            this.from = from;
            this.to = to;
        }

        public void Apply()
        {
            if (!chains.TryGetValue(from, out List<Hook> chain))
            {
                chains[from] = chain = new List<Hook>();
                harmony.Patch(from, new HarmonyMethod(typeof(Hook).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
            }
            chain.Insert(0, this);
        }

        public void Undo() => chains[from].Remove(this);

        // Runs before the original: false skips it, once the chain of hooks has run instead.
        private static bool Prefix(object __instance, MethodBase __originalMethod)
        {
            List<Hook> chain = chains[__originalMethod];
            if (runOriginal || chain.Count == 0)
            {
                runOriginal = false;
                return true;
            }
            Run(chain.ToArray(), 0, __instance);
            return false;
        }

        private static void Run(Hook[] chain, int index, object self)
        {
            if (index == chain.Length)
            {
                runOriginal = true;
                // Only methods with no parameters are handled here, since the original is invoked
                // with no arguments, unlike MonoMod, which hooks any signature.
                chain[0].from.Invoke(self, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
            Action<object> next = instance => Run(chain, index + 1, instance);
            Delegate orig = Delegate.CreateDelegate(chain[index].to.Method.GetParameters()[0].ParameterType, next.Target, next.Method);
            chain[index].to.Method.Invoke(chain[index].to.Target, BindingFlags.DoNotWrapExceptions, null, new object[] { orig, self }, null);
        }
    }
}
