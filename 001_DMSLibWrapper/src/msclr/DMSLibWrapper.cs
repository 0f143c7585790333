#pragma warning disable 1591

namespace msclr
{
    namespace interop
    {
        internal class context_node_base
        {

            public static bool _Needs_Context = true;

        }

        internal class marshal_context : System.IDisposable
        {

            /// <summary>
            /// readonly fixes only the reference; entries can still be added to and removed from
            /// the list.
            /// </summary>
            internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list = new System.Collections.Generic.LinkedList<object>();

            private void DisposeCleanUpList()
            {
                System.Collections.Generic.LinkedList<object>.Enumerator cleanUpEnum = _clean_up_list.GetEnumerator();
                System.IDisposable target;
                // Equivalent to a while loop: an empty list does nothing, and entries that are not
                // IDisposable are skipped. The list is not cleared, so a second Dispose disposes
                // the same entries again.
                if (cleanUpEnum.MoveNext())
                {
                    do
                    {
                        target = cleanUpEnum.Current as System.IDisposable;
                        if (target != null)
                            target.Dispose();
                    }
                    while (cleanUpEnum.MoveNext());
                }
            }

            protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]bool explicitDisposing)
            {
                // With false, nothing is released; only the explicit path walks the list.
                if (explicitDisposing) 
                {
                    DisposeCleanUpList();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                // SuppressFinalize tells the runtime not to finalize this object after the
                // explicit cleanup.
                System.GC.SuppressFinalize(this);
            }

        }

        internal class NativeBlock : context_node_base, System.IDisposable
        {

            private unsafe sbyte* _ptr;

            private unsafe void FreeOnFinalize()
            {
                global::DMSLibWrapper.Module1.FreeBlock((void*)_ptr);
            }

            [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
            protected virtual unsafe void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]bool explicitDisposing)
            {
                // Both branches free the same pointer through FreeBlock; the false branch goes
                // through FreeOnFinalize.
                if (explicitDisposing) 
                {
                    global::DMSLibWrapper.Module1.FreeBlock((void*)_ptr);
                }
                else
                {
                    FreeOnFinalize();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                System.GC.SuppressFinalize(this);
            }

        }

        internal class NativeUnicodeString : context_node_base, System.IDisposable
        {
            private System.IntPtr _ip;

            /// <summary>
            /// Writes the new buffer's address through _to_object, so the caller's char pointer
            /// stays valid until this object is disposed. A null string gives IntPtr.Zero, which
            /// leaves the caller with a null pointer and means disposal frees nothing.
            /// </summary>
            public unsafe NativeUnicodeString(char** _to_object, string _from_object)
            {
                System.IntPtr temp0 = global::System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
                _ip = temp0;
                *_to_object = (char*)_ip.ToPointer();
            }

            private void FreeOnFinalize()
            {
                // The zero check skips FreeHGlobal when no buffer was allocated.
                if (_ip != System.IntPtr.Zero) 
                {
                    global::System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
                }
            }

            [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]bool explicitDisposing)
            {
                if (explicitDisposing) 
                {
                    if (_ip != System.IntPtr.Zero) 
                    {
                        global::System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
                    }
                }
                else
                {
                    FreeOnFinalize();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                System.GC.SuppressFinalize(this);
            }
        }

    }

}

namespace std
{

    /// <summary>
    /// Size=28 fixes the byte size of the native value; its fields are opaque to managed code.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size=28)]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::Microsoft.VisualC.MiscellaneousBits(64)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::Microsoft.VisualC.DebugInfoInPDB()]
    internal struct NativeCopyable
    {
        /// <summary>
        /// SpecialName marks these as the copy and destroy hooks; the work happens in Module1.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public static unsafe void CopyNative(NativeCopyable* target, NativeCopyable* source)
        {
            global::DMSLibWrapper.Module1.CopyNative(target, source);
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public static unsafe void DestroyNative(NativeCopyable* target)
        {
            global::DMSLibWrapper.Module1.DestroyNative(target);
        }
    }

