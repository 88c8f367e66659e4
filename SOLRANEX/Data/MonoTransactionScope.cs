using System;
using System.Transactions;
using HarmonyLib;

namespace SOLRANEX.Data
{
    /// <summary>
    /// Lets a TransactionScope around the SqlConnections end cleanly on Mono. Mono's Transaction.Dispose rolls back a
    /// transaction that is still active, clones included, and SqlClient disposes its clone of the ambient transaction
    /// while it commits or rolls back the local transaction it delegated the scope to; so the scope's end threw
    /// (TransactionAbortedException after the commit, ObjectDisposedException after the rollback) although the server had
    /// done the work (mono/mono#16440). As on .NET Framework, disposing a Transaction now only lets it go; a
    /// CommittableTransaction still rolls back. The hosts call Enable once at start.
    /// </summary>
    public static class MonoTransactionScope
    {
        /// <summary>
        /// Lazy runs Patch once, even when several hosts call Enable at the same time.
        /// </summary>
        private static readonly Lazy<bool> Patched = new Lazy<bool>(Patch);

        /// <summary>Applies the fix once when running on Mono; does nothing elsewhere.</summary>
        public static void Enable()
        {
            // Reading Value is what applies the patch; the result itself is not needed.
            var patched = Patched.Value;
        }

        private static bool Patch()
        {
            // The Mono.Runtime type exists only on Mono, so other runtimes are left unpatched.
            if (Type.GetType("Mono.Runtime") == null)
            {
                return false;
            }
            new Harmony(typeof(MonoTransactionScope).FullName).Patch(AccessTools.Method(typeof(Transaction), nameof(Transaction.Dispose)),
                prefix: new HarmonyMethod(typeof(MonoTransactionScope), nameof(DisposeRollsBackOnlyCommittable)));
            return true;
        }

        /// <summary>
        /// A Harmony prefix returning false skips the original Dispose, so only a
        /// CommittableTransaction still runs it; the parameter must be named __instance for Harmony
        /// to pass the target.
        /// </summary>
        private static bool DisposeRollsBackOnlyCommittable(Transaction __instance)
        {
            return __instance is CommittableTransaction;
        }
    }
}