    [global::Microsoft.VisualC.DebugInfoInPDB()]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::Microsoft.VisualC.MiscellaneousBits(64)]
    internal struct NativeHandle
    {
        [global::System.Runtime.CompilerServices.SpecialName]
        public static unsafe void CopyHandle(NativeHandle* target, NativeHandle* source)
        {
            global::DMSLibWrapper.Module1.CopyHandle(target, source);
        }
    }

    [global::Microsoft.VisualC.MiscellaneousBits(64)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::Microsoft.VisualC.DebugInfoInPDB()]
    internal struct NativeRecord
    {
        [global::System.Runtime.CompilerServices.SpecialName]
        public static unsafe void CopyRecord(NativeRecord* target, NativeRecord* source)
        {
            global::DMSLibWrapper.Module1.CopyRecord(target, source);
        }
    }

}

namespace CrtImplementationDetails
{

    /// <summary>
    /// Inherits Stack, so registered handlers are stored as untyped entries and enumerated last-in
    /// first-out.
    /// </summary>
    internal class ModuleUninitializer : global::System.Collections.Stack
    {

        [global::System.Security.SecuritySafeCritical]
        internal void AddHandler(global::System.EventHandler handler)
        {
            bool lockTaken = false;

            // The constrained-region setup, together with Monitor.Enter using lockTaken, means the
            // finally block releases the lock only if it was actually taken.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(@lock, ref lockTaken);
                // PrepareDelegate prepares the handler ahead of time so it can run later during
                // unload.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(@lock);
            }
        }

        /// <summary>
        /// A single static lock shared by AddHandler and SingletonDomainUnload.
        /// </summary>
        private static object @lock;

        internal static global::CrtImplementationDetails.ModuleUninitializer _ModuleUninitializer;

        [global::System.Security.SecurityCritical]
        static ModuleUninitializer()
        {
            global::CrtImplementationDetails.ModuleUninitializer.@lock = new object();
            // The single instance is created here, and its private constructor subscribes it to
            // the unload events.
            global::CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer = new global::CrtImplementationDetails.ModuleUninitializer();
        }

        [global::System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            global::System.EventHandler SafeAppDomainUnloadHandler = new global::System.EventHandler(SingletonDomainUnload);
            // Add delegate to AppDomain for cleanup
            global::System.AppDomain.CurrentDomain.DomainUnload += SafeAppDomainUnloadHandler;
            // Both DomainUnload and ProcessExit call the same SingletonDomainUnload method.
            global::System.AppDomain.CurrentDomain.ProcessExit += SafeAppDomainUnloadHandler;
        }

        [global::System.Security.SecurityCritical][System.Runtime.ConstrainedExecution.PrePrepareMethod]
        private void SingletonDomainUnload(object source, global::System.EventArgs arguments)
        {
            // Lock so that only one thread can access the stack and run the delegates
            bool lockTaken = false;

            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(@lock, ref lockTaken);
                // Stack enumeration runs the newest handler first: push A then B, and B runs
                // before A. Entries are not popped, so they stay on the stack.
                global::System.Collections.IEnumerator iter = this.GetEnumerator();
                try
                {
                    while (iter.MoveNext())
                    {
                        ((global::System.EventHandler)iter.Current)(source, arguments);
                    }
                }
                finally
                {
                    // Disposes the enumerator only if it implements IDisposable, even when a
                    // handler throws.
                    global::System.IDisposable disposable = iter as global::System.IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(@lock);
            }
        }
    }

    [global::System.Serializable()]
    internal class OpenMPWithMultipleAppdomainsException : global::System.Exception
    {
        /// <summary>
        /// The serialization constructor passes info and context to the base Exception.
        /// </summary>
        protected OpenMPWithMultipleAppdomainsException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public OpenMPWithMultipleAppdomainsException()
        {
        }

    }

}

#pragma warning restore 1591
